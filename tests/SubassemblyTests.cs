using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each test plays the host in a fresh folder, in a process of its own, because the static constructor runs once per process.
public class SubassemblyTests
{
    const string BuiltFor = " 51ae93ab71bd45d98cb9b786bba27a7c 13.4.214.0";

    static string NewHost()
    {
        string host = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(host);
        foreach (string file in new[] { "Example.exe", "Example.exe.config", "Bahntrasse_eingleisig_V2023.dll", "ProxyDllTemplate.tpl" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(host, file));
        return host;
    }

    static (int ExitCode, string Output) Run(string host, string methods)
    {
        var start = new ProcessStartInfo("mono", "Example.exe " + methods)
        {
            WorkingDirectory = host, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }
    }

    [Fact]
    public void FirstUseCompilesTheProxyAndEachCallReachesIt()
    {
        string host = NewHost();
        string[] methods = { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" };
        var run = Run(host, string.Join(" ", methods));
        Assert.Equal(0, run.ExitCode);
        Assert.True(File.Exists(Path.Combine(host, "51ae93ab71bd45d98cb9b786bba27a7c_Proxy.dll")));
        Assert.Equal(methods.Select(m => "Bahntrasse_eingleisig_V2023." + m + BuiltFor), run.Output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void TemplateIsCompiledAgainOnlyWhenNewerThanTheProxy()
    {
        string host = NewHost();
        string template = Path.Combine(host, "ProxyDllTemplate.tpl"), proxy = Path.Combine(host, "51ae93ab71bd45d98cb9b786bba27a7c_Proxy.dll");
        Run(host, "Draw");
        File.WriteAllText(template, File.ReadAllText(template).Replace(".Draw\"", ".Draw changed\""));
        var built = new DateTime(2026, 1, 1);
        File.SetLastWriteTime(proxy, built);
        File.SetLastWriteTime(template, built);
        Assert.Contains(".Draw" + BuiltFor, Run(host, "Draw").Output);
        File.SetLastWriteTime(template, built.AddSeconds(1));
        Assert.Contains(".Draw changed" + BuiltFor, Run(host, "Draw").Output);
    }

    [Fact]
    public void TemplateThatDoesNotCompileFailsTheCall()
    {
        string host = NewHost();
        File.WriteAllText(Path.Combine(host, "ProxyDllTemplate.tpl"), "not C#");
        var run = Run(host, "Draw");
        Assert.NotEqual(0, run.ExitCode);
        Assert.Contains("ApplicationException: Failed to compile assembly from source!", run.Output);
    }

    [Fact]
    public void ProxyWithoutTemplateIsLoadedAsItIs()
    {
        string host = NewHost();
        Run(host, "Draw");
        File.Delete(Path.Combine(host, "ProxyDllTemplate.tpl"));
        var run = Run(host, "Draw");
        Assert.Equal(0, run.ExitCode);
        Assert.Equal("Bahntrasse_eingleisig_V2023.Draw" + BuiltFor, run.Output.Trim());
    }
}
