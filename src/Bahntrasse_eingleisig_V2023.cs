using System;
using System.IO;
using System.Reflection;

namespace Subassembly
{
    class Bahntrasse_eingleisig_V2023
    {
        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;
        /// <summary>
        /// Runs once per process; the proxy instance and method handles are shared by every
        /// instance of this class.
        /// </summary>
        static Bahntrasse_eingleisig_V2023 ()
        {
            //The directory where this executing dll locates
            string dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            //The path of proxy dll for this subassembly
            string proxyDllFile = Path.Combine(dllDir, "51ae93ab71bd45d98cb9b786bba27a7c_Proxy.dll");
            //The ProxyDllTemplate.tpl locates in the directory of the running application
            string applicationDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string proxyDllTemplateFile = Path.Combine(applicationDir, "ProxyDllTemplate.tpl");
            bool bRecompileProxyDll = false;
            // If proxy dll does NOT exist or ProxyDllTemplate.tpl is updated (or in order words, last write time is later 
            // than current proxy dll), we need recompile proxy dll
            if (!File.Exists(proxyDllFile))
            {
                bRecompileProxyDll = true;
            }
            else if (File.Exists(proxyDllTemplateFile))
            {
                var proxydllTime = File.GetLastWriteTime(proxyDllFile);
                var templateTime = File.GetLastWriteTime(proxyDllTemplateFile);
                // Recompiles only when the template is strictly newer; equal timestamps keep the
                // existing proxy.
                if (proxydllTime < templateTime)
                    bRecompileProxyDll = true;
            }
            else
            {
                // If ProxyDllTemplate.tpl is missing, the existing proxy dll is loaded as it is.
            }
           
            if (bRecompileProxyDll)
            {
                //Get C# source codes for proxy dll and compile it
                string ProxyCodes = File.ReadAllText(proxyDllTemplateFile);
                // All three placeholders must be replaced here, or the template source compiles
                // with the placeholder text left in it.
                ProxyCodes = ProxyCodes.Replace("%SubassemblyClassName_Proxy%", "Bahntrasse_eingleisig_V2023").Replace("%XamlFileName_Proxy%", "51ae93ab71bd45d98cb9b786bba27a7c").Replace("%Version_Proxy%", "13.4.214.0");
                //Specify the referenced assembly files explictly. If your 
                //subassembly uses more 3rd party dlls, specify their locations 
                //the same way
                String[] ReferencedAssemblies = {"System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll"};
                //Delete file first if already exists
                if (File.Exists(proxyDllFile))
                    File.Delete(proxyDllFile);
                CompileCodes(ProxyCodes, ReferencedAssemblies, proxyDllFile);
            }
            InitializeMethods(proxyDllFile);//Initialize 
        }
        //Find out proxy class and its methods
        private static void InitializeMethods(string dllFile)
        {
            // Any load or lookup failure is thrown again with its cause, so that it escapes the
            // static constructor like a compile error does.
            try
            {
                //Load compiled assembly
                var proxyAssembly = Assembly.LoadFrom(dllFile);
                // The type name must match the namespace and class that the template declares
                // after the placeholder is replaced; passing true throws instead of returning
                // null, which the catch below reports with its cause.
                Type proxyType = proxyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Bahntrasse_eingleisig_V2023", true);
                _DrawMethod = proxyType.GetMethod("Draw");
                _GetLogicalNamesMethod = proxyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = proxyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = proxyType.GetMethod("GetOutputParameters");

                _subassemblyProxy = Activator.CreateInstance(proxyType);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to load proxy dll!", ex);
            }
        }
        //Compile the codes in the specified file
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks for debug information; output goes straight to
            // outputDLLPath, so the old file is deleted beforehand.
            System.CodeDom.Compiler.CompilerParameters cmpPars = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cmpPars.GenerateExecutable = false;

            using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(cmpPars, sourceCodes);
                if (results.Errors.HasErrors)
                {
                    // This exception escapes the static constructor, so the class becomes unusable
                    // for the rest of the process as a TypeInitializationException.
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, System.Linq.Enumerable.Cast<System.CodeDom.Compiler.CompilerError>(results.Errors)));
                }
            }
        }

        /// <summary>
        /// Return values of the proxy methods are discarded; these wrappers only forward the call.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
