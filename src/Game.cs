/*
 * Counts the round down from GameParams.GameTime each frame and raises TimeLeftChanged on every
 * change. At zero it saves the leaderboard total, hides the settings object and shows game over.
 */
using System;
using UnityEngine;

public class Game : MonoBehaviour
{
    [SerializeField] private GameObject _settings;
    [SerializeField] private GameObject _gameOver;

    private float _timeLeft;

    /// <summary>
    /// The empty handler lets the setter raise the event even with no subscribers.
    /// </summary>
    public event Action<float> TimeLeftChanged = f => { };
    public float TimeLeft
    {
        get { return _timeLeft; }
        set
        {
            _timeLeft = value;
            TimeLeftChanged(value);
        }
    }

    private void Awake()
    {
        TimeLeft = GameParams.GameTime;
        StartCoroutine(UpdateTimeLeft());
    }

    private System.Collections.IEnumerator UpdateTimeLeft()
    {
        while (TimeLeft > 0)
        {
            yield return null;
            // Clamping at zero makes the loop end at exactly 0.
            TimeLeft = Mathf.Clamp(TimeLeft - Time.deltaTime, 0, TimeLeft);
        }
        LeaderboardController.Instance.SaveTotal();
        _settings.gameObject.SetActive(false);
        _gameOver.gameObject.SetActive(true);
    }
}
