/*
 * Builds, on the first read of Instance, the local player and seven bots named in list order. Bot
 * i gets color i + 1, so color 0 stays the local player's.
 */
using System.Collections.Generic;

/// <summary>
/// The local player has id -1; the bots have ids 0 to Count - 1. ColorIds index ColorsManager's
/// palette.
/// </summary>
public class PlayersManager
{
    private static PlayersManager _playersManager;

    private readonly List<Player> _bots = new List<Player>();

    private PlayersManager()
    {
        Player = new Player(-1, "You", 0, false);
        var names = new[] { "Rex", "Luna", "Max", "Nova", "Bruno", "Kira", "Otto" };
        for (int i = 0; i < names.Length; i++)
        {
            _bots.Add(new Player(i, names[i], i + 1, true));
        }
    }

    public static PlayersManager Instance
    {
        get
        {
            if (_playersManager == null)
            {
                _playersManager = new PlayersManager();
            }
            return _playersManager;
        }
    }

    public Player Player { get; private set; }

    public int Count => _bots.Count;

    public Player GetPlayer(int id)
    {
        // The id indexes the bot list directly, so -1 or any id past 6 throws
        // ArgumentOutOfRangeException.
        return _bots[id];
    }
}
