/*
 * A static table built once, on first use, holds a BoosterInfo for each booster type listed,
 * including Undefined with zero time. Lookups return the shared instance for a type.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BoosterInfoController
{
    private static Dictionary<BoosterType, BoosterInfo> _boosterInfos;

    static BoosterInfoController()
    {
        _boosterInfos = new Dictionary<BoosterType, BoosterInfo>();
        // Dictionary.Add throws on a repeated key, so each type can be listed only once.
        _boosterInfos.Add(BoosterType.Crusher, new BoosterInfo(BoosterType.Crusher, 5f, "crusher"));
        _boosterInfos.Add(BoosterType.Size, new BoosterInfo(BoosterType.Size, 5f, "size"));
        _boosterInfos.Add(BoosterType.Vortex, new BoosterInfo(BoosterType.Vortex, 5f, "vortex"));
        _boosterInfos.Add(BoosterType.Hunger, new BoosterInfo(BoosterType.Hunger, 10f, "score boost"));
        _boosterInfos.Add(BoosterType.Invul, new BoosterInfo(BoosterType.Invul, 10f, "invulnerability"));
        _boosterInfos.Add(BoosterType.Speed, new BoosterInfo(BoosterType.Speed, 10f, "speed"));
        _boosterInfos.Add(BoosterType.Hunter, new BoosterInfo(BoosterType.Hunter, 10f, "hunter"));
        _boosterInfos.Add(BoosterType.Undefined, new BoosterInfo(BoosterType.Undefined, 0f, "undefined"));
    }

    public static BoosterInfo GetBoosterInfo(BoosterType type)
    {
        // The indexer throws KeyNotFoundException for any type not added above.
        return _boosterInfos[type];
    }
}
