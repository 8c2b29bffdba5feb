using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the player as a user does, from the folder that holds Assets/, with typed commands on its
/// standard input, and returns what it printed.
/// </summary>
static class PlayerRun
{
    public static readonly string root = FindRoot();

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "playertest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string dataDir, string commands, string extraArgs = "", string workDir = null)
    {
        var config = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
        var dll = Path.Combine(root, "player", "bin", config, "net10.0", "Player.dll");
        var psi = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{dataDir}\" --seed 1 {extraArgs}")
        {
            WorkingDirectory = workDir ?? root,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var p = Process.Start(psi);
        var output = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(commands.Replace("\r", ""));
        p.StandardInput.Close();
        if (!p.WaitForExit(240000)) p.Kill();
        return output.Result;
    }
}
