/// <summary>
/// Undefined is a part with no booster. The names are also asset names, such as "Hunger_mat".
/// </summary>
public enum BoosterType
{
    Undefined,
    None,
    Hunger,
    Size,
    Vortex,
    Invul,
    Speed,
    Crusher,
    Hunter
}
