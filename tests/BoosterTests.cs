/*
 * Runs one xUnit case per booster type on a newly started game: the constructor calls World.Play
 * and Host.Run(1.1f), then queues the first part of every Kiosk building. Take dequeues the next
 * kiosk part, gives it the booster, feeds it to the player's hole, checks it was destroyed, then
 * shifts the hole by (3, 0, 3) and runs one frame. The cases then read private fields of the Hole
 * and its helpers by name through World.Get and cast the results, so they depend on those fields'
 * names and types. xUnit builds a new instance for every case, so each case runs the constructor
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A case for each booster: the player's hole takes a kiosk carrying it, then the effect shows.
/// </summary>
public class BoosterTests
{
    private readonly Hole _player;
    /// <summary>
    /// Each Take uses one kiosk, so a case can take at most as many boosters as there are kiosks;
    /// Dequeue throws once the queue is empty.
    /// </summary>
    private readonly Queue<HolableObject> _kiosks;

    public BoosterTests()
    {
        World.Play();
        Host.Run(1.1f);
        _player = World.Player;
        _kiosks = new Queue<HolableObject>(World.Buildings("Kiosk").Select(b => b[0]));
    }

    private void Take(BoosterType type)
    {
        var part = _kiosks.Dequeue();
        part.SetBoosterType(type);
        World.Feed(_player, part);
        Assert.True(part.IsDestroyed);
        _player.transform.position += new Vector3(3, 0, 3);
        Host.Frame();
    }

    private RuntimeBoosterInfo Active(BoosterType type)
    {
        // GetValueOrDefault gives the type's default when no booster of that type is in the
        // dictionary, which the Size case uses to see that the booster has ended.
        return ((Dictionary<BoosterType, RuntimeBoosterInfo>)World.Get(_player, "_activeBoosters")).GetValueOrDefault(type);
    }

    [Fact]
    public void HungerScoresHalfAgainShowsItsIconAndASecondOneExtendsIt()
    {
        Take(BoosterType.Hunger);
        Assert.Equal(2, _player.CurrentScore);
        Assert.Equal("score boost", ((Text)World.Get(_player, "_boosterName")).text);
        var icons = (List<Image>)World.Get(_player, "_createdBoosters");
        var fills = (List<Image>)World.Get(_player, "_createdBoostersChilds");
        Assert.Equal("Hunger_img 1", icons[0].sprite.name);
        Assert.Equal(0.25f, icons[0].color.a);
        Assert.True(fills[0].gameObject.activeInHierarchy);
        // The range 0.99 to 0.999 needs the fill to have started draining but only barely; a fill
        // of exactly 1 would fail.
        Assert.InRange(fills[0].fillAmount, 0.99f, 0.999f);
        Assert.Equal(Color.yellow, World.Get(World.Get(_player, "_floatingText"), "_color"));

        Take(BoosterType.Hunger);
        Assert.Equal(4, _player.CurrentScore);
        // A second Hunger take is expected to extend the same entry, raising its _maxTime to 20,
        // rather than add another booster.
        Assert.Equal(20f, World.Get(Active(BoosterType.Hunger), "_maxTime"));
    }

    [Fact]
    public void SpeedDoublesTheMove()
    {
        Take(BoosterType.Speed);
        var x = _player.transform.position.x;
        // Left is held when x is above 0, otherwise Right, for 0.5; the case then expects 9.4 to
        // 9.6 units of travel along x.
        Program.Run(x > 0 ? "key Left 0.5" : "key Right 0.5");
        Assert.InRange(Mathf.Abs(_player.transform.position.x - x), 9.4f, 9.6f);
    }

    [Fact]
    public void SizeGrowsTheHoleAndItShrinksBackWhenItEnds()
    {
        Take(BoosterType.Size);
        // The sizes are compared with ==, so the hole must reach exactly 2.5 within the first
        // limit and exactly 2 within the second, not merely pass near them.
        Assert.True(World.RunUntil(() => _player.CurrentSize == 2.5f, 1));
        Assert.True(World.RunUntil(() => _player.CurrentSize == 2f, 6));
        Assert.Null(Active(BoosterType.Size));
    }

    [Fact]
    public void InvulnerabilityKeepsABiggerHoleFromEatingIt()
    {
        Take(BoosterType.Invul);
        Assert.False(_player.CanBeEaten);
        // Passing true makes FindObjectsOfType include inactive objects, which is how the bot is
        // found before it is switched on.
        var bot = Object.FindObjectsOfType<Hole>(true).First(h => h.IsBot);
        bot.gameObject.SetActive(true);
        World.Grow(bot, 4);
        bot.transform.position = _player.transform.position + new Vector3(0.5f, 0, 0);
        Host.Run(0.3f);
        Assert.True(_player.IsAlive);
    }

    [Fact]
    public void CrusherBreaksPartsTooBigToEatIntoEightCubesThatFallAndCanBeEaten()
    {
        Take(BoosterType.Crusher);
        var tower = World.Buildings("Tower").First();
        _player.transform.position = new Vector3(tower[0].transform.position.x + 0.5f, 0, tower[0].transform.position.z);
        Host.Run(0.1f);
        Assert.True(tower[0].IsDestroyed);
        Assert.False(tower[0].GetComponent<Renderer>().enabled);
        Assert.False(tower[1].IsDestroyed);
        var cubes = Object.FindObjectsOfType<HolableObject>().Where(p => p.name == "part_box").ToList();
        Assert.Equal(8, cubes.Count);
        // With a precision of 3, xUnit rounds both values to three decimals, so each cube's Size
        // must be 0.675 to that rounding.
        Assert.All(cubes, c => Assert.Equal(0.675f, c.Size, 3));
        var top = cubes.Max(c => c.transform.position.y);

        Host.Run(0.5f);
        Assert.True(cubes.Max(c => c.transform.position.y) < top);
        var score = _player.CurrentScore;
        World.Feed(_player, cubes[7]);
        Assert.True(_player.CurrentScore > score);
    }

    [Fact]
    public void VortexPullsPartsTowardTheHole()
    {
        Take(BoosterType.Vortex);
        var part = World.Buildings("House").First()[0];
        var start = new Vector3(part.transform.position.x, 0, part.transform.position.z);
        _player.transform.position = start + new Vector3(2.5f, 0, 0);
        Host.Run(0.1f);
        // The part must move 0.6 to 1.1 units in +x, toward the hole placed 2.5 units away on that
        // side.
        Assert.InRange(part.transform.position.x - start.x, 0.6f, 1.1f);
    }

    [Fact]
    public void HunterPointsArrowsAtTheThreeNearestBoostedParts()
    {
        Take(BoosterType.Hunter);
        Host.Frame();
        var nearest = World.Find<BuildingsData>().GetNearestHoles(_player);
        Assert.InRange(nearest.Count, 1, 3);
        // Unity names instantiated copies with a "(Clone)" suffix, so this keeps only the arrows
        // created at run time.
        var arrows = Object.FindObjectsOfType<Arrow>().Where(a => a.name == "Arrow(Clone)").ToList();
        // Assert.Equal compares the two sequences in order, so the arrows must come in the same
        // order as GetNearestHoles lists the parts, each sprite named after its part's booster
        // type plus "_img 1".
        Assert.Equal(nearest.Select(n => n.BoosterType + "_img 1"), arrows.Select(a => ((Image)World.Get(a, "_booster")).sprite.name));
    }
}
