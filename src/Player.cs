/// <summary>
/// One participant: its id, display name, color index and bot flag, all set by the constructor and
/// read-only outside it.
/// </summary>
public class Player
{
    public Player(int id, string name, int colorId, bool isBot)
    {
        Id = id;
        Name = name;
        ColorId = colorId;
        IsBot = isBot;
    }

    public int Id { get; private set; }
    public string Name { get; private set; }
    public int ColorId { get; private set; }
    public bool IsBot { get; private set; }
}
