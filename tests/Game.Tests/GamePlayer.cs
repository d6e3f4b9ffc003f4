using System.Diagnostics;

namespace Game.Tests;

/// <summary>Runs the start (the console player with the game's scenes) as a user does: options, typed commands in,
/// the screen and the log out.</summary>
public static class GamePlayer
{
    public static string StartDll => Path.Combine(AppContext.BaseDirectory, "Start.dll");

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the program on <paramref name="data"/> (seeded, unless the options say otherwise), types the
    /// commands, returns everything it printed.</summary>
    public static string Run(string data, string commands, params string[] options)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(StartDll);
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(data);
        if (!options.Contains("--seed"))
            options = options.Append("--seed").Append("1").ToArray();
        foreach (string option in options)
            info.ArgumentList.Add(option);
        using Process process = Process.Start(info)!;
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        Task<string> errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace("\r", ""));
        process.StandardInput.Close();
        if (!process.WaitForExit(120_000))
        {
            process.Kill(true);
            throw new TimeoutException("the program did not end:\n" + output.Result);
        }
        return output.Result + errors.Result;
    }

    /// <summary>Boots to the game scene and runs the commands there.</summary>
    public static string Play(string data, string commands, params string[] options) =>
        Run(data, "wait 3\n" + commands, options);
}
