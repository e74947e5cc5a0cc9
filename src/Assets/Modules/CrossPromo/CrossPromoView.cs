/*
 * Shows one promoted app. The manager hands it an item, and the view then shows its root, loops
 * the item's sprite frames on the image and makes the play button open the item's store link. A
 * null item hides the root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Modules.CrossPromo
{
    public class CrossPromoView : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private Image _image;

        [SerializeField] private Button _playButton;

        public CrossPromoConfigItemDynamic Item { get; private set; }

        private Coroutine _currentCoroutine;

        private IEnumerator SwitchFrames(List<Sprite> sprites, float delay, float delayEnd)
        {
            int frame = 0;

            while (true)
            {
                _image.sprite = sprites[frame];
                yield return new WaitForSeconds(delay);
                frame++;

                // After the last frame it stays on screen for delay plus delayEnd; e.g. three
                // frames with delay 0.1 and delayEnd 1 show frames 0 and 1 for 0.1 s each and
                // frame 2 for 1.1 s.
                if (frame == sprites.Count)
                {
                    frame = 0;
                    yield return new WaitForSeconds(delayEnd);
                }

                frame %= sprites.Count;
            }
        }

        public void SetCrossPromoConfigItemDynamic(CrossPromoConfigItemDynamic item)
        {
            Item = item;

            // The old animation is stopped first so two loops never write to the same image.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }

            if (item == null)
            {
                _root.gameObject.SetActive(false);
                return;
            }

            _root.gameObject.SetActive(true);

            _currentCoroutine = StartCoroutine(SwitchFrames(item.Sprites, item.Delay, item.DelayEnd));

            // Removing earlier listeners keeps a click from also opening the link of an item shown
            // before.
            _playButton.onClick.RemoveAllListeners();
            _playButton.onClick.AddListener(() =>
            {
                Debug.Log("Opening " + item.Url);
                Application.OpenURL(item.Url);
            });
        }
    }
}
