/*
 * Holds one leaderboard entry as a value type, so callers must write modified copies back.
 * Deserialize parses through ToString, so numbers stored as integers or as text both load. It
 * returns false on a missing key or a bad number, and a failure can leave Id already set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct LeaderboardItem : IDictionarySerializable
{
    private int _id;
    private int _score;

    public LeaderboardItem(int id, int score)
    {
        _score = score;
        _id = id;
    }

    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
        }
    }

    public int Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public bool Deserialize(Dictionary<string, object> dict)
    {
        try
        {
            Id = int.Parse(dict["Id"].ToString());
            Score = int.Parse(dict["Score"].ToString());
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }

    public Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {"Id", Id},
            {"Score",Score}
        };
    }
}
