/*
 * Keeps the game HUD in step with the player's hole and the match timer. Awake subscribes to size,
 * score and time events and refreshes each text once. OnDestroy removes the same subscriptions.
 * The leaderboard has no event and is redrawn every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Assets.Scripts;
using Common;

public class GameSceneController : MonoBehaviour
{
    [SerializeField]
    private Hole _hole;

    [SerializeField]
    private Text _level;
    
    [SerializeField]
    private Text _score;

    [SerializeField]
    private Text _timeLeft;

    [SerializeField]
    private List<Text> _leaderboard;

    [SerializeField]
    private Game _game;

    [SerializeField]
    private GameObject _settings;

    private void Awake()
    {
        _hole.CurrentSizeChanged += HandleSizeChanged;
        _hole.CurrentScoreChanged += HandleScoreChanged;
        _game.TimeLeftChanged += HandleTimeLeftChanged;
        // The first refresh shows current values before any change event fires.
        UpdateSize();
        UpdateScore();
        UpdateTimeLeft();
    }

    private void HandleTimeLeftChanged(float obj)
    {
        UpdateTimeLeft();
    }

    private void HandleScoreChanged(Hole h, float obj)
    {
        UpdateScore();
    }

    private void UpdateTimeLeft()
    {
        var time = (int)_game.TimeLeft;
        // Whole seconds are split into minutes and zero-padded seconds: 125.7 becomes 125, shown
        // as "2:05".
        _timeLeft.text = string.Format("{0:0}:{1:00}", time / 60, time % 60);
    }

    private void UpdateScore()
    {
        _score.text = _hole.CurrentScore.ToString();
    }

    private void UpdateSize()
    {
        // The label shows the integer part of the size. It changes, with a sound, only when that
        // integer changes: 2.3 to 2.9 is silent, 2.9 to 3.0 plays.
        var levelText = ((int)_hole.CurrentSize).ToString();
        if (levelText != _level.text)
        {
            _level.text = levelText;
            // No sound plays when the size is exactly 1.
            if (_hole.CurrentSize != 1)
            {
                // The integer range excludes 9, so one of eight clips, 1 to 8, is chosen.
                AudioManager.Instance.PlaySound("level up (" + UnityEngine.Random.Range(1, 9) + ")");
            }
        }
    }

    private void HandleSizeChanged(float obj)
    {
        UpdateSize();
    }

    private void Update()
    {
        UpdateLeaderboard();
    }

    private void UpdateLeaderboard()
    {
        // Asks for as many entries as there are labels. Labels beyond the returned length are
        // hidden.
        var leaderboard = LeaderboardController.Instance.Current.GetLeaderboard(_leaderboard.Count);
        for (var i = 0; i < _leaderboard.Count; i++)
        {
            if (leaderboard.Length <= i)
            {
                _leaderboard[i].gameObject.SetActive(false);
            }
            else
            {
                _leaderboard[i].gameObject.SetActive(true);
                // A negative id marks the local player, whose name and colour come from the local
                // profile.
                if (leaderboard[i].Id < 0)
                {
                    _leaderboard[i].text = PlayersManager.Instance.Player.Name;
                    _leaderboard[i].color = ColorsManager.Instance.GetColor(PlayersManager.Instance.Player.ColorId);
                }
                else
                {
                    _leaderboard[i].text = PlayersManager.Instance.GetPlayer(leaderboard[i].Id).Name;
                    _leaderboard[i].color = ColorsManager.Instance.GetColor(PlayersManager.Instance.GetPlayer(leaderboard[i].Id).ColorId);
                }
            }
        }
    }

    void OnDestroy()
    {
        _hole.CurrentSizeChanged -= HandleSizeChanged;
        _hole.CurrentScoreChanged -= HandleScoreChanged;
        _game.TimeLeftChanged -= HandleTimeLeftChanged;
    }

    public void SettingsClick()
    {
        AudioManager.Instance.PlaySound("button");
        _settings.gameObject.SetActive(true);
    }
}
