/*
 * Checks the services that work over files and HTTP: cross-promotion fetching, caching and display
 * against a local HttpListener, its retry timing, config parsing with typed defaults, and rotating
 * log files. Game time moves one frame per real wait in these tests. Each test gets a fresh data
 * folder from World.Start, and some tests write that folder's config file before a later start
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Modules.Config;
using Assets.Modules.CrossPromo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Waits for the local server with a frame each 10 ms: 20 s of waiting are 33 s of game time at
    /// most, well short of the index's 300 s re-fetch.
    /// </summary>
    private static void RunUntil(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Stops after 20 s of wall-clock time without failing. The asserts that follow show
        // whether the condition was met.
        while (!condition() && clock.Elapsed.TotalSeconds < 20)
        {
            Host.Frame();
            Thread.Sleep(10);
        }
    }

    private static byte[] Png(int width, int height)
    {
        // Builds a 33-byte buffer from a fixed 16-byte prefix. Width and height are written
        // big-endian at offsets 16 and 20, and the rest stays zero.
        var png = new byte[33];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(png, 0);
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)).CopyTo(png, 16);
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height)).CopyTo(png, 20);
        return png;
    }

    private static string Promotion(string image, int minPlays, string extra = "")
    {
        // One promotion entry holding every key. The image path is used in both the image URL and
        // the Google Play URL, and extra is added before the closing brace.
        return "{\"enabled\": true, \"name\": \"n\", \"full_name\": \"f\", \"image_url\": \"" + image + "\", " +
               "\"app_url_appstore\": \"a\", \"app_url_googleplay\": \"https://play.example/" + image + "\", " +
               "\"min_plays\": " + minPlays + ", \"image_version\": 1, \"image_frames_delay\": 0.1, " +
               "\"image_frames_delay_end\": 0.5, \"image_frames_horizontal\": 2, \"image_frames_vertical\": 2" + extra + "}";
    }

    [Fact]
    public void ThePromotedGameIsFetchedCachedAndShownOnTheGameOverView()
    {
        // Asks for a free port on the loopback interface, then releases it so HttpListener can
        // take it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        var requests = new List<string>();
        // Four promotions. "Later" needs 99 plays, and "Game" is never fetched, as the recorded
        // requests show. "Bad" gets a body that will not decode, which leaves "Other" to be shown.
        var index = "{\"promotions\": {\"Later\": " + Promotion(url + "later.png", 99) + ", \"Game\": " + Promotion(url + "own.png", 0) +
                    ", \"Bad\": " + Promotion(url + "bad.png", 0) + ", \"Other\": " + Promotion(url + "other.png", 0) + "}}";
        using (var server = new HttpListener())
        {
            server.Prefixes.Add(url);
            server.Start();
            // Serves each request on a background task: 33 zero bytes for bad.png, a 40 by 20
            // image for other .png paths, and the index for anything else. Paths are recorded
            // under a lock because the test thread reads them.
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    var context = server.GetContext();
                    lock (requests) requests.Add(context.Request.Url.AbsolutePath);
                    var body = context.Request.Url.AbsolutePath.EndsWith("bad.png") ? new byte[33] :
                        context.Request.Url.AbsolutePath.EndsWith(".png") ? Png(40, 20) : Encoding.UTF8.GetBytes(index);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            var data = World.Start();
            // Points the game at this server before the round starts.
            File.WriteAllText(Path.Combine(data, "eldavel.cfg"), "{\"crosspromo_url\": \"" + url + "\"}");
            World.Play(0.2f, data: data);
            var view = World.Find<CrossPromoView>();
            var image = (Image)World.Get(view, "_image");
            RunUntil(() => view.Item != null);

            Assert.Equal("https://play.example/" + url + "other.png", view.Item.Url);
            Assert.Equal(new[] { "/Game/android/crosspromo/index.json", "/later.png", "/bad.png", "/other.png" }, requests);
            // The 2 by 2 grid cuts 40 by 20 into 20 by 10 frames, listed as the top row first:
            // (0,10), (20,10), (0,0), (20,0).
            Assert.Equal(new[] { "0,10", "20,10", "0,0", "20,0" }, view.Item.Sprites.Select(s => s.rect.x + "," + s.rect.y));
            // The cache file is named after the entry and its image version, and it holds the
            // served bytes unchanged.
            Assert.Equal(Png(40, 20), File.ReadAllBytes(Path.Combine(data, "texture_cache", "Other_1.png")));
            Assert.Same(view.Item.Sprites[0], image.sprite);
            // After 0.12 s, just past the 0.1 s frame delay, the second frame is shown.
            Host.Run(0.12f);
            Assert.Same(view.Item.Sprites[1], image.sprite);
            Program.Click("PlayPromo");
            Assert.Contains("OpenURL https://play.example/" + url + "other.png", World.Log);

            // A corrupt cached image is written for "Bad". The second round fetches the index
            // again, but it serves other.png from the cache without asking the server.
            File.WriteAllBytes(Path.Combine(data, "texture_cache", "Bad_1.png"), new byte[33]);
            World.Play(0.2f, data: data);
            view = World.Find<CrossPromoView>();
            RunUntil(() => view.Item != null);
            Assert.Equal("https://play.example/" + url + "other.png", view.Item.Url);
            Assert.Equal(2, requests.Count(r => r.EndsWith("index.json")));
            Assert.Equal(1, requests.Count(r => r.EndsWith("other.png")));
            server.Stop();
        }
    }

    [Fact]
    public void AFailedIndexLeavesThePromotionHiddenAndIsAskedForAgain300SecondsAfterItsAnswer()
    {
        // The default config points at port 9 on this machine, so the index request ends with an
        // error and the promotion stays hidden.
        World.Play(0.2f);
        var view = World.Find<CrossPromoView>();
        RunUntil(() => World.Log.Any(l => l.Contains("sent with error")) && view.isActiveAndEnabled);
        Assert.False(((GameObject)World.Get(view, "_root")).activeSelf);

        // The answer came at most the round's 0.2 s ago; the wait goes on in the lighter Menu scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        // After 299 s only one index request exists. Two seconds more bring the second request,
        // 300 s after the first answer.
        Host.Run(299);
        Assert.Single(World.Log, l => l.EndsWith("index.json> created."));
        Host.Run(2);
        Assert.Equal(2, World.Log.Count(l => l.EndsWith("index.json> created.")));
    }

    [Fact]
    public void AnEntryMissingAKeyIsRejectedAndSkipped()
    {
        var entry = (Dictionary<string, object>)MiniJSON.Json.Deserialize(Promotion("x.png", 0));
        // A complete entry parses, and the same entry without "full_name" fails.
        Assert.True(new CrossPromoConfigItem("A").Deserialize(entry));
        entry.Remove("full_name");
        Assert.False(new CrossPromoConfigItem("A").Deserialize(entry));

        var config = new CrossPromoConfig();
        var promotions = new Dictionary<string, object> { { "A", entry }, { "B", MiniJSON.Json.Deserialize(Promotion("y.png", 0)) } };
        // The config still succeeds with a broken entry, keeping only "B" enabled. A "promotions"
        // value that is not a dictionary fails.
        Assert.True(config.Deserialize(new Dictionary<string, object> { { "promotions", promotions } }));
        Assert.Equal(new[] { "B" }, config.EnabledItems().Select(i => i.AppName));
        Assert.False(config.Deserialize(new Dictionary<string, object> { { "promotions", "none" } }));
    }

    [Fact]
    public void SettingsAreReadWithTypedGettersAndFallBackToTheirDefaults()
    {
        var data = World.Start();
        var file = Path.Combine(data, "eldavel.cfg");
        // Each new BzConfig reads the file as it is at that moment.
        File.WriteAllText(file, "{\"url\": \"http://x/\", \"count\": 3, \"ratio\": 2.5, \"on\": true}");
        var config = new BzConfig();
        Assert.Equal("http://x/", config.GetString("url", "d"));
        Assert.Equal(3, config.GetInt("count", 0));
        Assert.Equal(2.5f, config.GetFloat("ratio", 0));
        Assert.True(config.GetBool("on", false));
        // Reading 2.5 as an int returns the default 7. Reading "count" as a bool returns true,
        // which is also its default here.
        Assert.Equal(7, config.GetInt("ratio", 7));
        Assert.True(config.GetBool("count", true));
        Assert.Equal("d", config.GetString("missing", "d"));

        // Text that is not JSON and a deleted file both leave only the defaults.
        File.WriteAllText(file, "not json");
        Assert.Equal(4, new BzConfig().GetInt("count", 4));
        File.Delete(file);
        Assert.Equal("d", new BzConfig().GetString("url", "d"));
    }

    [Fact]
    public void EachStartLogsToANewFileWithStackTracesForExceptionsAndKeepsTheFiveNewest()
    {
        var data = World.Start();
        var logs = Directory.CreateDirectory(Path.Combine(data, "logs")).FullName;
        // Seven old logs are written 20 ms apart so that their times differ. After the start only
        // old2 to old6 remain, beside one new file.
        for (int i = 0; i < 7; i++)
        {
            File.WriteAllText(Path.Combine(logs, "old" + i + ".log"), string.Empty);
            Thread.Sleep(20);
        }

        World.Start("Game", data);
        Debug.Log("hello");
        try
        {
            throw new InvalidOperationException("boom");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        var files = Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(f => f).ToList();
        Assert.Equal(new[] { "old2.log", "old3.log", "old4.log", "old5.log", "old6.log" }, files.Where(f => f.StartsWith("old")));
        var current = files.Single(f => !f.StartsWith("old"));
        string text;
        // ReadWrite sharing lets the test read a file that may still be open for writing.
        using (var stream = new FileStream(Path.Combine(logs, current), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            text = new StreamReader(stream).ReadToEnd();
        }
        Assert.Contains(": hello" + Environment.NewLine, text);
        // The exception's line is followed directly by a stack line starting with "   at
        // ServicesTests.".
        Assert.Contains("InvalidOperationException: boom" + Environment.NewLine + "   at ServicesTests.", text);
    }
}
