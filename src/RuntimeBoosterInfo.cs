/*
 * Tracks how long an active booster has left. Tick subtracts frame time, Add extends both
 * remaining and total time, and FillAmount is their ratio: 5 of 10 left gives 0.5.
 */
using UnityEngine;

public class RuntimeBoosterInfo
{
    private BoosterType _type;
    private float _time;
    private float _maxTime;
    public RuntimeBoosterInfo(BoosterType type, float time)
    {
        _type = type;
        _time = time;
        _maxTime = time;
    }

    public BoosterType BoosterType => _type;

    public void Add(float time)
    {
        _maxTime += time;
        _time += time;
    }

    public float FillAmount => _time / _maxTime;

    public bool IsAlive()
    {
        return _time > 0;
    }

    public void Tick()
    {
        _time -= Time.deltaTime;
    }
}
