/*
 * Checks the menu, game-over and debug screens by clicking buttons and reading their fields.
 * Several tests start twice with one data folder, so the second start reads what the first saved:
 * totals, games played and the no-ads purchase. It also checks that ads show only from the second
 * game, that Java callbacks reach their handlers, and the debug GUI's frame-rate and restart
 * actions.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using GetSocialSdk.Core;
using GetSocialSdk.Ui;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreensTests
{
    [Fact]
    public void TheMenuShowsTheBestScoreAndTheTotalsKeptByAnEarlierRunAndItsPanelsClose()
    {
        // The first start creates the data folder and saves a total. The second start, in Menu
        // with the same folder, is read as a new run.
        var data = World.Start();
        LeaderboardController.Instance.Total.SetScore(-1, 4321);
        LeaderboardController.Instance.SaveTotal();

        World.Start("Menu", data);
        var best = World.Find<LeaderboardMainMenu>();
        var totals = World.Find<LeaderboardView>();
        Assert.Equal("4321", ((Text)World.Get(best, "_score")).text);
        var rows = (List<Text>)World.Get(totals, "_leaderboard");
        var second = LeaderboardController.Instance.Total.GetLeaderboard(5)[1];
        var bot = PlayersManager.Instance.GetPlayer(second.Id);
        // Rows read "place. name - score", with the player shown as "You". The second row belongs
        // to the bot whose id holds second place.
        Assert.Equal("1. You - 4321", rows[0].text);
        Assert.Equal($"2. {bot.Name} - {second.Score}", rows[1].text);
        Assert.Equal(ColorsManager.Instance.GetColor(bot.ColorId), rows[1].color);

        // The first Close hides only the best-score panel. The second Close hides the totals.
        Program.Click("Close");
        Assert.False(best.gameObject.activeSelf);
        Assert.True(totals.gameObject.activeSelf);
        Program.Click("Close");
        Assert.False(totals.gameObject.activeSelf);
    }

    [Fact]
    public void GameOverShowsTheResultCountsGamesAndShowsAnAdFromTheSecondGameOn()
    {
        var data = World.Start();
        // A 0.5 s round with the bots off ends after 0.6 s. Score 0 still wins, and the first game
        // shows no ad.
        World.Play(0.5f, data: data);
        Host.Run(0.6f);
        var over = World.Find<GameOverController>();
        Assert.Equal("Winner!", ((Text)World.Get(over, "_caption")).text);
        Assert.Equal("0", ((Text)World.Get(over, "_score")).text);
        Assert.Equal("1. You - 0", ((List<Text>)World.Get(World.Find<LeaderboardView>(), "_leaderboard"))[0].text);
        Assert.Equal(1, GamesCounter.Instance.Counter);
        Assert.Contains("Analytics event match_end", World.Log);
        Assert.Contains("play win", World.Log);
        Assert.DoesNotContain("Advertisement shown", World.Log);

        // The bot score is cleared when PlayAgain is clicked and a frame runs. Set again, it beats
        // the player's 0, so the second game ends as "Game Over" and shows an ad.
        LeaderboardController.Instance.Current.SetScore(2, 9);
        Program.Click("PlayAgain");
        Host.Frame();
        Assert.Equal(0, LeaderboardController.Instance.Current.GetScore(2));
        LeaderboardController.Instance.Current.SetScore(2, 9);
        Host.Run(0.6f);
        Assert.Equal("Game Over", ((Text)World.Get(World.Find<GameOverController>(), "_caption")).text);
        Assert.Contains("Advertisement shown", World.Log);

        Program.Click("MainMenu");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Starting again with the same folder reads the saved count of 2 games.
        World.Start(data: data);
        Assert.Equal(2, GamesCounter.Instance.Counter);
    }

    [Fact]
    public void NoAdsStaysUnpaidUnlessTheStoreApprovesThePurchase()
    {
        var data = World.Start();
        World.Play(0.1f, data: data);
        Host.Run(0.2f);
        var noAds = (GameObject)World.Get(World.Find<GameOverController>(), "_noAdsObject");
        // By default the store declines, so the option stays unpaid and its button stays visible.
        Program.Click("NoAds");
        Assert.Contains("Purchase of no_ads failed: PaymentDeclined", World.Log);
        Assert.False(Assets.Root.Scripts.NoAdsManager.Instance.State);
        Assert.True(noAds.activeSelf);

        // The fake store approves the purchase. The flag is reset in finally so that later tests
        // see the declining store again.
        StandardPurchasingModule.Instance().useFakeStoreAlways = true;
        try
        {
            Program.Click("NoAds");
        }
        finally
        {
            StandardPurchasingModule.Instance().useFakeStoreAlways = false;
        }
        Assert.True(Assets.Root.Scripts.NoAdsManager.Instance.State);
        Assert.False(noAds.activeSelf);

        // In the next game, the count reaches 2 but no ad is shown and the no-ads button stays
        // hidden.
        World.Play(0.1f, data: data);
        Host.Run(0.2f);
        Assert.Equal(2, GamesCounter.Instance.Counter);
        Assert.False(((GameObject)World.Get(World.Find<GameOverController>(), "_noAdsObject")).activeSelf);
        Assert.DoesNotContain("Advertisement shown", World.Log);
    }

    [Fact]
    public void ShareShowsTheInvitesViewAndJavaCallbacksReachTheirHandlers()
    {
        World.Play(0.1f);
        Host.Run(0.2f);
        Program.Click("Share");
        Assert.Contains("GetSocial view InvitesViewBuilder shown", World.Log);
        Assert.Contains("Smart Invites view was shown: True", World.Log);

        var calls = new List<string>();
        // Each proxy is invoked by Java method name with the remaining values as arguments.
        var proxies = new Dictionary<AndroidJavaProxy, object[]>
        {
            { new MentionClickListenerProxy(id => calls.Add("mention " + id)), new object[] { "onMentionClicked", "u7" } },
            { new TagClickListenerProxy(tag => calls.Add("tag " + tag)), new object[] { "onTagClicked", "city" } },
            { new ActionButtonListenerProxy((action, post) => calls.Add("action " + action)), new object[] { "onButtonClicked", "open", new AndroidJavaObject() } }
        };
        foreach (var proxy in proxies)
        {
            proxy.Key.Invoke((string)proxy.Value[0], proxy.Value.Skip(1).ToArray());
        }
        // The handlers do not run at invoke time. They run on the next frame, in invoke order.
        Assert.Empty(calls);
        Host.Frame();
        Assert.Equal(new[] { "mention u7", "tag city", "action open" }, calls);

        // The view-state listener calls its handlers at once, with no frame needed.
        var view = new ViewStateListener(() => calls.Add("open"), () => calls.Add("close"));
        view.Invoke("onOpen", new object[0]);
        view.Invoke("onClose", new object[0]);
        Assert.Equal(new[] { "open", "close" }, calls.Skip(3));
    }

    [Fact]
    public void TheDebugGuiSetsTheFrameRateRestartsTheRoundAndTogglesTheFpsCounter()
    {
        // Set to other values first, so the asserts show that Play sets 60 frames per second and a
        // vSync count of 1.
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 0;
        World.Play();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, QualitySettings.vSyncCount);
        var fps = (GameObject)World.Get(World.Find<BootStrapper>(), "_fpsCounter");
        Program.Click("Show/Hide fps");
        Assert.False(fps.activeSelf);
        Program.Click("Show/Hide fps");
        Assert.True(fps.activeSelf);

        var game = World.Find<Game>();
        Host.Run(1);
        // Restart, after one frame, destroys the old Game and brings a new one with the full
        // default 80 s.
        Program.Click("Restart");
        Host.Frame();
        Assert.True(game == null);
        Assert.InRange(World.Find<Game>().TimeLeft, 79.9f, 80);
    }
}
