/*
 * Lazily creates one shared instance that holds two boards. The current board lives only in
 * memory. The total board is stored as JSON under "total" in ZPlayerPrefs.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class LeaderboardController
{
    private static LeaderboardController _leaderboardController;

    private Leaderboard _current;
    private Leaderboard _total;

    private LeaderboardController()
    {
        CreateCurrent();
        CreateTotal();
    }

    public static LeaderboardController Instance
    {
        get
        {
            if (_leaderboardController == null)
            {
                _leaderboardController = new LeaderboardController();
            }
            return _leaderboardController;
        }
    }

    public void CreateCurrent()
    {
        _current = new Leaderboard();
    }

    /// <summary>
    /// When the stored text can't be read into a board, this seeds one entry per player index with
    /// a random score from 0 to 1999. Either way, the result is saved right away.
    /// </summary>
    public void CreateTotal()
    {
        _total = new Leaderboard();
        var json = ZPlayerPrefs.GetString("total", string.Empty);
        try
        {
            if (!_total.Deserialize(Json.Deserialize(json) as Dictionary<string, object>))
            {
                throw new InvalidCastException();
            }
        }
        catch (Exception)
        {
            _total = new Leaderboard();
            for (int i = 0; i < PlayersManager.Instance.Count; i++)
            {
                Total.SetScore(i, UnityEngine.Random.Range(0, 2000));
            }
        }
        SaveTotal();
    }

    public Leaderboard Current
    {
        get { return _current; }
    }

    public Leaderboard Total
    {
        get { return _total; }
    }

    public void SaveTotal()
    {
        var prefsString = Json.Serialize(Total.Serialize());
        ZPlayerPrefs.SetString("total", prefsString);
        ZPlayerPrefs.Save();
    }
}
