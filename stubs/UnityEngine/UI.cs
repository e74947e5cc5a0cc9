// Stand-in for Unity's UI package and UnityEvent: texts, images and buttons hold their state;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        /// <summary>
        /// A plain measure: 10 units a character, 20 a line.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                float width = 0;
                foreach (var line in text.Split('\n'))
                {
                    width = Mathf.Max(width, line.Length * 10f);
                }
                return width;
            }
        }

        public float preferredHeight { get { return text.Split('\n').Length * 20f; } }
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp(value, 0, 1); }
        }
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick { get; set; } = new Events.UnityEvent();
    }
}
