using System.Diagnostics;
using System.Text.Json;

namespace Game.Tests;

/// <summary>Runs the start (the console player with the game's scenes) as a user does: options, typed commands in,
/// the screen and the log out; seeds and reads the saves it keeps.</summary>
public static class GamePlayer
{
    public static string StartDll => Path.Combine(AppContext.BaseDirectory, "Start.dll");

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string data, string commands, params string[] options) => RunStart(StartDll, data, commands, options);

    /// <summary>Runs the start with the commands typed and its input still open, calls <paramref name="whileRunning"/> with
    /// its process id, then ends the input.</summary>
    public static string RunWhile(string data, string commands, Action<int> whileRunning) =>
        Launch(StartDll, data, commands, new string[0], whileRunning);


    /// <summary>Starts the start in <paramref name="dll"/> on <paramref name="data"/> (seeded, and with an update address
    /// that turns the version check off so that no run reaches the network, unless the options say otherwise), types the
    /// commands, returns everything it printed.</summary>
    public static string RunStart(string dll, string data, string commands, params string[] options) =>
        Launch(dll, data, commands, options, null);

    private static string Launch(string dll, string data, string commands, string[] options, Action<int> whileRunning)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(dll);
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(data);
        if (!options.Contains("--seed"))
            options = options.Append("--seed").Append("1").ToArray();
        if (!options.Contains("--update-url"))
            options = options.Append("--update-url").Append("ftp://127.0.0.1").ToArray();
        foreach (string option in options)
            info.ArgumentList.Add(option);
        using Process process = Process.Start(info)!;
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        Task<string> errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace("\r", ""));
        process.StandardInput.Flush();
        whileRunning?.Invoke(process.Id);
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

    /// <summary>The commands naming a new guild from the root menu.</summary>
    public static string NameGuild(string guild) => $"click NewCampaign\nwait 1\ntype Input {guild}\nclick Panel/Confirm\nwait 0.5\n";

    /// <summary>Names a new guild, then runs the commands on its hub.</summary>
    public static string NewGuild(string data, string guild, string commands, params string[] options) =>
        Play(data, NameGuild(guild) + commands, options);

    /// <summary>A new guild starts a run in the dungeon with the seed, then the commands run.</summary>
    public static string NewRun(string dungeon, int seed, string commands, string data = null) =>
        NewGuild(data ?? NewDataDir(), "Testers", $"click Dungeons\nwait 1\nclick Dungeon_{dungeon}\nwait 1\n" + commands, "--seed", seed.ToString());

    /// <summary>Loads the seeded guild "Wolves" whose account also holds these JSON fields, then runs the commands.</summary>
    public static string Saved(string data, string fields, string commands, params string[] options)
    {
        Seed(data, "Wolves");
        Edit(Account(data, Id(1)), json => json.TrimEnd('}') + "," + fields + "}");
        return Play(data, "click Slot1/Load\nwait 2\n" + commands, options);
    }

    /// <summary>The id of the campaign seeded in a slot: the slot's digit, 32 times.</summary>
    public static string Id(int slot) => new string((char)('0' + slot), 32);

    /// <summary>Writes a campaign folder per guild (slot = position + 1, null skips the slot) and an index listing them.</summary>
    public static void Seed(string data, params string[] guilds)
    {
        var entries = new List<string>();
        for (int slot = 1; slot <= guilds.Length; slot++)
        {
            if (guilds[slot - 1] == null)
                continue;
            string dates = $"\"CreatedUtc\":\"2024-01-0{slot}T10:00:00.0000000Z\",\"LastSessionUtc\":\"2024-02-0{slot}T10:00:00.0000000Z\"";
            Directory.CreateDirectory(Path.Combine(data, "campaigns", Id(slot)));
            File.WriteAllText(Account(data, Id(slot)),
                $"{{\"CampaignId\":\"{Id(slot)}\",\"SlotIndex\":{slot},\"GuildName\":\"{guilds[slot - 1]}\",\"VersionMajor\":1,{dates}}}");
            entries.Add($"{{\"CampaignId\":\"{Id(slot)}\",\"Slot\":{slot},\"GuildName\":\"{guilds[slot - 1]}\",\"Act\":1,{dates}}}");
        }
        File.WriteAllText(Index(data), $"{{\"Version\":1,\"LastUsedCampaignId\":\"{Id(1)}\",\"Campaigns\":[{string.Join(",", entries)}]}}");
    }

    public static string Index(string data) => Path.Combine(data, "campaigns", "index.json");

    public static string Account(string data, string id) => Path.Combine(data, "campaigns", id, "accountData.json");

    /// <summary>The id of the data folder's only campaign.</summary>
    public static string CampaignId(string data) => Path.GetFileName(Directory.GetDirectories(Path.Combine(data, "campaigns")).Single());

    public static string Snapshot(string data, string dungeon) => Path.Combine(data, "campaigns", CampaignId(data), $"runSnapshot{dungeon}.json");

    public static void Edit(string file, Func<string, string> edit) => File.WriteAllText(file, edit(File.ReadAllText(file)));

    /// <summary>The saved account of the only campaign.</summary>
    public static JsonElement SavedAccount(string data) => JsonDocument.Parse(File.ReadAllText(Account(data, CampaignId(data)))).RootElement;

    /// <summary>A key/value entry of a saved account list (Properties, Vault, CardLevels); 0 when absent.</summary>
    public static int Entry(string data, string list, string key) => SavedAccount(data).GetProperty(list).EnumerateArray()
        .Where(e => e.GetProperty("Key").ToString() == key).Select(e => e.GetProperty("Value").GetInt32()).SingleOrDefault();

    public static string After(string output, string from) => output.Substring(output.IndexOf(from));

    public static string Last(string output, string from) => output.Substring(output.LastIndexOf(from));

    public static int Count(string output, string text) => output.Split(text).Length - 1;

    /// <summary>Each `show` of the output (a screen ends with the music line): its lines, in order.</summary>
    public static List<string[]> Screens(string output)
    {
        var screens = new List<string[]>();
        var lines = new List<string>();
        foreach (string line in output.Split('\n'))
        {
            if (line.Length > 0 && !line.StartsWith('['))
                lines.Add(line);
            if (line.StartsWith("MusicPlayer:"))
            {
                screens.Add(lines.ToArray());
                lines.Clear();
            }
        }
        return screens;
    }
}
