/*
 * Shows the total-leaderboard score for id -1 once on Awake, and hides its own object when Close
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class LeaderboardMainMenu : MonoBehaviour
    {
        [SerializeField] private Text _score;

        private void Awake()
        {
            _score.text = LeaderboardController.Instance.Total.GetScore(-1).ToString();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
