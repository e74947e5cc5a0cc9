/*
 * Exercises hole play through the World helpers. Each test starts a fresh Game scene, places holes
 * by setting their transforms, and advances frames. It reads private fields by reflection to check
 * swallowing and the respawn countdown, bot start places and chasing, which collider may capture
 * or free a part, the fit rule for capture, and how the name scales with size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HoleTests
{
    [Fact]
    public void ABiggerHoleSwallowsASmallerOneWhichCountsDownAndComesBackAtItsStart()
    {
        World.Play();
        var player = World.Player;
        // Passing true includes inactive objects. This is needed because World.Play turns off the
        // bots' holes when bots is false, and this one is switched back on just below.
        var bot = Object.FindObjectsOfType<Hole>(true).First(h => h.IsBot);
        var deadText = (Text)World.Get(bot, "_deadText");
        var start = bot.transform.position;
        bot.gameObject.SetActive(true);
        // At size 4 the player's hole is the bigger one. The two holes are then put half a unit
        // apart so they overlap.
        World.Grow(player, 4);
        player.transform.position = new Vector3(3, 0, 3);
        bot.transform.position = new Vector3(3.5f, 0, 3);
        // The bot holds 8 points from an earlier death. After the swallow the player's score is
        // expected to be 10, and once the bot comes back the field must read 0 again.
        Scenes.Set(bot, "_scoreFromLastDeath", 8);

        // 0.5 s is at most 30 frames at the helper's 60 frames per second.
        Assert.True(World.RunUntil(() => !bot.IsAlive, 0.5f));
        Assert.Equal(10, player.CurrentScore);
        Assert.Equal(bot.Nickname, ((Text)World.Get(player, "_boosterName")).text);
        Assert.True(((RectTransform)World.Get(player, "_boosterObject")).gameObject.activeSelf);
        // Positions are compared as strings, whose rounding hides tiny float drift. The bot is
        // expected back at its start as soon as it dies, before the countdown.
        Assert.Equal(start.ToString(), bot.transform.position.ToString());
        var countdown = new List<string>();
        // Records each distinct dead-text value in order of first appearance until the bot lives
        // again, for up to 210 frames.
        World.RunUntil(() =>
        {
            if (!countdown.Contains(deadText.text)) countdown.Add(deadText.text);
            return bot.IsAlive;
        }, 3.5f);
        // Only the first three values are checked, since more texts may follow "2" before the bot
        // revives.
        Assert.Equal(new[] { "4", "3", "2" }, countdown.Take(3));
        Assert.False(((GameObject)World.Get(bot, "_deadObject")).activeSelf);
        Assert.Equal(0, World.Get(bot, "_scoreFromLastDeath"));
        Assert.Equal(start.ToString(), bot.transform.position.ToString());

        // After reviving, the bot can be swallowed again from the same spot.
        bot.transform.position = new Vector3(3.5f, 0, 3);
        Assert.True(World.RunUntil(() => !bot.IsAlive, 0.5f));
    }

    [Fact]
    public void BotsStartAtRandomPlacesThenChaseAndEat()
    {
        World.Play(bots: true);
        var bots = Object.FindObjectsOfType<Hole>().Where(h => h.IsBot).ToList();
        var starts = bots.Select(b => b.transform.position).ToList();
        Assert.Equal(PlayersManager.Instance.Count, bots.Count);
        // Each start is a whole-number x and z in -20..19 on the ground plane. The next line
        // requires at least two different starts.
        Assert.All(starts, p => Assert.True(p.x >= -20 && p.x <= 19 && p.z >= -20 && p.z <= 19 && p.x == (int)p.x && p.y == 0));
        Assert.True(starts.Distinct().Count() > 1);
        Assert.All(bots, b => Assert.InRange(BotData.GetType(b.Id), 0, 2));

        // Six seconds of play must leave some bot with points and every bot moved off its start.
        Host.Run(6);
        Assert.Contains(bots, b => b.CurrentScore > 0);
        Assert.All(bots, b => Assert.NotEqual(starts[bots.IndexOf(b)], b.transform.position));

        // A smaller rival hole more than 60 from the centre is prey too: a bot that starts its
        // search out there, with no building in reach, chases the player's hole and swallows it.
        var hunter = bots.First(b => b.IsAlive);
        hunter.gameObject.SetActive(false);
        World.Grow(hunter, 4);
        // The bounds are widened so the position at x = 90 is not pulled back to the usual ±19
        // edge.
        hunter.SetBounds(new Vector3(-100, 0, -100), new Vector3(100, 0, 100));
        hunter.transform.position = new Vector3(90, 0, 0);
        World.Player.transform.position = new Vector3(90, 0, 8);
        hunter.gameObject.SetActive(true);
        Assert.True(World.RunUntil(() => !World.Player.IsAlive, 3));
    }

    [Fact]
    public void OnlyTheCaptureThatHoldsAPartMayFreeItAndNoneMayCaptureItTwice()
    {
        World.Play();
        var part = World.Buildings("Kiosk").First()[0];
        var holder = World.Player.ChangeBallLayer;
        var other = Object.FindObjectsOfType<HoleCollider>(true).First(c => c != holder);
        part.Capture(holder);
        // A part already held by one collider rejects a second capture, and it rejects a free from
        // any collider but its holder.
        Assert.Throws<InvalidOperationException>(() => part.Capture(other));
        Assert.Throws<InvalidOperationException>(() => part.Free(other));
        part.Free(holder);
        Assert.False(part.IsCaptured());
    }

    /// <summary>
    /// Offsets 0.25 and 0.3 along x bracket the edge at which the part no longer fits inside the
    /// player's starting hole.
    /// </summary>
    [Theory]
    [InlineData(0.25f, true)]
    [InlineData(0.3f, false)]
    public void APartIsCapturedOnlyWhenItFitsWhollyInsideTheHole(float offset, bool captured)
    {
        World.Play();
        // 1.1 s lets the city's parts become edible, as the city test checks.
        Host.Run(1.1f);
        var part = World.Buildings("Kiosk").First()[0];
        World.Player.transform.position = new Vector3(part.transform.position.x + offset, 0, part.transform.position.z);
        Host.Run(0.1f);
        Assert.Equal(captured, part.IsCaptured());
    }

    [Fact]
    public void TheNameScalesWithTheSizeAndFallsBackToOneWhenItIsNotANumber()
    {
        World.Play();
        var bot = Object.FindObjectsOfType<Hole>(true).First(h => h.IsBot);
        var background = (Image)World.Get(bot, "_nameBackground");
        World.Grow(bot, 4);
        bot.Tick(World.Player.Size);
        // The expected scale is 0.5 to the power 0.75, about 0.5946, checked to four decimals.
        Assert.Equal(Mathf.Pow(0.5f, 0.75f), background.rectTransform.localScale.x, 4);

        // These two calls give the scale an input that is not a number, and the expected scale is
        // then 1.
        bot.ChangeBallLayer.SetMaxSize(0);
        bot.Tick(0);
        Assert.Equal(1, background.rectTransform.localScale.x);
    }
}
