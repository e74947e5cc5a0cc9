/*
 * Fills a fixed list of text slots with ranked entries from either the total or the current
 * leaderboard, chosen by _isTotal, once when the view wakes up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class LeaderboardView : MonoBehaviour
    {
        [SerializeField] private List<Text> _leaderboard;
        [SerializeField] private bool _isTotal;

        private void Awake()
        {
            UpdateLeaderboard();
        }

        private async void UpdateLeaderboard()
        {
            // Requests exactly as many entries as there are slots; if fewer come back, the
            // remaining slots are hidden.
            var leaderboard = _isTotal
                ? LeaderboardController.Instance.Total.GetLeaderboard(_leaderboard.Count)
                : LeaderboardController.Instance.Current.GetLeaderboard(_leaderboard.Count);

            for (int i = 0; i < _leaderboard.Count; i++)
            {
                if (leaderboard.Length <= i)
                {
                    _leaderboard[i].gameObject.SetActive(false);
                }
                else
                {
                    _leaderboard[i].gameObject.SetActive(true);
                    Player player = null;

                    // A negative id marks the local player, taken straight from PlayersManager;
                    // any other id is looked up.
                    if (leaderboard[i].Id < 0)
                    {
                        player = PlayersManager.Instance.Player;
                    }
                    else
                    {
                        player = PlayersManager.Instance.GetPlayer(leaderboard[i].Id);
                    }
                    // Slot i shows a 1-based rank, for example "1. Name - 120", coloured by that
                    // player's color id.
                    _leaderboard[i].text = $"{i + 1}. {player.Name} - {leaderboard[i].Score}";
                    _leaderboard[i].color = ColorsManager.Instance.GetColor(player.ColorId);
                }
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
