/*
 * Drives a round in the Game scene through frames, key and stick commands and button clicks. It
 * checks the countdown, the HUD, movement and its clamping, and parts falling into the hole, which
 * give score and growth. It also covers buildings loosening while held, how the city is built and
 * refilled, and buildings turning transparent.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void TheTimeCountsDownAndTheRoundEndsOnTheGameOverPanel()
    {
        // A 3 s round: after one second about 2 s remain.
        World.Play(3);
        var game = World.Find<Game>();
        var settings = (GameObject)World.Get(game, "_settings");
        var gameOver = (GameObject)World.Get(game, "_gameOver");
        Host.Run(1);
        Assert.InRange(game.TimeLeft, 1.9f, 2.05f);
        // Settings is open when the round ends, and the end must close it.
        Program.Click("Settings");
        // Set just before the end so that the later check shows the round's end writes the totals
        // into PlayerPrefs as JSON.
        LeaderboardController.Instance.Total.SetScore(-1, 777);
        Assert.False(gameOver.activeSelf);

        // 2.1 s runs past the remaining time, and TimeLeft stops at 0 rather than going negative.
        Host.Run(2.1f);
        Assert.Equal(0, game.TimeLeft);
        Assert.False(settings.activeSelf);
        Assert.True(gameOver.activeSelf);
        Assert.Contains("\"Id\":-1,\"Score\":777", PlayerPrefs.GetString("total", ""));
    }

    [Fact]
    public void TheHudShowsLevelScoreTimeAndTheRoundsRows()
    {
        // 75.9 s left shows as "1:15", so the seconds are cut down, not rounded up.
        World.Play(75.9f, bots: true);
        var hud = World.Find<GameSceneController>();
        Assert.Equal("2", ((Text)World.Get(hud, "_level")).text);
        Assert.Equal("0", ((Text)World.Get(hud, "_score")).text);
        Assert.Equal("1:15", ((Text)World.Get(hud, "_timeLeft")).text);
        var rows = (List<Text>)World.Get(hud, "_leaderboard");
        // Five rows are expected: the player, then bots 0 to 3, each in its player's name and
        // colour.
        var players = new[] { PlayersManager.Instance.Player }.Concat(Enumerable.Range(0, 4).Select(PlayersManager.Instance.GetPlayer));
        Assert.Equal(players.Select(p => p.Name), rows.Select(r => r.text));
        Assert.Equal(players.Select(p => ColorsManager.Instance.GetColor(p.ColorId)), rows.Select(r => r.color));

        // The level text follows a new size without a frame being run, and a "play level up ("
        // line is logged.
        World.Player.CurrentSize = 3;
        Assert.Equal("3", ((Text)World.Get(hud, "_level")).text);
        Assert.Contains(World.Log, l => l.StartsWith("play level up ("));
        Program.Click("Settings");
        Assert.True(((GameObject)World.Get(hud, "_settings")).activeSelf);
        Assert.Contains("play button", World.Log);
    }

    [Fact]
    public void KeysAndTheJoystickMoveTheHoleWithinTheBounds()
    {
        World.Play();
        var hole = World.Player;
        var start = hole.transform.position;
        // Half a second of Right moves the hole 4.7 to 4.8 along x, roughly 9.5 units per second.
        Program.Run("key Right 0.5");
        Assert.InRange(hole.transform.position.x - start.x, 4.7f, 4.8f);

        // A stick push of 0.05 leaves z exactly unchanged, while 0.55 for half a second moves the
        // hole 2.3 to 2.4.
        Program.Run("stick 0 0.05 0.5");
        Assert.Equal(start.z, hole.transform.position.z);
        Program.Run("stick 0 0.55 0.5");
        Assert.InRange(hole.transform.position.z - start.z, 2.3f, 2.4f);
        // Setting the axis directly and running frames must leave z within that same range.
        TCKInput.SetAxis("Joystick", Vector2.up);
        Host.Run(0.5f);
        TCKInput.SetAxis("Joystick", Vector2.zero);
        Assert.InRange(hole.transform.position.z - start.z, 2.3f, 2.4f);

        // Five seconds in each direction is more than enough to reach the edge. The hole stops at
        // -19 and later at 19 on both axes.
        Program.Run("key Left 5");
        Program.Run("key Down 5");
        Assert.Equal(new Vector3(-19, 0, -19).ToString(), hole.transform.position.ToString());
        Program.Run("key Right 5");
        Program.Run("key Up 5");
        Assert.Equal(new Vector3(19, 0, 19).ToString(), hole.transform.position.ToString());
    }

    [Fact]
    public void APartWhollyInsideFallsInScoresAndGrowsTheHoleAtItsThresholds()
    {
        World.Play();
        Host.Run(1.1f);
        var hole = World.Player;
        var towers = World.Buildings("Tower");
        var popups = new HashSet<string>();
        // Centres the hole over the tower's bottom part.
        hole.transform.position = new Vector3(towers[0][0].transform.position.x, 0, towers[0][0].transform.position.z);
        World.RunUntil(() =>
        {
            // Pop-up texts are gathered on every frame, since a pop-up lasts only a short time.
            popups.UnionWith(Object.FindObjectsOfType<Text>().Where(t => t.name == "Points(Clone)").Select(t => t.text));
            return towers[0].All(p => p.IsDestroyed);
        }, 4);

        // A whole tower gives 6 points and a "+2" pop-up, and every part ends below the ground.
        Assert.Equal(6, hole.CurrentScore);
        Assert.Contains("+2", popups);
        Assert.All(towers[0], p => Assert.True(p.transform.position.y < 0));
        Assert.Equal("6", ((Text)World.Get(World.Find<GameSceneController>(), "_score")).text);
        // Progress reads 0.1 at 6 points, and within a second the size reaches 2.5. After three
        // towers it is 18 points, size 3 and progress 0.2.
        Assert.Equal(0.1f, ((Image)World.Get(hole, "_progress")).fillAmount, 3);
        Assert.True(World.RunUntil(() => hole.CurrentSize == 2.5f, 1));

        World.Feed(hole, towers[1][0]);
        World.RunUntil(() => towers[1].All(p => p.IsDestroyed), 4);
        World.Feed(hole, towers[2][0]);
        World.RunUntil(() => towers[2].All(p => p.IsDestroyed) && hole.CurrentSize == 3, 4);
        Assert.Equal(18, hole.CurrentScore);
        Assert.Equal(3, hole.CurrentSize);
        Assert.Equal(0.2f, ((Image)World.Get(hole, "_progress")).fillAmount, 3);
        // Fed parts are destroyed while the hole works, and no MissingReferenceException may be
        // logged.
        Assert.DoesNotContain(World.Log, l => l.StartsWith("MissingReferenceException"));

        // Turned off and on again while a pop-up waits, the floating text shows the next score.
        var floating = (FloatingText)World.Get(hole, "_floatingText");
        // A pop-up is queued before the object is switched off and on. The next AddText must still
        // show "+99".
        floating.AddText(1);
        floating.gameObject.SetActive(false);
        floating.gameObject.SetActive(true);
        floating.AddText(99);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "+99");
    }

    [Fact]
    public void ABuildingLoosensWhileAPartIsHeldAndSettlesWhenFreed()
    {
        World.Play();
        Host.Run(1.1f);
        var hole = World.Player;
        var house = World.Buildings("House").First();
        hole.transform.position = new Vector3(house[0].transform.position.x, 0, house[0].transform.position.z);
        // Holding the bottom part gives every part of the house a Rigidbody and marks each as
        // captured by this hole's collider.
        World.RunUntil(() => house[0].IsCaptured(), 1);
        Assert.All(house, p => Assert.NotNull(p.GetComponent<Rigidbody>()));
        Assert.All(house, p => Assert.True(p.IsBuildingCaptured(hole.ChangeBallLayer)));

        // Moving 3 units away frees the house within 0.1 s: every Rigidbody is removed, no part
        // counts as captured, and the bottom part is not destroyed.
        hole.transform.position += new Vector3(3, 0, 0);
        Host.Run(0.1f);
        Assert.All(house, p => Assert.Null(p.GetComponent<Rigidbody>()));
        Assert.All(house, p => Assert.False(p.IsBuildingCaptured()));
        Assert.False(house[0].IsDestroyed);

        // Two holes hold parts, and the one that came second lets go last.
        var other = Object.FindObjectsOfType<HoleCollider>(true).First(c => c != hole.ChangeBallLayer);
        house[0].Capture(hole.ChangeBallLayer);
        house[1].Capture(other);
        house[0].Free(hole.ChangeBallLayer);
        house[1].Free(other);
        Assert.All(house, p => Assert.False(p.IsBuildingCaptured()));
    }

    [Fact]
    public void TheCityIsBuiltFromPrefabsAndEatenBuildingsAreReplaced()
    {
        // Starts the scene without Play, so the bots stay active. A single frame builds the city.
        World.Start("Game");
        Host.Frame();
        var parts = Object.FindObjectsOfType<HolableObject>();
        // 49 distinct parent transforms mean 49 buildings.
        Assert.Equal(49, parts.Select(p => p.transform.parent).Distinct().Count());
        var kiosk = World.Buildings("Kiosk").First()[0];
        // At first the kiosk is not edible and sits below 0.3. After 1.1 s it is edible at exactly
        // 0.3 and centred on its cell.
        Assert.False(kiosk.CanBeEaten);
        Assert.True(kiosk.transform.position.y < 0.3f);
        var boosted = parts.Where(p => p.BoosterType != BoosterType.Undefined).ToList();
        Assert.NotEmpty(boosted);
        // Each boosted part's material is named after its booster with "_mat" appended.
        // BuildingsData keeps one entry per boosted part.
        Assert.All(boosted, p => Assert.Equal(p.BoosterType + "_mat", p.GetComponent<Renderer>().material.name));
        Assert.Equal(boosted.Count, ((HashSet<IHolableObject>)World.Get(World.Find<BuildingsData>(), "_holes")).Count);

        Host.Run(1.1f);
        Assert.True(kiosk.CanBeEaten);
        Assert.Equal(0.3f, kiosk.transform.position.y, 3);
        var cell = kiosk.transform.parent.position;
        Assert.Equal(cell.x, kiosk.transform.position.x, 3);
        // Cell x positions are multiples of 6.
        Assert.Equal(0, cell.x % 6, 3);

        // Marking the part destroyed and running one frame removes the kiosk, which Unity's ==
        // null then reports. New parts, not yet edible, appear under a parent named after the
        // cell's position.
        kiosk.IsDestroyed = true;
        Host.Frame();
        Assert.True(kiosk == null);
        var risen = Object.FindObjectsOfType<HolableObject>().Where(p => p.transform.parent.name == cell.ToString()).ToList();
        Assert.NotEmpty(risen);
        Assert.All(risen, p => Assert.False(p.CanBeEaten));
    }

    [Fact]
    public void BuildingsBetweenTheCameraAndThePlayerTurnTransparent()
    {
        World.Play();
        var tower = World.Buildings("Tower").First();
        var hole = World.Player;
        // Puts the hole 1.5 beyond and 0.75 below the tower's bottom part, so the tower stands
        // between the camera and the hole. Moving 3 along x clears the view again.
        hole.transform.position = tower[0].transform.position + new Vector3(0, -0.75f, 1.5f);
        Host.Run(0.1f);
        Assert.All(tower, p => Assert.EndsWith("_transparent", p.GetComponent<Renderer>().material.name));

        hole.transform.position += new Vector3(3, 0, 0);
        Host.Run(0.1f);
        Assert.All(tower, p => Assert.DoesNotContain("_transparent", p.GetComponent<Renderer>().material.name));
    }
}
