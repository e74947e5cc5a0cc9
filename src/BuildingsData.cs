/*
 * Keeps the booster-carrying parts that buildings register, and answers for a given hole which of
 * them it can reach and eat next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingsData : MonoBehaviour
{
    private HashSet<IHolableObject> _holes = new HashSet<IHolableObject>();

    public void AddHole(IHolableObject obj)
    {
        _holes.Add(obj);
    }

    public List<IHolableObject> GetNearestHoles(IHolableObject hole)
    {
        // remove destroyed
        _holes.RemoveWhere(h => h == null || h.Equals(null) || h.IsDestroyed);

        // A candidate must be uncaptured, carry a booster, sit lower than 0.6 of its own size and
        // be smaller than the hole's size divided by 1.42; a hole of size 2 accepts up to about
        // 1.41, and at most the nearest three come back.
        return _holes.Where(h => !h.IsDestroyed && !h.IsCaptured() && h.Size*1.42f<hole.Size && h.Transform.position.y < h.Size * 0.6f)
                                .Where(h => h.BoosterType != BoosterType.Undefined)
                                .OrderBy(h => (h.Transform.position - hole.Transform.position).sqrMagnitude)
                                .Take(3)
                                .ToList();
    }
}
