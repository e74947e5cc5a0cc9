/*
 * Points an arrow from this view toward each target on the XZ plane and shows the target's booster
 * icon. Arrows are cloned from an inactive prototype on demand and reused across frames. The pool
 * only grows, and spare arrows, or arrows whose targets are gone, are hidden each frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.__Hole{
    public class HunterView : MonoBehaviour
    {
        [SerializeField]
        private Arrow _prototype;

        private List<IHolableObject> _points = new List<IHolableObject>();
        private List<Arrow> _createdArrows = new List<Arrow>();

        public void SetPoints(List<IHolableObject> points)
        {
            // A null list becomes empty. The list is kept by reference, so later changes the
            // caller makes to it show up on the next update.
            _points = points ?? new List<IHolableObject>();
        }

        private void Awake()
        {
            _prototype.gameObject.SetActive(false);
            UpdatePositions();
        }

        private void Update()
        {
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            for (int i = 0; i < _points.Count; i++)
            {
                // Index i always has an arrow after this, because the pool grows one clone per
                // missing index.
                if (_createdArrows.Count <= i)
                {
                    var arrowGameObject = Instantiate(_prototype.gameObject);
                    arrowGameObject.transform.SetParent(transform, false);
                    _createdArrows.Add(arrowGameObject.GetComponent<Arrow>());
                }
                // Equals(null) catches destroyed Unity objects that are reached through the
                // interface, where the == check alone would not.
                if (_points[i] == null || _points[i].Equals(null))
                {
                    _createdArrows[i].gameObject.SetActive(false);
                    continue;
                }
                var diff = _points[i].Transform.position - transform.position;
                var diff2d = new Vector2(diff.x, diff.z);
                // The angle is measured from the left. A target in +X gives 180, and a target in
                // +Z gives -90.
                var angle = Vector2.SignedAngle(Vector2.left, diff2d);
                _createdArrows[i].transform.localEulerAngles = new Vector3(0f, 0f, angle);
                _createdArrows[i].AddBoosterType(_points[i].BoosterType);
                _createdArrows[i].gameObject.SetActive(true);
            }
            for (int i = _points.Count; i < _createdArrows.Count; i++)
            {
                _createdArrows[i].gameObject.SetActive(false);
            }
        }
    }
}
