/*
 * Checks Leaderboard on its own: ordering, ties, shared places, scores that only rise, and
 * deserialization that skips bad items. The last test runs the game through World to show that an
 * unreadable saved total is replaced.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
    [Fact]
    public void OrdersByScoreWithThePlayerFirstAmongTiesAndAlwaysListed()
    {
        var board = new Leaderboard();
        board.SetScore(0, 50);
        board.SetScore(1, 40);
        board.SetScore(-1, 40);
        board.SetScore(2, 30);
        board.SetScore(3, 20);
        // 0 leads with 50. The tie at 40 puts the player, id -1, before 1, and 2 and 3 fall
        // outside the top three.
        Assert.Equal(new[] { 0, -1, 1 }, board.GetLeaderboard(3).Select(i => i.Id));

        board.SetScore(4, 60);
        board.SetScore(5, 70);
        // By score the top three would be 5, 4 and 0. The player's id still takes the last slot,
        // because it is always listed.
        Assert.Equal(new[] { 5, 4, -1 }, board.GetLeaderboard(3).Select(i => i.Id));
        // A count of 0 gives an empty list, even though the player is otherwise always listed.
        Assert.Empty(board.GetLeaderboard(0));
    }

    [Fact]
    public void PlacesShareTiesAndScoresOnlyRise()
    {
        var board = new Leaderboard();
        board.SetScore(0, 10);
        board.SetScore(1, 10);
        board.SetScore(2, 5);
        board.SetScore(-1, 7);
        board.SetScore(-2, 3);
        // 2 is below 0's score of 10, so the score stays at 10.
        board.SetScore(0, 2);

        // Ties share a place. The player's 7 comes third behind two scores of 10 and gets place 2,
        // so places skip past tied entries.
        Assert.Equal(0, board.GetPlace(1));
        Assert.Equal(0, board.GetPlace(0));
        Assert.Equal(2, board.GetPlace(-1));
        // An unknown id has place -1 and, below, score 0.
        Assert.Equal(-1, board.GetPlace(9));
        Assert.Equal(7, board.GetScore(-1));
        Assert.Equal(2, board.GetLeaderboard(5).Count(i => i.Score == 10));
        Assert.Equal(0, board.GetScore(9));
    }

    [Fact]
    public void DeserializeFailsOnBadDataAndSkipsBadItems()
    {
        var board = new Leaderboard();
        // A dictionary without "items" fails, and so does one whose "items" is not a list.
        Assert.False(board.Deserialize(new Dictionary<string, object>()));
        Assert.False(board.Deserialize(new Dictionary<string, object> { { "items", "x" } }));

        var items = new List<object>
        {
            new Dictionary<string, object> { { "Id", 3L }, { "Score", 12L } },
            new Dictionary<string, object> { { "Id", "x" }, { "Score", 1L } },
            "not an item"
        };
        // One good entry is enough for success. The entry with a string Id and the plain string
        // are skipped.
        Assert.True(board.Deserialize(new Dictionary<string, object> { { "items", items } }));
        Assert.Equal(new[] { 3 }, board.GetLeaderboard(5).Select(i => i.Id));
        Assert.Equal(12, board.GetScore(3));
    }

    [Fact]
    public void UnreadableTotalsAreReplacedByRandomScores()
    {
        var data = World.Start();
        // Saves a total whose items is a number, which the next start with the same data folder
        // cannot read.
        ZPlayerPrefs.SetString("total", "{\"items\": 5}");
        ZPlayerPrefs.Save();

        World.Start(data: data);
        var items = LeaderboardController.Instance.Total.GetLeaderboard(20);
        // The replacement has one entry for each bot id from 0 to Count - 1, each with a score in
        // 0..1999.
        Assert.Equal(Enumerable.Range(0, PlayersManager.Instance.Count), items.Select(i => i.Id).OrderBy(i => i));
        Assert.All(items, i => Assert.InRange(i.Score, 0, 1999));
    }
}
