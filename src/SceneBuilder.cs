using UnityEngine;

/// <summary>
/// Equality and hashing use only x and y, so equal coordinates match as dictionary or set keys.
/// </summary>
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
        // Overflow in these multiplications wraps in the default unchecked context.
        var hashCode = 1502939027;
        hashCode = hashCode * -1521134295 + x.GetHashCode();
        hashCode = hashCode * -1521134295 + y.GetHashCode();
        return hashCode;
    }
}

/// <summary>
/// Building.CreateOneCube treats Position as the cube's minimum corner.
/// </summary>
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
