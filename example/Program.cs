using System;

// Does the host's part: loads the library, creates the subassembly by its name and calls the methods named on the command line, in order.
static class Program
{
    static void Main(string[] args)
    {
        Type subassemblyType = Type.GetType("Subassembly.Bahntrasse_eingleisig_V2023, Bahntrasse_eingleisig_V2023", true);
        object subassembly = Activator.CreateInstance(subassemblyType);
        foreach (string methodName in args)
            subassemblyType.GetMethod(methodName).Invoke(subassembly, null);
    }
}
