/*
 * Sets up and maintains a round's city. Vector2Int keys the cell-to-building dictionary by value,
 * and Cube describes a box by its minimum corner and edge length. SceneBuilder fills a square grid
 * with random prefab buildings. It binds the player's hole, and one bot for each PlayersManager
 * entry, to the grid bounds and the leaderboard. Each frame it ticks every hole and rebuilds any
 * cell whose building has no live parts.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

public struct Vector2Int
{
    public Vector2Int(int i, int j) : this()
    {
        x = i;
        y = j;
    }

    public int x { get; set; }
    public int y { get; set; }

    public override bool Equals(object obj)
    {
        if (!(obj is Vector2Int))
        {
            return false;
        }

        var @int = (Vector2Int) obj;
        return x == @int.x &&
               y == @int.y;
    }

    public override int GetHashCode()
    {
        // Mixes x and y into the hash with fixed multipliers, so cells that Equals treats as equal
        // hash alike.
        var hashCode = 1502939027;
        hashCode = hashCode * -1521134295 + x.GetHashCode();
        hashCode = hashCode * -1521134295 + y.GetHashCode();
        return hashCode;
    }
}

public class Cube
{
    private float _size;
    private Vector3 _position;

    public Cube(float size, Vector3 position)
    {
        _size = size;
        _position = position;
    }

    public Vector3 Position
    {
        get { return _position; }

        set { _position = value; }
    }

    public float Size { get { return _size; } }
}

namespace Assets.Procedural
{
    /// <summary>
    /// The start of a round: the city on a grid of cells, the player's hole and a hole for each
    /// bot. Start runs after every hole's own Awake.
    /// </summary>
    public class SceneBuilder : MonoBehaviour
    {
        [SerializeField] private BuildingsData _buildingsData;
        [SerializeField] private List<GameObject> _buildingPrefabs;
        [SerializeField] private Hole _player;
        [SerializeField] private Hole _botPrefab;
        [SerializeField] private int _gridHalfSize;
        [SerializeField] private float _cellSize;

        private Dictionary<Vector2Int, Building> _buildings = new Dictionary<Vector2Int, Building>();
        private List<Hole> _holes = new List<Hole>();

        private void Start()
        {
            LeaderboardController.Instance.CreateCurrent();
            // Cells run from -_gridHalfSize to _gridHalfSize inclusive on both axes, so a half
            // size of 2 gives 5 × 5 = 25 buildings, _cellSize apart, built without simulation.
            for (int x = -_gridHalfSize; x <= _gridHalfSize; x++)
            {
                for (int y = -_gridHalfSize; y <= _gridHalfSize; y++)
                {
                    CreateBuilding(new Vector2Int(x, y), false);
                }
            }

            AddHole(_player, PlayersManager.Instance.Player);
            for (int i = 0; i < PlayersManager.Instance.Count; i++)
            {
                var bot = Instantiate(_botPrefab);
                AddHole(bot, PlayersManager.Instance.GetPlayer(i));
                bot.gameObject.AddComponent<BotBehaviour>();
            }
        }

        private void AddHole(Hole hole, Player player)
        {
            // Holes are bounded to ± half size × cell size on X and Z, the centers of the
            // outermost cells.
            var extent = new Vector3(_gridHalfSize * _cellSize, 0, _gridHalfSize * _cellSize);
            hole.SetPlayer(player);
            hole.SetBounds(-extent, extent);
            hole.SavePosition();
            LeaderboardController.Instance.Current.SetScore(player.Id, 0);
            // Each score change goes to both the current-round and the total leaderboard,
            // truncated to int.
            hole.CurrentScoreChanged += (h, score) =>
            {
                LeaderboardController.Instance.Current.SetScore(h.Id, (int)score);
                LeaderboardController.Instance.Total.SetScore(h.Id, (int)score);
            };
            _holes.Add(hole);
        }

        private void CreateBuilding(Vector2Int cell, bool simulate)
        {
            // The prefab index doubles as the building's size value.
            int index = Random.Range(0, _buildingPrefabs.Count);
            var go = Instantiate(_buildingPrefabs[index]);
            var position = new Vector3(cell.x * _cellSize, 0, cell.y * _cellSize);
            _buildings[cell] = new Building(_buildingsData, go, position, index, simulate);
        }

        private void Update()
        {
            foreach (var hole in _holes)
            {
                // Every hole, bots included, is ticked with the player's size.
                hole.Tick(_player.Size);
            }

            // An eaten building is cleaned up and a new one rises on its cell.
            foreach (var cell in _buildings.Keys.ToList())
            {
                // The loop replaces dictionary entries, so it walks a copied key list; replacement
                // buildings are built with simulate set.
                if (!_buildings[cell].IsAlive())
                {
                    _buildings[cell].Cleanup();
                    CreateBuilding(cell, true);
                }
            }
        }
    }
}
