using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// Runs the player as a user does, from the folder that holds Assets/, typing commands on its
/// standard input and reading what it prints after each.
/// </summary>
sealed class PlayerRun : IDisposable
{
    public static readonly string root = FindRoot();

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string NewDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "playertest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A folder holding a copy of Assets/, since each start writes the food pictures' masks there.
    /// </summary>
    public static string NewWorkDir()
    {
        var dir = NewDir();
        var assets = Path.Combine(root, "Assets");
        foreach (var file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(dir, Path.GetRelativePath(root, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return dir;
    }

    readonly Process process;
    readonly string ownWorkDir;
    int commands;
    public readonly string data;

    public PlayerRun(string data = null, string extraArgs = "", string workDir = null)
    {
        this.data = data ?? NewDir();
        if (workDir == null) workDir = ownWorkDir = NewWorkDir();
        var config = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
        var dll = Path.Combine(root, "player", "bin", config, "net10.0", "Player.dll");
        var psi = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{this.data}\" --seed 1 {extraArgs}")
        {
            WorkingDirectory = workDir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        process = Process.Start(psi);
    }

    /// <summary>Types the command and returns what the player printed for it.</summary>
    public string Do(string command)
    {
        var mark = "> wait 0.0000" + ++commands;
        process.StandardInput.Write(command + "\n" + mark.Substring(2) + "\n");
        process.StandardInput.Flush();
        var output = new StringBuilder();
        for (var line = process.StandardOutput.ReadLine(); line != null && line != mark; line = process.StandardOutput.ReadLine())
            output.Append(line).Append('\n');
        return output.ToString();
    }

    /// <summary>Types the rest and returns all the player prints until it ends.</summary>
    public string Finish(string commands = "")
    {
        process.StandardInput.Write(commands);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEndAsync();
        if (!output.Wait(60000)) throw new TimeoutException("the player did not end");
        return output.Result;
    }

    public string State => File.ReadAllText(Path.Combine(data, "data", "gamestate.json"));

    /// <summary>A game's stats from gamestate.json.</summary>
    public System.Text.Json.JsonElement Stats(string game)
    {
        foreach (var s in System.Text.Json.JsonDocument.Parse(State).RootElement.GetProperty("gameStats").EnumerateArray())
            if (s.GetProperty("typeName").GetString() == game) return s;
        return default;
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        process.Dispose();
        if (ownWorkDir != null) Directory.Delete(ownWorkDir, true);
    }
}

/// <summary>The shipped food data, to know the right answers.</summary>
static class Foods
{
    public static readonly string[] groups = { "None", "Calcium", "VitaminsFibres", "Carbs", "Protein", "LowNutritionFoods", "Trash" };

    public static System.Text.Json.JsonElement Get(string name)
        => System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(PlayerRun.root, "Assets", "Resources", "FoodDatas", name + ".json"))).RootElement;

    public static string Group(string name) => groups[Get(name).GetProperty("foodGroup").GetInt32()];

    public static float Share(string name, string nutrient) => Get(name).GetProperty(nutrient).GetProperty("fractionOfWeight").GetSingle();
}
