/*
 * Serves a download folder over loopback with UpdateServer.FolderServer and boots the game with
 * --update-url pointing at it. The tests check the logged version check, the alert screen, the
 * self-update download and its browser fallback. Site writes the version file, the link and a
 * three-line manifest of version, address and SHA256, and records every request in Requests. Tests
 * rewrite these files, and clear Requests, between launches to vary the published version or spoil
 * the manifest.
 */
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// <summary>The version check and the self-update against the update server on loopback (the check, the alert, the update) and the
/// version, manifest and address rules under them. The start runs version 0.7.71.</summary>
public class VersionCheckTests
{
    private const string Log = "[log] VERSION CHECK : ";
    /// <summary>
    /// Status shown whenever a self-update gives up and opens the link instead.
    /// </summary>
    private const string Failed = "UpdateStatus: The update failed - the download page opens in your browser.";

    /// <summary>A download site on loopback: latest.ver, latest.link, a 1 MB installer (Setup.exe) and its manifest.</summary>
    private sealed class Site : IDisposable
    {
        /// <summary>
        /// Each site gets its own new folder.
        /// </summary>
        public readonly string Folder = GamePlayer.NewDataDir();
        public readonly byte[] Installer = new byte[1_000_000];
        public readonly StringWriter Requests = new();
        private readonly UpdateServer.FolderServer _server;

        public Site(string version, int rate = 0)
        {
            // A fixed seed gives repeatable installer bytes, and Hash is computed from these same
            // bytes.
            new Random(4).NextBytes(Installer);
            File.WriteAllBytes(Path.Combine(Folder, "Setup.exe"), Installer);
            // The server is built before the files are written, because latest.link and the
            // manifest embed its BaseUrl.
            _server = new UpdateServer.FolderServer(Folder, 0, Requests, rate);
            Write("latest.ver", version + "\n");
            Write("latest.link", Url + "/download.html\n");
            Write("latest.installer", Manifest());
        }

        public string Url => _server.BaseUrl;

        /// <summary>
        /// Lower-case hex SHA256 of the installer, 64 characters.
        /// </summary>
        public string Hash => Convert.ToHexString(SHA256.HashData(Installer)).ToLowerInvariant();

        /// <summary>
        /// The default manifest names 0.8.0, the site's Setup.exe and the true hash. Tests pass url
        /// or hash to spoil one line.
        /// </summary>
        public string Manifest(string url = null, string hash = null) => $"0.8.0\n{url ?? Url + "/Setup.exe"}\n{hash ?? Hash}\n";

        public void Write(string name, string text) => File.WriteAllText(Path.Combine(Folder, name), text);

        /// <summary>Boots the start on this site (or another address), in the Editor or as a development player, and runs
        /// the commands.</summary>
        public string Play(string data, string commands, bool editor, string url = null) =>
            GamePlayer.Play(data, commands, new[] { "--update-url", url ?? Url }.Concat(editor ? new[] { "--editor" } : []).ToArray());

        public void Dispose() => _server.Dispose();
    }

    /// <summary>
    /// Files in the data folder's cache/Updates, or an empty array when that folder was never
    /// created.
    /// </summary>
    private static string[] Updates(string data)
    {
        string folder = Path.Combine(data, "cache", "Updates");
        return Directory.Exists(folder) ? Directory.GetFiles(folder) : Array.Empty<string>();
    }

    [Fact]
    public void NewerVersionShowsTheAlertOverTheMenuOncePerLaunchAndLaterClosesIt()
    {
        using var site = new Site("0.8.0");
        // Later closes the alert. Naming two guilds takes the menu through a reload, yet the check
        // does not run again.
        string output = site.Play(GamePlayer.NewDataDir(), "show\nclick Later\nshow\n" + GamePlayer.NameGuild("Wolves")
            + "click LeaveCampaign\nwait 1\n" + GamePlayer.NameGuild("Bears") + "wait 2\n", editor: false);

        Assert.Contains($"{Log}retrieved {site.Url}/latest.ver\n{Log}update found (running 0.7.71, published 0.8.0)\n"
            + $"{Log}retrieved {site.Url}/latest.link\n", output);
        // Three pieces mean the menu title appears twice: with the alert under it, then after
        // Later without it.
        string[] shows = output.Split("Title: Campaigns");
        Assert.Equal(3, shows.Length);
        Assert.Contains("Exit: Exit [button]\nUpdateTitle: A new version is available\n"
            + "UpdateBody: A newer version of the game has been published.\nLatestVersion: Latest version: 0.8.0\n"
            + "CurrentVersion: Your version: 0.7.71\nDownload: Download [button]\nLater: Later [button]\n", shows[1]);
        Assert.DoesNotContain("Update", shows[2]);
        Assert.DoesNotContain("Later:", shows[2]);
        Assert.DoesNotContain("[url]", output);
        Assert.DoesNotContain("[error]", output);
        // latest.ver is requested once in the whole launch.
        Assert.Equal(1, GamePlayer.Count(output, "/latest.ver"));
        Assert.Contains("named 'Bears'", GamePlayer.After(output, "CAMPAIGN : reloading"));
    }

