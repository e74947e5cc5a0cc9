/*
 * Shows a booster icon on an arrow by loading the sprite named after the booster type plus "_img
 * 1" from Resources.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.__Hole
{
    public class Arrow : MonoBehaviour
    {
        [SerializeField]
        private Image _booster;

        public void AddBoosterType(BoosterType type)
        {
            _booster.sprite = Resources.Load<Sprite>(type.ToString() + "_img 1");
        }
    }
}
