/*
 * Steers computer-controlled holes. Each enabled bot draws a random behaviour type and stores it
 * in BotData under its hole's Id. Its coroutine then loops: it scans a square area around the
 * hole, keeps objects and holes small enough to eat, and chases a random one of the nearest. After
 * the chase it pauses and sometimes drifts in a random direction. The scan square doubles after
 * each empty scan, up to 120, and shrinks again once a target is found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public static class BotData
    {
        /// <summary>
        /// Map from hole Id to bot type, shared by every bot. SetType overwrites any earlier entry
        /// for the same Id.
        /// </summary>
        private static Dictionary<int, int> _types = new Dictionary<int, int>();
        public static void SetType(int id, int type)
        {
            _types[id] = type;
        }
        public static int GetType(int id)
        {
            // Ids that were never registered report -1.
            return _types.ContainsKey(id) ? _types[id] : -1;
        }
    }

    public class BotBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Handle kept so OnDisable can stop this bot's loop.
        /// </summary>
        private Coroutine _coroutine;
        private Hole _hole;
        private float _currentSpeed;
        private int _type;

        private void OnEnable()
        {
            _hole = GetComponent<Hole>();

            // StartCoroutine runs the body only up to its first yield. That yield comes before
            // _type is read, so assigning _type after this line still takes effect.
            _coroutine = StartCoroutine(MoveCoroutine());

            // The integer overload excludes the upper bound, so types are 0, 1 or 2. Only type 0
            // is treated differently below.
            _type = UnityEngine.Random.Range(0,3);
            BotData.SetType(_hole.Id, _type);
        }

        private IEnumerator MoveCoroutine()
        {
            // Initial scan width is the hole size clamped to 5..15, times 10. For example, size 3
            // gives 50 and size 20 gives 150. The 120 cap applies only when widening.
            float maxSizeToFindOpponents = Mathf.Clamp(_hole.Size, 5, 15) * 10;
            while (true)
            {
                yield return new WaitForFixedUpdate();

                Collider[] collisionsThisFrame;

                if (!_hole.IsAlive)
                {
                    // A dead hole scans nothing, so it falls into the widening branch below.
                    collisionsThisFrame = new Collider[0];
                }
                else
                {
                    // OverlapBox takes half-extents, so the box spans the full width on X and Z
                    // and is only 0.2 tall.
                    collisionsThisFrame = Physics.OverlapBox(
                    _hole.transform.position + new Vector3(0, 0, 0), new Vector3(maxSizeToFindOpponents / 2, 0.1f, maxSizeToFindOpponents / 2));
                }

                if (collisionsThisFrame == null || collisionsThisFrame.Length == 0)
                {
                    // Widening sequence from 50: 100, then 200 capped to 120.
                    maxSizeToFindOpponents *= 2;
                    if (maxSizeToFindOpponents > 120)
                    {
                        maxSizeToFindOpponents = 120;
                    }
                    yield return null;
                    continue;
                }
                // Candidates are edible objects plus other holes reached through their
                // HoleCollider. A hole counts only if its position lies more than 60 units from
                // the world origin.
                var nearest = collisionsThisFrame.Select(o => o.gameObject.GetComponent<IHolableObject>())
                    .Where(o => o != null).ToList();
                nearest.AddRange(collisionsThisFrame.Select(o => o.gameObject.GetComponent<HoleCollider>()?.Hole)
                    .Where(o => o != null && (o.transform.position).magnitude > 60f));
                // A candidate must be at least 1.55 times smaller: with CurrentSize 10, only Size
                // ≤ 6.45 passes. It must also be uncaptured, or captured on this hole's layer, and
                // still edible. Type 0 keeps the 35 closest, other types the 15 closest.
                nearest = nearest.Where(o => o.Size * 1.55f <= _hole.CurrentSize
                        && (!o.IsCaptured() || o.IsCaptured(_hole.ChangeBallLayer))
                        && (!o.IsBuildingCaptured() || o.IsBuildingCaptured(_hole.ChangeBallLayer))
                        && o.IsDestroyed == false && o.CanBeEaten).OrderBy(o => (o.Transform.position - transform.position).sqrMagnitude)
                        .Take(_type == 0 ? 35 : 15)
                        .ToList();


                if (nearest.Count > 0)
                {
                    // Mathf.Min of a single value returns it, so the scan width resets to five
                    // times the size, e.g. size 4 gives 20.
                    maxSizeToFindOpponents = Mathf.Min(_hole.Size) * 5;
                    IHolableObject targetObject = null;
                    // Picks a random entry among the nearest rather than the closest one.
                    targetObject = nearest[UnityEngine.Random.Range(0, nearest.Count)];
                    _currentSpeed = UnityEngine.Random.Range(0.7f, 1f);
                    // Speed falls in 0.7–1, or 0.56–0.8 for type 0.
                    if (_type == 0) _currentSpeed *= 0.8f;
                    var time = 0f;

                    // The chase lasts at most 12 seconds of accumulated time. It ends early if the
                    // target is destroyed or captured by another layer.
                    while (time < 12 && !targetObject.IsDestroyed
                        && (!targetObject.IsCaptured() || targetObject.IsCaptured(_hole.ChangeBallLayer))
                        && (!targetObject.IsBuildingCaptured() || targetObject.IsBuildingCaptured(_hole.ChangeBallLayer)))
                    {
                        var diff = targetObject.Transform.position - _hole.transform.position;

                        // A squared distance of 0.04 means within 0.2 units on the XZ plane.
                        if (new Vector2(diff.x, diff.z).sqrMagnitude < 0.04f)
                            break;

                        time += Time.deltaTime;

                        _hole.Move(new Vector2(diff.x, diff.z), _currentSpeed, new Vector2(diff.x, diff.z));
                        yield return new WaitForFixedUpdate();
                    }
                    // The float overload pauses for between 0.4 and 1 seconds.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 1));
                    // If the target survived, the hole moves for 10 physics steps along the unit
                    // vector of a random whole-degree angle.
                    if (!targetObject.IsDestroyed)
                    {
                        var randomAngle = UnityEngine.Random.Range(0, 360);
                        var randomLength = UnityEngine.Random.Range(_hole.CurrentSize * 2, _hole.CurrentSize * 5);
                        var randomPosition = new Vector3(randomLength * Mathf.Cos(Mathf.Deg2Rad * randomAngle), 0,
                            randomLength * Mathf.Sin(Mathf.Deg2Rad * randomAngle));
                        var ticks = 10f;
                        while (ticks > 0)
                        {
                            ticks--;
                            _hole.Move(new Vector2(Mathf.Cos(Mathf.Deg2Rad * randomAngle), Mathf.Sin(Mathf.Deg2Rad * randomAngle)), 1);
                            yield return new WaitForFixedUpdate();
                        }
                    }
                    yield return null;
                }
                else
                {
                    maxSizeToFindOpponents *= 2;
                    if (maxSizeToFindOpponents > 120)
                    {
                        maxSizeToFindOpponents = 120;
                    }
                    yield return null;
                    continue;
                }

            }
        }

        private void OnDisable()
        {
            // Stops the loop. OnEnable starts a fresh one and draws a new type.
            StopCoroutine(_coroutine);
        }
    }
}
