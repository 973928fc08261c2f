// Stand-in for the host application's proxy template: each method prints one line naming itself and what it was built for.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        const string BuiltFor = " %XamlFileName_Proxy% %Version_Proxy%";
        public void Draw() { Console.WriteLine("%SubassemblyClassName_Proxy%.Draw" + BuiltFor); }
        public void GetLogicalNames() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetLogicalNames" + BuiltFor); }
        public void GetInputParameters() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetInputParameters" + BuiltFor); }
        public void GetOutputParameters() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetOutputParameters" + BuiltFor); }
    }
}
