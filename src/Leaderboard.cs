/*
 * Stores id and score pairs, where a negative id marks the player and matches any other negative
 * id. Entries are ranked by score, and each id keeps only its best score. The board converts to
 * and from dictionaries for JSON storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class Leaderboard : IDictionarySerializable
{
    private List<LeaderboardItem> _items = new List<LeaderboardItem>();

    /// <summary>
    /// Returns up to count entries ranked by score, with the player placed first among equal
    /// scores. If the player is not in the top count-1, the last slot goes to the player: with
    /// count 3 and the player fifth, the result is the top two plus the player.
    /// </summary>
    public LeaderboardItem[] GetLeaderboard(int count)
    {
        var result = new List<LeaderboardItem>();
        if (count > 0)
        {
            bool addPlayer = false;
            foreach (var leaderboardItem in _items.OrderByDescending(i => i.Score).ThenBy(i => i.Id == -1 ? 0 : 1))
            {
                result.Add(leaderboardItem);
                addPlayer = addPlayer || leaderboardItem.Id < 0;
                if (count-1 == result.Count && !addPlayer)
                {
                    if (_items.Any(it => it.Id < 0))
                    {
                        result.Add(_items.First(it => it.Id < 0));
                    }
                }
                if (count == result.Count)
                {
                    break;
                }               
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// A zero-based place counting strictly higher scores, so tied entries share a place. Returns
    /// -1 for an unknown id.
    /// </summary>
    public int GetPlace(int id)
    {
        if (_items.All(item => item.Id != id))
        {
            return -1;
        }
        var score = _items.First(item => item.Id == id).Score;
        return _items.Count(item => item.Score > score);

    }

    /// <summary>
    /// Returns 0 for an unknown id.
    /// </summary>
    public int GetScore(int i)
    {
        if (_items.Any(item => item.Id == i))
        {
            return _items.First(item => item.Id == i).Score;
        }
        return 0;
    }

    /// <summary>
    /// Keeps only the best score. A negative id updates the first negative entry. Because the item
    /// is a struct, the modified copy has to be written back to the list.
    /// </summary>
    public void SetScore(int id, int score)
    {
        if (id < 0)
        {
            bool found = false;
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                if (item.Id < 0)
                {
                    if (item.Score < score)
                    {
                        item.Score = score;
                        _items[i] = item;
                    }
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _items.Add(new LeaderboardItem(id, score));
            }
            return;
        }
        bool find = false;
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].Id == id)
            {
                if (_items[i].Id >= 0)
                {
                    if (_items[i].Score < score)
                    {
                        _items[i] = new LeaderboardItem(id, score);
                    }
                    find = true;
                    break;
                }
            }
        }
        if (!find)
        {
            _items.Add(new LeaderboardItem(id, score));
        }
    }

    /// <summary>
    /// Clears the list first, so a failure partway leaves only what was already read. Entries that
    /// fail to parse are skipped. A missing or mistyped "items" key ends up in the catch and
    /// returns false.
    /// </summary>
    public bool Deserialize(Dictionary<string, object> dict)
    {
        try
        {
            _items.Clear();
            var list = dict["items"] as List<object>;
            foreach (var item in list)
            {
                LeaderboardItem leaderboardItem;
                leaderboardItem = new LeaderboardItem();
                if (leaderboardItem.Deserialize(item as Dictionary<string, object>))
                {
                    _items.Add(leaderboardItem);
                }
            }
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }

    public Dictionary<string, object> Serialize()
    {
        var result = new Dictionary<string, object>();
        var list = new List<object>();
        foreach (var leaderboardItem in _items)
        {
            list.Add(leaderboardItem.Serialize());
        }
        result["items"] = list;
        return result;
    }
}
