/*
 * Shows gains as "+N" labels cloned from a hidden prototype; each label rises from y −150 to 150
 * over _duration and then destroys itself. AddText queues values and starts a single coroutine.
 * Each pass of that coroutine sums everything queued into one label and then waits _delay, so
 * values added meanwhile merge into the next label; for example, 5 and 3 added during the same
 * wait show as "+8".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    [SerializeField] private Text _prototype;
    [SerializeField] private float _delay;
    [SerializeField] private float _duration;

    private Coroutine _currentCoroutine;
    private Queue<int> _texts = new Queue<int>();
    private Color _color = Color.white;

    private void Awake()
    {
        _prototype.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disabling stops the coroutine, so its handle is cleared for AddText to start it again.
    /// </summary>
    private void OnDisable()
    {
        _currentCoroutine = null;
    }

    public void SetColor(Color color)
    {
        _color = color;
    }

    /// <summary>
    /// Values queued while the component is inactive wait until a later AddText arrives while it is
    /// active.
    /// </summary>
    public void AddText(int text)
    {
        _texts.Enqueue(text);
        if (isActiveAndEnabled && _currentCoroutine == null)
        {
            _currentCoroutine = StartCoroutine(ScoreCoroutine());
        }
    }

    private IEnumerator ScoreCoroutine()
    {
        while (_texts.Count > 0)
        {
            var text = _texts.Sum();

            _texts.Clear();
        
            GameObject go = UnityEngine.Object.Instantiate(_prototype.gameObject);
            go.gameObject.SetActive(true);
            Text t = go.GetComponent<Text>();
        
            t.transform.SetParent(_prototype.transform.parent, false);
            t.transform.localPosition = new Vector3(0, -150, 0);
            t.color = _color;
            if (t != null)
            {
                t.text = "+" + text;
                t.transform.DOLocalMove(new Vector3(0, 150, 0), _duration).OnComplete(() => Destroy(t.gameObject));
            }

            yield return new WaitForSeconds(_delay);
        }
        _currentCoroutine = null;

    }
}
