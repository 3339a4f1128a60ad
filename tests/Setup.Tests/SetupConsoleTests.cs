/*
 * Runs the setup console under mono inside a throwaway temp folder and checks its exit code, its
 * messages, the code groups it writes to the user security policy, and the Subversion repository
 * and working copy. The constructor lays out the app's bin and Docs folders, a framework folder
 * holding caspol.exe, and copies of the SharpSvn and signed assemblies; Dispose deletes the whole
 * root. Args builds the console parameters. Run starts a process with environment variables that
 * point caspol and the policy into the root. Groups reads the code group names back from
 * security.config. The tests cover install, repair, remove, a missing assembly, a duplicate
 * parameter and unknown install modes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// Runs the setup console as the README does: mono Addin.Setup.CustomActionsConsole.exe with
// COMPLUS_InstallRoot at a folder holding v2.0.50727/caspol.exe, the user policy under
// XDG_CONFIG_HOME, and a target folder holding the signed assemblies SetSecurity grants FullTrust.
// Mono's InstallContext lowercases values, so every path here is lowercase.
public class SetupConsoleTests : IDisposable
{
    /// <summary>
    /// Expected groups after install: the root group, the assembly group and one group for each
    /// signed assembly in bin.
    /// </summary>
    static readonly string[] AddinGroups = { "solbera", "solbera_addin", "SharpSvn.dll", "SharpSvn.UI.dll", "SolbeRa.Excel.SharedAddin.dll", "SolbeRa.Word.SharedAddin.dll" };
    /// <summary>
    /// Each test instance gets its own folder, so policy, repository and working copy are never
    /// shared between tests; the "N" Guid format adds only lowercase hex digits.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "setup" + Guid.NewGuid().ToString("N"));
    readonly string bin, repo, wc;

    public SetupConsoleTests()
    {
        bin = Directory.CreateDirectory(Path.Combine(root, "app", "bin")).FullName;
        repo = Path.Combine(root, "repo");
        wc = Path.Combine(root, "wc");
        // The guide's content "guide" is read back by the install test from the working copy,
        // under another file name.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "app", "Docs")).FullName, "StartUsing.docx"), "guide");
        // caspol.exe goes under framework/v2.0.50727, the folder that COMPLUS_InstallRoot in Run
        // points to.
        File.Copy(Here("caspol.exe"), Path.Combine(Directory.CreateDirectory(Path.Combine(root, "framework", "v2.0.50727")).FullName, "caspol.exe"));
        // The SharpSvn assemblies are among those the policy grants; the failure test deletes one
        // of them.
        foreach (string dll in new[] { "SharpSvn.dll", "SharpSvn.UI.dll" })
            File.Copy(Here(dll), Path.Combine(bin, dll));
        // The add-in assemblies themselves are stood in for by a copy of a signed assembly.
        foreach (string dll in new[] { "SolbeRa.Word.SharedAddin.dll", "SolbeRa.Excel.SharedAddin.dll" })
            File.Copy(Here("Addin.Setup.CustomActions.dll"), Path.Combine(bin, dll));
    }

    public void Dispose()
    {
        // The recursive delete also removes repo, wc and config, whatever the test created.
        Directory.Delete(root, true);
    }

    static string Here(string file)
    {
        // Test dependencies are expected beside the test assembly, in its base directory.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
    }

    /// <summary>
    /// rootGroup defaults to "solbera"; the repair theory also passes a name with a space, which
    /// survives because Run quotes every value.
    /// </summary>
    string[] Args(string mode, string rootGroup = "solbera")
    {
        return new[] { "/installmode=" + mode, "solutionCodeGroupName=" + rootGroup, "solutionCodeGroupDescription=add-in root group",
            "assemblyCodeGroupName=solbera_addin", "assemblyCodeGroupDescription=add-in group", "assemblypath=" + Path.Combine(bin, "addin.setup.customactions.dll"),
            "setupWindowTitle=setup", "uilevel=2", "reppath=" + repo, "wcdst=" + wc };
    }

    Tuple<int, string> Run(string program, string[] args, string workingDirectory = null)
    {
        // Each argument is wrapped in double quotes so values containing spaces arrive as one
        // argument.
        var info = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workingDirectory ?? root };
        info.EnvironmentVariables["COMPLUS_InstallRoot"] = Path.Combine(root, "framework");
        info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(root, "config");
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process process = Process.Start(info))
        {
            // Both streams are joined into one string so assertions can look for a message in
            // either.
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            // ExitCode is only available once the process has exited.
            process.WaitForExit();
            return Tuple.Create(process.ExitCode, output);
        }
    }

    Tuple<int, string> Setup(params string[] args)
    {
        // The console executable comes first as mono's argument, followed by the setup parameters.
        return Run("mono", new[] { Here("Addin.Setup.CustomActionsConsole.exe") }.Concat(args).ToArray());
    }

    string[] Groups()
    {
        // The user policy lives under the XDG_CONFIG_HOME that Run sets, i.e. root/config.
        string policy = Path.Combine(root, "config", "Microsoft", "CLR Security Config", "v2.0.50727", "security.config");
        // All_Code is dropped and names are sorted ordinally. A missing file yields an empty
        // array, which the refusal tests use to show that no policy was written.
        return File.Exists(policy) ? XDocument.Load(policy).Descendants("CodeGroup").Select(g => (string)g.Attribute("Name")).Where(n => n != "All_Code").OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
    }

    [Fact]
    public void InstallSetsPolicyCreatesRepositoryAndChecksOutWorkingCopyWithGuide()
    {
        Tuple<int, string> result = Setup(Args("install"));

        Assert.True(result.Item1 == 0, result.Item2);
        Assert.Equal(AddinGroups.OrderBy(n => n, StringComparer.Ordinal), Groups());
        Assert.Equal("guide", File.ReadAllText(Path.Combine(wc, "Start Using SolbeRa.docx")));
        Assert.Equal("file://" + repo, Run("svn", new[] { "info", "--show-item", "repos-root-url", wc }).Item2.Trim());
    }

    [Theory]
    [InlineData("solbera")]
    [InlineData("solbera tools")]
    public void RepairReplacesPolicyAndTouchesNoRepository(string rootGroup)
    {
        // The first repair sees an extra signed assembly and so writes an extra group. After it is
        // deleted, the second repair must leave exactly the expected groups, which shows repair
        // replaces the policy instead of adding to it.
        File.Copy(Here("Addin.Setup.CustomActions.dll"), Path.Combine(bin, "SolbeRa.Old.dll"));
        Setup(Args("repair", rootGroup));
        File.Delete(Path.Combine(bin, "SolbeRa.Old.dll"));

        Tuple<int, string> result = Setup(Args("repair", rootGroup));

        Assert.True(result.Item1 == 0, result.Item2);
        // The expected root group name is swapped for the theory's value.
        Assert.Equal(AddinGroups.Select(n => n == "solbera" ? rootGroup : n).OrderBy(n => n, StringComparer.Ordinal), Groups());
        Assert.False(Directory.Exists(repo));
        Assert.False(Directory.Exists(wc));
    }

    [Fact]
    public void RemoveDeletesAddinGroups()
    {
        // Repair writes the groups without creating any repository, giving remove something to
        // delete.
        Setup(Args("repair"));

        Tuple<int, string> result = Setup(Args("remove"));

        Assert.True(result.Item1 == 0, result.Item2);
        // Only the root group remains after remove.
        Assert.Equal(new[] { "solbera" }, Groups());
    }

    [Fact]
    public void InstallFailsWhenThePolicyCannotBeSetAndTouchesNoRepository()
    {
        // Without SharpSvn.UI.dll the policy cannot be set; install must then fail with a message
        // and create no repository.
        File.Delete(Path.Combine(bin, "SharpSvn.UI.dll"));

        Tuple<int, string> result = Setup(Args("install"));

        Assert.NotEqual(0, result.Item1);
        Assert.Contains("Setup failed.", result.Item2);
        Assert.False(Directory.Exists(repo));
    }

    [Fact]
    public void DuplicateParameterIsRefused()
    {
        // /installmode appears twice, once as install and once as repair.
        Tuple<int, string> result = Setup(Args("install").Concat(new[] { "/installmode=repair" }).ToArray());

        Assert.NotEqual(0, result.Item1);
        Assert.Contains("The parameter '/installmode' is given more than once.", result.Item2);
        Assert.Empty(Groups());
    }

    [Theory]
    [InlineData("upgrade", "'upgrade' is not an install mode.")]
    [InlineData("7", "The install mode '7' is not supported")]
    public void UnknownInstallModeIsRefused(string mode, string message)
    {
        Tuple<int, string> result = Setup(Args(mode));

        Assert.NotEqual(0, result.Item1);
        Assert.Contains(message, result.Item2);
        Assert.Empty(Groups());
    }
}
