/*
 * Prepares the end-of-match screen in Awake. It ends analytics, plays a sound and counts the game,
 * then shows an ad unless no-ads was bought. It fills in the score and a caption, and keeps the
 * no-ads button visible in step with the purchase state. That state arrives through an event
 * subscribed here and removed in OnDestroy. The public methods serve buttons: each plays a click,
 * then opens invites, requests the purchase or loads a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts;
using DG.Tweening;
using Assets.Procedural;
using Assets.Modules.CrossPromo;
using Assets.Root.Scripts;
using Common;

namespace Assets.Scripts
{
    public class GameOverController : MonoBehaviour
    {
        [SerializeField]
        private Text _caption;

        [SerializeField]
        private Text _score;

        [SerializeField]
        private Hole _player;

        [SerializeField]
        private GameObject _noAdsObject;

		[SerializeField]
		private CrossPromoView _crossPromoView;

		private void Awake()
        {
            AnalyticsCollector.Instance.EndMatch();
            AudioManager.Instance.PlaySound("win");
            // The count goes up before the check, so the first recorded game (counter 1) never
            // shows an ad.
            GamesCounter.Instance.Increase();

            if (!NoAdsManager.Instance.State && GamesCounter.Instance.Counter > 1)
            {
                Debug.Log("Show Ad");
                UnityEngine.Advertisements.Advertisement.Show();
            }

            _score.text = _player.CurrentScore + string.Empty;
            // Id -1 is the local player, as the HUD treats negative ids. Place 0 means first,
            // which earns "Winner!".
            _caption.text = LeaderboardController.Instance.Current.GetPlace(-1) == 0 ? "Winner!" : "Game Over";
            _noAdsObject.gameObject.SetActive(!NoAdsManager.Instance.State);
            NoAdsManager.Instance.StateChanged += HandleNoAdsStateChanged;

            CrossPromoManager.Instance.AttachView(_crossPromoView);
		}

        private void HandleNoAdsStateChanged(object sender, bool e)
        {
            _noAdsObject.gameObject.SetActive(!NoAdsManager.Instance.State);
        }

        public void Share()
		{
            AudioManager.Instance.PlaySound("button");
            var result = GetSocialSdk.Ui.GetSocialUi.CreateInvitesView().Show();
            Debug.Log("Smart Invites view was shown: " + result);
        }

        void OnDestroy()
        {
            CrossPromoManager.Instance.DetachView(_crossPromoView);
            // Unsubscribing stops the singleton's event from calling into a destroyed controller.
            NoAdsManager.Instance.StateChanged -= HandleNoAdsStateChanged;
        }

		public void NoAds()
        {
            AudioManager.Instance.PlaySound("button");
            NoAdsManager.Instance.BuyRequest();
        }
        public void MainMenu()
        {
            AudioManager.Instance.PlaySound("button");
            // Scenes load by build index: 0 here, 1 in PlayAgain.
            SceneManager.LoadScene(0);
        }

        public void PlayAgain()
        {
            AudioManager.Instance.PlaySound("button");
            SceneManager.LoadScene(1);
        }
    }
}
