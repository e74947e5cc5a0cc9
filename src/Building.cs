/*
 * Builds one city block's breakable parts and moves them as a group. The prefab constructor turns
 * each box collider of an instantiated model into a HolableObject. It gives some of those parts
 * random boosters and reports them to BuildingsData, then recenters and places the model. The cube
 * constructor only stores cubes, which AddCube later turns into physics primitives. During play,
 * AddCaptured and RemoveCaptured switch all parts between kinematic and physics-driven together,
 * and Move drags one low part toward a target. IsAlive tells the owner when no live part is left,
 * so that Cleanup can destroy what remains.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;
using UnityEngine;
using Random = UnityEngine.Random;

public class Building
{
    private Vector3 _position;
    /// <summary>
    /// True only for buildings from the cube constructor until Create runs; the prefab constructor
    /// clears it.
    /// </summary>
    private bool _needsCreation;
    private List<Cube> _cubes;
    private List<HolableObject> _holableObjects = new List<HolableObject>();
    /// <summary>
    /// Parts currently held by a capture; the count going from zero to one, and back to zero,
    /// drives the group-wide physics switch.
    /// </summary>
    private HashSet<HolableObject> _capturedObjects = new HashSet<HolableObject>();
    /// <summary>
    /// The capture that took the first part, kept so RemoveCaptured can unregister it from every
    /// part.
    /// </summary>
    private IHolableObjectCapture _capture;
    private int _size;
    /// <summary>
    /// Registry for booster-carrying parts; it stays null for buildings from the cube constructor,
    /// and then nothing is registered.
    /// </summary>
    private BuildingsData _generator;

    public Building(Vector3 position, List<Cube> cubes, int size)
    {
        _position = position;
        _cubes = cubes;
        _needsCreation = true;
        _size = size;
    }

    public Building(BuildingsData generator, GameObject go, Vector3 position, int size, bool simulate)
    {
        _size = size;
        _generator = generator;
        var rot = new Vector3(0, Random.Range(0, 360), 0);
        _needsCreation = false;
        _position = position;
        var boxes = go.GetComponentsInChildren<BoxCollider>();

        // The model is moved to the origin first, so the collider world positions gathered below
        // are measured from its root.
        go.transform.position = Vector3.zero;
        // X and Z bounds use collider pivots, while Y adds each collider's half height, so min.y
        // is the lowest bottom face and max.y the highest top.
        var min = new Vector3(999, 999, 999);
        var max = new Vector3(-999, -999, -999);

        foreach (BoxCollider bc in boxes)
        {
            bc.material = Resources.Load<PhysicMaterial>("phys_mat");
            HolableObject holableObject = bc.gameObject.AddComponent<HolableObject>();
            _holableObjects.Add(holableObject);
            
            if (min.x > bc.transform.position.x) min.x = bc.transform.position.x;
            if (min.y > bc.transform.position.y - bc.bounds.size.y / 2) min.y = bc.transform.position.y - bc.bounds.size.y / 2;
            if (min.z > bc.transform.position.z) min.z = bc.transform.position.z;

            if (max.x < bc.transform.position.x) max.x = bc.transform.position.x;
            if (max.y < bc.transform.position.y + bc.bounds.size.y / 2) max.y = bc.transform.position.y + bc.bounds.size.y / 2;
            if (max.z < bc.transform.position.z) max.z = bc.transform.position.z;
            
            holableObject.SetBuilding(this);

            bool injectSpecial = true;
            // Each of the seven booster types owns ten of the 550 values, so a part gets a booster
            // with chance 70/550, about 13 percent; for example, 25 falls in 20 to 29 and gives
            // Vortex, while 70 or more leaves the part plain.
            int rnd = Random.Range(0, 550);
            if (rnd < 10)
            {
                holableObject.SetBoosterType(BoosterType.Hunger);
            } 
            else if (rnd < 20)
            {
                holableObject.SetBoosterType(BoosterType.Size);
            }
            else if (rnd < 30)
            {
                holableObject.SetBoosterType(BoosterType.Vortex);
            }
            else if (rnd < 40)
            {
                holableObject.SetBoosterType(BoosterType.Invul);
            }
            else if (rnd < 50)
            {
               holableObject.SetBoosterType(BoosterType.Speed);
            }
            else if (rnd < 60)
            {
               holableObject.SetBoosterType(BoosterType.Crusher);
            }
            else if (rnd < 70)
            {
               holableObject.SetBoosterType(BoosterType.Hunter);
            }
            else injectSpecial = false;

             
            if (injectSpecial && _generator != null)
            {
                _generator.AddHole(holableObject);
            }
        }

        // The offset is the center of the pivots on X and Z, with Y at the lowest bottom;
        // subtracting it stands the building on y = 0 around its root, e.g. pivots spanning x 2 to
        // 6 with a bottom at 1 give an offset of (4, 1, z).
        var offset = (min + max) / 2;
        offset.y = min.y;
        foreach (BoxCollider bc in boxes)
        {
            // The same random yaw goes onto each part's own local rotation, not onto the root.
            bc.transform.localEulerAngles = rot;
            bc.transform.localPosition = bc.transform.position - offset;
        }
        go.transform.position = position;
        go.transform.name = position.ToString();

        foreach (IHolableObject hole in _holableObjects)
        {
            // Every part receives the building's full height, max.y minus min.y, along with the
            // caller's simulate flag.
            hole.SimulateGeneration(max.y - min.y, simulate);
        }
    }

    public Vector3 Position { get { return _position; } }
    public List<Cube> Cubes { get { return _cubes; } }
    public int Size { get { return _size; } }
    
    /// <summary>
    /// Picks one live part that is smaller than maxSize and sits lower than its own size,
    /// preferring the lowest (heights compared in tenths of a unit) and then the smallest. It
    /// shifts that part horizontally toward target by at most fixedDeltaTime × 10, e.g. 0.2 units
    /// at a 0.02 s step, never past the target. Nothing moves when no part qualifies or the part is
    /// already level with the target.
    /// </summary>
    public void Move(float maxSize, Vector3 target)
    {
        List<KeyValuePair<HolableObject, float>> objs = new List<KeyValuePair<HolableObject, float>>();
        foreach (HolableObject obj in _holableObjects)
        {
            if (obj.IsDestroyed)
                continue;
            objs.Add(new KeyValuePair<HolableObject, float>(obj, obj.Size));
        }

        var min = objs.Where(h => h.Value < maxSize && h.Key.Transform.position.y < h.Value)
            .OrderBy(h => Mathf.RoundToInt(h.Key.Transform.position.y * 10))
            .ThenBy(h => h.Value).FirstOrDefault();
        // FirstOrDefault on an empty sequence yields a default pair whose Key is null.
        if (min.Key == null)
        {
            return;
        }
        
        var transform = min.Key.Transform;
        if (transform == null)
        {
            return;
        }
    
        var dir = target - transform.position;
        dir.y = 0;
        float dist = dir.magnitude;
        if (dist == 0)
        {
            return;
        }

        var offset = dir.normalized * Mathf.Min(Time.fixedDeltaTime * 10, dir.magnitude);
        min.Key.MoveBy(offset);
    }

    public void Create(List<Material> mats)
    {
        if (!_needsCreation)
            return;

        
        _needsCreation = false;
    }

    /// <summary>
    /// Turns one Cube into a rigid box part; Position is the cube's minimum corner, so a cube of
    /// size 2 at (0,0,0) ends up centered at (1,1,1).
    /// </summary>
    void CreateOneCube(Cube cube, Material material, BoosterType boosterType, bool isKinematic)
    {
        var pos = cube.Position;
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = "part_box";
        Rigidbody rb = go.AddComponent<Rigidbody>(); //Add the rigidbody.
        // The part can slide only in X and Z and can turn only about the vertical axis.
        rb.constraints |= RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX |
                          RigidbodyConstraints.FreezeRotationZ;
        var bc = go.GetComponent<BoxCollider>();
        bc.transform.localScale = new Vector3(cube.Size, cube.Size, cube.Size);

        go.transform.position = new Vector3(pos.x + cube.Size / 2, pos.y + cube.Size / 2, pos.z + cube.Size / 2);
        var holableObject = go.AddComponent<HolableObject>();

        holableObject.SetBuilding(this);
        holableObject.UpdateDefaultMaterial(material);
        holableObject.SwitchToDefaultMaterial();
        holableObject.SetIsKinematic(isKinematic);

        holableObject.SetBoosterType(boosterType);
        // A part goes into the registry only when it has a booster and this building has a
        // registry.
        if (boosterType != BoosterType.Undefined && _generator != null)
        {
            _generator.AddHole(holableObject);
        }

        holableObject.MarkAsCanBeEaten();
        
        _holableObjects.Add(holableObject);
    }

    /// <summary>
    /// Destroys the GameObject of every part still listed and empties the list, after which IsAlive
    /// returns false.
    /// </summary>
    public void Cleanup()
    {
        foreach (HolableObject ho in _holableObjects)
        {
            GameObject.Destroy(ho.gameObject);
        }
        _holableObjects.Clear();
    }

    public void AddCube(Cube cube, Material material, BoosterType boosterType)
    {
        CreateOneCube(cube, material, boosterType, false);
    }

    /// <summary>
    /// Only the part that takes the set from empty to one entry switches every part to physics and
    /// registers its capture. Captures that arrive while other parts are held, and repeated adds of
    /// a part already in the set, change nothing else.
    /// </summary>
    public void AddCaptured(IHolableObjectCapture capture, HolableObject holableObject)
    {
        _capturedObjects.Add(holableObject);
        if (_capturedObjects.Count == 1)
        {
            _capture = capture;
            foreach (HolableObject ho in _holableObjects)
            {
                ho.SetIsKinematic(false);
                ho.AddBuildingCapture(capture);
            }
        }
    }

    /// <summary>
    /// When the last captured part leaves, every part returns to kinematic and drops the first
    /// capture, whichever capture lets go last. The reset also runs again if the set is already
    /// empty.
    /// </summary>
    public void RemoveCaptured(IHolableObjectCapture capture, HolableObject holableObject)
    {
        _capturedObjects.Remove(holableObject);
        if (_capturedObjects.Count == 0)
        {
            foreach (HolableObject ho in _holableObjects)
            {
                ho.SetIsKinematic(true);
                ho.RemoveBuildingCapture(_capture);
            }
        }
    }

    /// <summary>
    /// Any over an empty list is false, so a building with no parts, or one after Cleanup, counts
    /// as dead.
    /// </summary>
    public bool IsAlive()
    {
        return _holableObjects.Any(o => !o.IsDestroyed);
    }

    public void SetTransparentMaterial()
    {
        foreach (HolableObject ho in _holableObjects)
        {
            ho.SwitchToTransparentMaterial();
        }
    }

    public void SetDefaultMaterial()
    {
        foreach (HolableObject ho in _holableObjects)
        {
            ho.SwitchToDefaultMaterial();
        }
    }
}
