using UnityEngine;

/// <summary>
/// Anything a hole can swallow: a building part or another hole.
/// </summary>
public interface IHolableObject
{
    float Size { get; }
    Transform Transform { get; }
    BoosterType BoosterType { get; }
    int ScoreForCapturing { get; }
    bool CanBeEaten { get; }
    bool IsDestroyed { get; }
    bool IsCaptured();
    bool IsCaptured(IHolableObjectCapture capture);
    bool IsBuildingCaptured();
    bool IsBuildingCaptured(IHolableObjectCapture capture);
    void SimulateGeneration(float y, bool simulate);
}

/// <summary>
/// What holds a captured object: a hole's collider.
/// </summary>
public interface IHolableObjectCapture
{
}
