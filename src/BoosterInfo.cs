/*
 * Immutable record of a booster type, its duration value and its display name, all fixed at
 * construction.
 */
using UnityEngine;

public class BoosterInfo
{
    private BoosterType _type;
    private float _time;
    private string _name;

    public BoosterInfo(BoosterType type, float time, string name)
    {
        _type = type;
        _time = time;
        _name = name;
    }

    public float Time => _time;
    public BoosterType BoosterType => _type;
    public string Name => _name;
}