    [Fact]
    public void DownloadInTheEditorShowsProgressVerifiesAndKeepsTheInstaller()
    {
        // A nonzero rate is passed to the server, and ten samples 0.2 s apart must catch a percent
        // strictly between 0 and 100.
        using var site = new Site("0.8.0", rate: 500_000);
        // CRLF endings and an upper-case hash are still the three lines of a manifest.
        site.Write("latest.installer", site.Manifest(hash: site.Hash.ToUpperInvariant()).Replace("\n", "\r\n"));
        string data = GamePlayer.NewDataDir();
        string output = site.Play(data, "click Download\n" + string.Concat(Enumerable.Repeat("wait 0.2\nshow\n", 10))
            + "wait 3\nshow\n", editor: true);

        int[] shown = Regex.Matches(output, @"UpdateStatus: Downloading (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.Contains(shown, p => p > 0 && p < 100);
        Assert.Contains("Later: Cancel [button]", output);
        // Exactly one file is kept, named ..._Update_0.8.0.exe, and its bytes equal the served
        // installer.
        string file = Assert.Single(Updates(data));
        Assert.EndsWith("_Update_0.8.0.exe", file);
        // The verified installer is not started. The log only names the arguments a Windows player
        // would pass.
        Assert.Contains($"{Log}self-update verified {file} (0.8.0) - a Windows player would now start it with "
            + "/SILENT /CLOSEAPPLICATIONS and quit. Nothing was started.\n", output);
        Assert.Contains("UpdateStatus: Starting the installer...", output.Substring(output.LastIndexOf("Title: Campaigns")));
        Assert.Equal(site.Installer, File.ReadAllBytes(file));
        Assert.DoesNotContain("Download: Download", output);
        Assert.DoesNotContain("[url]", output);
    }

    [Fact]
    public void FailedUpdateShowsFailedAndOpensTheLinkAndAPlayerOpensItAtOnce()
    {
        using var site = new Site("0.8.0");
        // A hash line of 64 zeros, which the log reports as not matching the downloaded file.
        string zeros = new string('0', 64);
        site.Write("latest.installer", site.Manifest(hash: zeros));
        string badHash = GamePlayer.NewDataDir();
        string output = site.Play(badHash, "click Download\nwait 3\nshow\n", editor: true);

        Assert.Contains($"{Log}self-update failed: the SHA256 {site.Hash} does not match the manifest's {zeros} - "
            + $"falling back to the browser\n[url] {site.Url}/download.html\n", output);
        Assert.Contains($"{Failed}\nLater: Later [button]\n", output);
        Assert.DoesNotContain("Download: Download", output);
        // After the failed check, nothing stays in the update cache.
        Assert.Empty(Updates(badHash));

        // The manifest now points at a file the site lacks, and the 404 is logged before the
        // fallback.
        site.Write("latest.installer", site.Manifest(url: site.Url + "/nothing.exe"));
        string missing = GamePlayer.NewDataDir();
        output = site.Play(missing, "click Download\nwait 3\nshow\n", editor: true);

        Assert.Contains($"{Log}self-update could not retrieve {site.Url}/nothing.exe (ProtocolError, 404)\n{Log}self-update "
            + $"failed: could not download {site.Url}/nothing.exe - falling back to the browser\n[url] {site.Url}/download.html\n", output);
        Assert.Contains(Failed, output);
        Assert.Empty(Updates(missing));

        // The manifest is valid again and the request log is cleared. Outside the Editor, Download
        // opens the link at once and never fetches the manifest.
        site.Write("latest.installer", site.Manifest());
        site.Requests.GetStringBuilder().Clear();
        output = site.Play(GamePlayer.NewDataDir(), "click Download\nshow\n", editor: false);

        Assert.Contains($"{Log}retrieved {site.Url}/latest.link\n[url] {site.Url}/download.html\n", output);
        Assert.DoesNotContain("self-update", output);
        Assert.DoesNotContain("Update", output.Substring(output.IndexOf("[url]")));
        Assert.DoesNotContain("Later:", output);
        Assert.DoesNotContain("latest.installer", site.Requests.ToString());
    }

    [Theory]
    [InlineData("0.7.71", "up to date (running 0.7.71, published 0.7.71)", null)]
    [InlineData("0.7.8", "up to date (running 0.7.71, published 0.7.8)", null)]
    [InlineData("v0.8", "the version file does not hold a version - nothing to compare", null)]
    [InlineData("0.7.71.1\nnotes", "update found (running 0.7.71, published 0.7.71.1)", "0.7.71.1")]
    [InlineData("\uFEFF 0.7+100 ", "update found (running 0.7.71, published 0.7.100)", "0.7.100")]
    public void PublishedVersionIsComparedByItsNumbers(string published, string logged, string offered)
    {
        using var site = new Site(published);
        string output = site.Play(GamePlayer.NewDataDir(), "show\n", editor: false);

        Assert.Contains($"{Log}retrieved {site.Url}/latest.ver\n{Log}{logged}\n", output);
        // With no update offered there is no alert, and latest.link is never requested.
        if (offered == null)
        {
            Assert.DoesNotContain("Update", output);
            Assert.DoesNotContain("latest.link", site.Requests.ToString());
        }
        else
            Assert.Contains($"LatestVersion: Latest version: {offered}\nCurrentVersion: Your version: 0.7.71\n", output);
    }

    /// <summary>
    /// Refused manifests: no hash line, a 63-character hash, 63 characters plus a non-hex g, an ftp
    /// address, a relative address, and a version not newer than the running one.
    /// </summary>
    [Theory]
    [InlineData("0.8.0\n{url}\n", "the manifest is not three lines of version, address and SHA256")]
    [InlineData("0.8.0\n{url}\n{short}\n", "the manifest is not three lines of version, address and SHA256")]
    [InlineData("0.8.0\n{url}\n{short}g\n", "the manifest is not three lines of version, address and SHA256")]
    [InlineData("0.8.0\nftp://127.0.0.1/Setup.exe\n{hash}\n", "the manifest is not three lines of version, address and SHA256")]
    [InlineData("0.8.0\nSetup.exe\n{hash}\n", "the manifest is not three lines of version, address and SHA256")]
    [InlineData("0.7.71\n{url}\n{hash}\n", "the manifest names 0.7.71, not newer than the running 0.7.71")]
    public void UnusableManifestDownloadsNothingAndFallsBackToTheLink(string manifest, string reason)
    {
        using var site = new Site("0.8.0");
        site.Write("latest.installer", manifest.Replace("{url}", site.Url + "/Setup.exe")
            .Replace("{short}", site.Hash.Substring(1)).Replace("{hash}", site.Hash));
        string data = GamePlayer.NewDataDir();
        string output = site.Play(data, "click Download\nwait 1\nshow\n", editor: true);

        Assert.Contains($"{Log}self-update failed: {reason} - falling back to the browser\n[url] {site.Url}/download.html\n", output);
        Assert.Contains(Failed, output);
        // The manifest itself is fetched with 200, but Setup.exe never is.
        Assert.Contains("GET /latest.installer 200", site.Requests.ToString());
        Assert.DoesNotContain("Setup.exe", site.Requests.ToString());
        Assert.Empty(Updates(data));
    }

    /// <summary>http is usable in the Editor and in a development player (the stand-in's player is always one; a
    /// release player, https only, is not reachable); an address of another scheme is no address in either.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HttpIsCheckedInBothKindsAndOtherSchemesNowhere(bool editor)
    {
        // The site publishes the running version, so only latest.ver is requested and no alert
        // follows.
        using var site = new Site("0.7.71");
        string http = site.Play(GamePlayer.NewDataDir(), "", editor);
        string requested = site.Requests.ToString();
        site.Requests.GetStringBuilder().Clear();
        // The same site under ftp: no check is logged and no request arrives, yet the root menu
        // still shows.
        string ftp = site.Play(GamePlayer.NewDataDir(), "", editor, site.Url.Replace("http:", "ftp:"));

        Assert.Contains($"{Log}retrieved {site.Url}/latest.ver\n", http);
        Assert.Equal("GET /latest.ver 200", requested.Trim());
        Assert.DoesNotContain("VERSION CHECK", ftp);
        Assert.Contains("[log] MENU : root menu shown", ftp);
        Assert.Empty(site.Requests.ToString());
    }
}
