/*
 * Emulates trigger enter and exit with overlap tests in FixedUpdate, diffing the colliders found
 * against those from the previous step. Holable objects that fit fully inside the hole's radius
 * are tracked and captured when edible. Update reports them through ObjectCaptured once they drop
 * below y = 0. Smaller edible holes are eaten on entry. Crusher mode splits objects too big to
 * fit, and vortex mode moves nearby buildings.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;

public class HoleCollider : MonoBehaviour, IHolableObjectCapture
{
    /// <summary>
    /// Starts with an empty handler, so raising the event never needs a null check.
    /// </summary>
    public event System.Action<IHolableObject> ObjectCaptured = (IHolableObject o) => { };
    [SerializeField]
    private Hole _hole;
    [SerializeField]
    private int _layerOnEnter;
    [SerializeField]
    private int _layerOnExit;

    public bool IsCrusher { get; set; }
    public bool IsVortex { get; set; }

    public Hole Hole
    {
        get
        {
            return _hole;
        }
    }

    /// <summary>
    /// A diameter, so every radius test uses half of it.
    /// </summary>
    private float _maxSize;
    private List<HolableObject> _collidedObjects = new List<HolableObject>();
    /// <summary>
    /// Colliders that entered and have not yet exited. Each fixed step is diffed against this set
    /// to fire fake enter and exit events.
    /// </summary>
    private HashSet<Collider> _collisionsLastFrame = new HashSet<Collider>();
    private bool CanCapture(Collider collider)
    {
        return true;
    }

    /// <summary>
    /// Captures each tracked object that is unowned and edible, and moves it to the enter layer.
    /// </summary>
    private void CheckCollidedObjects()
    {
        foreach (var collider in _collidedObjects)
        {
            if (!collider.IsCaptured() && CanCapture(collider.Collider) && collider.CanBeEaten)
            {
                collider.Capture(this);
                collider.gameObject.layer = _layerOnEnter;
            }
        }
    }

    /// <summary>
    /// Reports an object once: it must be owned by this hole and below y = 0, and it is then marked
    /// destroyed so the next frame skips it.
    /// </summary>
    private void CheckCapturedObjects()
    {
        foreach (var collider in _collidedObjects)
        {
            if (collider != null && !collider.Equals(null) && collider.CanBeEaten && collider.IsCaptured(this) && !collider.IsDestroyed)
            {
                if (collider.transform.position.y < 0)
                {
                    ObjectCaptured(collider);
                    collider.IsDestroyed = true;
                }
            }
        }
    }

    private void Update()
    {
        CheckCollidedObjects();
        CheckCapturedObjects();
    }

    internal bool IsLocked(HolableObject obj)
    {
        return _collidedObjects.Contains(obj);
    }

    /// <summary>
    /// True only when the other circle lies fully inside this one on the XZ plane. Example: maxSize
    /// 4 gives R = 2, so a radius 0.5 at distance 1.5 fits (2 ≥ 2), but at distance 1.6 it does
    /// not.
    /// </summary>
    private bool IsColliderInside(float boxRadius, Transform other)
    {
        var A = new Vector2(transform.position.x, transform.position.z);
        var B = new Vector2(other.position.x, other.position.z);
        var R = _maxSize/2f;
        var r = boxRadius;
        if (R < r)
        {
            return false;
        }
        if (R >= (A - B).magnitude + r)
        {
            return true;
        }
        return false;

    }

    private bool IsColliderInside(Collider other)
    {
        if (other is BoxCollider)
        {
            var boxCollider = other as BoxCollider;
            // Radius is half the larger of the box's local X and Z sizes, times 1.5. A box of size
            // (1, 1, 2) counts as radius 1.5.
            return IsColliderInside(Mathf.Max(boxCollider.size.x, boxCollider.size.z)/2f *1.5f, boxCollider.transform);
        }
        else if (other is SphereCollider)
        {
            var otherHole = other.gameObject.GetComponent<HoleCollider>();
            if (otherHole != null && otherHole != this)
            {
                // Using 0.51 of the other diameter means two equal holes never contain each other,
                // so only a clearly smaller hole can be eaten.
                return IsColliderInside(otherHole.MaxSize * 0.51f, otherHole.transform);
            }
            return false;
        }
        return false;
    }

    public void SetMaxSize(float size)
    {
        _maxSize = size;
    }

    public float MaxSize
    {
        get
        {
            return _maxSize;
        }
    }

    private void FixedUpdate()
    {
        CheckCollisions();
        if (IsCrusher)
        {
            CheckCrusher();
        }
        if (IsVortex)
        {
            CheckVortex();
        }
    }

    private void CheckVortex()
    {
        // Identical capsule ends make this a sphere with radius twice the diameter. The set makes
        // each building move once per step, however many of its cubes overlap.
        var colliders = Physics.OverlapCapsule(transform.position,
            transform.position + new Vector3(0f, 0f, 0f), _maxSize * 2f);
        var builings = new HashSet<Building>();
        foreach (var collider in colliders)
        {
            var holableObject = collider.GetComponent<HolableObject>();
            if (holableObject != null && holableObject.Building != null)
            {
                builings.Add(holableObject.Building);
            }
        }
        foreach (var buiding in builings)
        {
            buiding.Move(_maxSize/1.42f, transform.position);
        }
    }

    private void CheckCrusher()
    {
        var colliders = Physics.OverlapCapsule(transform.position,
            transform.position + new Vector3(0f, 0f, 0f), _maxSize / 2f);
        foreach (var collider in colliders)
        {
            var holableObject = collider.GetComponent<HolableObject>();
            // Splits objects whose Size × 1.42 exceeds the diameter. With maxSize 4, that is any
            // Size above about 2.82.
            if (holableObject != null && holableObject.Size * 1.42f > _maxSize && !holableObject.IsCaptured() && !holableObject.IsDestroyed)
            {
                holableObject.DestroyAndSpawnNew();
            }
        }
    }

    /// <summary>
    /// A dead hole uses an empty array, so every tracked collider exits and anything this hole
    /// captured is released.
    /// </summary>
    private void CheckCollisions()
    {
        Collider[] colliders = null;
        if (_hole.IsAlive)
        {
            colliders = Physics.OverlapCapsule(transform.position,
                transform.position, _maxSize / 2f);
        }
        else
        {
            colliders = new Collider[0];
        }
        // Entry requires full containment, but exit (below) only checks overlap. A tracked object
        // therefore stays tracked until it stops touching the sphere entirely.
        foreach (var newCollider in colliders.Where(c => IsColliderInside(c)))
        {
            if (!_collisionsLastFrame.Contains(newCollider))
            {
                _collisionsLastFrame.Add(newCollider);
                FakeTriggerEnter(newCollider);
            }
        }
        // Iterates a copy, because the loop removes from the set.
        foreach (var oldCollider in new List<Collider>(_collisionsLastFrame))
        {
            if (!colliders.Contains(oldCollider))
            {
                _collisionsLastFrame.Remove(oldCollider);
                FakeTriggerExit(oldCollider);
            }
        }
    }

    private void FakeTriggerExit(Collider other)
    {
        _collidedObjects.RemoveAll(o => o == null || o.Equals(null) || o.gameObject == null);
        // A destroyed collider compares equal to null and its game object can no longer be read.
        if (other != null && _collidedObjects.Any(o => o.gameObject == other.gameObject))
        {
            var holableObject = _collidedObjects.First(o => o.gameObject == other.gameObject);
            // The layer is reset before Free, and only for an object this hole owns.
            if (holableObject.IsCaptured(this))
            {
                holableObject.gameObject.layer = _layerOnExit;
                holableObject.Free(this);
            }
            _collidedObjects.Remove(holableObject);
        }
    }

    private void FakeTriggerEnter(Collider other)
    {
        _collidedObjects.RemoveAll(o => o == null || o.Equals(null) || o.gameObject == null);
        // Another hole is eaten only when it is alive and edible. It is reported before it is
        // destroyed.
        if (other.gameObject.tag == "Hole")
        {
            var holeCollider = other.gameObject.GetComponent<HoleCollider>();
            if (holeCollider != null)
            {
                var hole = holeCollider.Hole;
                if (hole != null && hole.IsAlive && hole.CanBeEaten)
                {
                    ObjectCaptured(hole);
                    hole.Destroy();
                }
            }
        }
        // One tracked entry per game object, even when it has several colliders.
        if (other.gameObject.tag == "Holable" && !_collidedObjects.Any(o => o.gameObject == other.gameObject))
        {
            var holableObject = other.gameObject.GetComponent<HolableObject>();
            if (holableObject != null)
            {
                _collidedObjects.Add(holableObject);
            }
        }
        // Captures right away instead of waiting for the next Update.
        CheckCollidedObjects();
    }
}
