/*
 * Represents an object that a hole can swallow, and only one capture can own it at a time. When
 * the object belongs to a building, capture and release are passed to that building. Otherwise the
 * object switches between static and falling by adding or removing its Rigidbody, and registers a
 * velocity cap with the fixed-update manager while it falls. Default and transparent materials are
 * paired through a static cache that all instances share. DestroyAndSpawnNew hides the object and
 * asks its building for eight smaller cubes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;
using DG.Tweening;

namespace Assets.__Hole
{
    public class HolableObject : MonoBehaviour, IHolableObject
    {
        /// <summary>
        /// The single owning capture. Capture throws if this is already set, and Free throws unless
        /// the caller is the one stored here.
        /// </summary>
        private IHolableObjectCapture _holableObjectCapture;
        private BoxCollider _collider;
        private Rigidbody _rigidbody;
        private Renderer _renderer;
        [SerializeField]
        private Material _defaultMaterial;
        [SerializeField]
        private Material _transparentMaterial;
        /// <summary>
        /// Captures registered through AddBuildingCapture, kept apart from the single owning
        /// capture above.
        /// </summary>
        private HashSet<IHolableObjectCapture> _buildingCaptures = new HashSet<IHolableObjectCapture>();
        private Building _building;
        private BoosterType _boosterType;
        private bool _isDestroyed;

        /// <summary>
        /// The "Holable" tag is required, because HoleCollider only tracks colliders with that tag.
        /// The object starts without a Rigidbody, so it stays static until it is captured.
        /// </summary>
        private void Awake()
        {
            gameObject.tag = "Holable";
            _collider = gameObject.GetComponent<BoxCollider>();
            if (_collider == null)
            {
                _collider = gameObject.AddComponent<BoxCollider>();
            }
            _rigidbody = GetComponent<Rigidbody>();
            RemoveRigidBody();
            _renderer = GetComponent<Renderer>();
            // Reads the renderer's shared material, so any serialized default material is replaced
            // by whatever the renderer shows.
            _defaultMaterial = _renderer.sharedMaterial;
            UpdateTransparentMaterial();
            // Example: a local scale x of 2 and a collider size x of 1.5 give a Size of 3.
            Size = transform.localScale.x*_collider.size.x;
        }

        /// <summary>
        /// Maps each default material to one transparent copy, shared by every instance and never
        /// cleared, so objects with the same material reuse one copy.
        /// </summary>
        private static Dictionary<Material, Material> _materials = new Dictionary<Material, Material>();

        public Building Building
        {
            get { return _building; }
        }

        public Collider Collider
        {
            get { return _collider; }
        }

        /// <summary>
        /// Freezes rotation and X/Z position, so the object can only fall straight down. The |=
        /// keeps any constraints that were already set. Each call also registers the velocity-cap
        /// callback.
        /// </summary>
        private void AddRigidBody()
        {
            if (_rigidbody == null)
            {
                _rigidbody = gameObject.AddComponent<Rigidbody>();
            }
            _rigidbody.constraints |= RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX
                                      | RigidbodyConstraints.FreezePositionZ;
            _rigidbody.isKinematic = false;
            _rigidbody.useGravity = true;
            // Mass is the inverse of the world bounds width, so an object 2 units wide gets a mass
            // of 0.5.
            _rigidbody.mass = 1f/_collider.bounds.size.x;
            Singleton<FixedUpdateManager>.Instance.AddCallback(FixedUpdateCallback);
        }

        private void RemoveRigidBody()
        {
            Singleton<FixedUpdateManager>.Instance.RemoveCallback(FixedUpdateCallback);
            if (_rigidbody != null)
            {
                // DestroyImmediate removes the component now rather than at the end of the frame,
                // so a later AddRigidBody in the same frame can add a fresh one.
                DestroyImmediate(_rigidbody);
                _rigidbody = null;
            }
        }

        /// <summary>
        /// Caps upward speed at 1 each physics step. An upward velocity of 3 becomes 1, and
        /// downward speed is left as it is.
        /// </summary>
        private void FixedUpdateCallback()
        {
            if (_rigidbody != null)
            {
                if (_rigidbody.velocity.y > 1f)
                {
                    _rigidbody.velocity = new Vector3(_rigidbody.velocity.x, 1f, _rigidbody.velocity.z);
                }
            }
        }

        public void SetBuilding(Building building)
        {
            _building = building;
        }

        /// <summary>
        /// Throws if any capture already holds the object, including the same capture. Without a
        /// building, adding a Rigidbody lets the object fall into the hole.
        /// </summary>
        public void Capture(IHolableObjectCapture capture)
        {
            if (_holableObjectCapture != null)
            {
                throw new InvalidOperationException();
            }
            _holableObjectCapture = capture;
            if (_building != null)
            {
                _building.AddCaptured(capture, this);
            }
            else
            {
                SetIsKinematic(false);
            }
        }

        /// <summary>
        /// true makes the object static by removing its Rigidbody, and false adds one so the object
        /// falls.
        /// </summary>
        public void SetIsKinematic(bool isKinematic)
        {
            if (isKinematic)
            {
                RemoveRigidBody();
            }
            else
            {
                AddRigidBody();
            }
        }

        public void SwitchToTransparentMaterial()
        {
            if (_transparentMaterial != null)
            {
                _renderer.material = _transparentMaterial;
            }
        }

        public void SwitchToDefaultMaterial()
        {
            if (_defaultMaterial != null)
            {
                _renderer.material = _defaultMaterial;
            }
        }

        public void UpdateDefaultMaterial(Material material)
        {
            _defaultMaterial = material;
            UpdateTransparentMaterial();
        }

        /// <summary>
        /// Only the owning capture may free the object. Without a building, the object becomes
        /// static again. An object already marked destroyed is also hidden and stops colliding.
        /// </summary>
        public void Free(IHolableObjectCapture capture)
        {
            if (_holableObjectCapture != capture)
            {
                throw new InvalidOperationException();
            }
            _holableObjectCapture = null;
            if (_building != null)
            {
                _building.RemoveCaptured(capture, this);
            }
            else
            {
                SetIsKinematic(true);
            }
            if (IsDestroyed)
            {
                GetComponent<Renderer>().enabled = false;
                GetComponent<BoxCollider>().enabled = false;
            }
        }

        public bool IsCaptured()
        {
            return _holableObjectCapture != null;
        }

        /// <summary>
        /// Passing null returns true when nothing holds the object.
        /// </summary>
        public bool IsCaptured(IHolableObjectCapture capture)
        {
            return _holableObjectCapture == capture;
        }

        public bool IsBuildingCaptured()
        {
            return _buildingCaptures.Count > 0;
        }

        public bool IsBuildingCaptured(IHolableObjectCapture changeBallLayer)
        {
            return _buildingCaptures.Contains(changeBallLayer);
        }

        public bool IsDestroyed
        {
            get
            {
                return _isDestroyed;
            }
            // Only a real change triggers the downward push of -500 on Y, and setting the value
            // back to false pushes too.
            set
            {
                if (_isDestroyed != value)
                {
                    _isDestroyed = value;
                    if (_rigidbody != null)
                    {
                        _rigidbody.AddForce(new Vector3(0, -500, 0));
                    }
                }
            }
        }

        public int ScoreForCapturing
        {
            // Mathf.RoundToInt rounds halves to the even integer, so a Size of 2.5 scores 2 and a
            // Size of 3.5 scores 4.
            get { return Mathf.RoundToInt(Size); }
        }

        /// <summary>
        /// Set only in Awake and MarkAsCanBeEaten, so later scale changes don't show until
        /// MarkAsCanBeEaten runs.
        /// </summary>
        public float Size { get; private set; }

        public Transform Transform
        {
            get { return transform; }
        }

        

        public BoosterType BoosterType
        {
            get
            {
                return _boosterType;
            }
        }

        /// <summary>
        /// Stays false until the SimulateGeneration tween finishes or MarkAsCanBeEaten is called.
        /// HoleCollider won't capture the object before then.
        /// </summary>
        public bool CanBeEaten { get; private set; }

        /// <summary>
        /// Splits the object into 2×2×2 cubes of half its size, each scaled by 0.9. Example: with
        /// Size 2, newSize is 1 and each axis offset is i*1 - 1, which is -1 or 0 from the current
        /// position. Without a building, the object is hidden but nothing is spawned.
        /// </summary>
        public void DestroyAndSpawnNew()
        {
            var size = Size;
            var newSize = size/2f;
            int newCount = 2;
            // Set first so that a present Rigidbody gets the downward push before the object is
            // hidden.
            IsDestroyed = true;
            GetComponent<Renderer>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;
            for (int i = 0; i < newCount; i++)
            {
                for (int j = 0; j < newCount; j++)
                {
                    for (int k = 0; k < newCount; k++)
                    {
                        if (_building != null)
                        {
                            _building.AddCube(new Cube(newSize*0.9f,new Vector3(i*newSize - newSize*newCount/2f, j*newSize - newSize*newCount/2f, k*newSize - newSize*newCount/2f) + transform.position),
                                _defaultMaterial, _boosterType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the transparent copy at most once per default material. It starts from the
        /// "Transparent" resource, with white at 0.4 alpha, the same main texture, and the name
        /// suffix "_transparent".
        /// </summary>
        private void UpdateTransparentMaterial()
        {
            if (_defaultMaterial == null)
            {
                return;
            }
            if (!_materials.ContainsKey(_defaultMaterial))
            {
                var material = new Material(Resources.Load<Material>("Transparent"));
                material.SetColor("_Color", new Color(1f, 1f, 1f, 0.4f));
                material.mainTexture = _defaultMaterial.mainTexture;
                material.name = _defaultMaterial.name + "_transparent";
                _materials[_defaultMaterial] = material;
            }
            _transparentMaterial = _materials[_defaultMaterial];
        }

        /// <summary>
        /// BoosterType.None keeps the current material. Any other type loads "&lt;type&gt;_mat",
        /// rebuilds the transparent pairing and applies the result at once.
        /// </summary>
        public void SetBoosterType(BoosterType boosterType)
        {
            _boosterType = boosterType;
            if (_boosterType != BoosterType.None)
            {
                _defaultMaterial = Resources.Load<Material>(boosterType.ToString() + "_mat");
                UpdateTransparentMaterial();
                SwitchToDefaultMaterial();
            }
        }

        /// <summary>
        /// Lowers the object by y in world space, then tweens its local position up by y over one
        /// second. The object becomes edible only when the tween completes.
        /// </summary>
        public void SimulateGeneration(float y, bool simulate)
        {
            transform.position -= new Vector3(0, y, 0);
            transform.DOLocalMove(transform.localPosition + new Vector3(0, y, 0), 1f).OnComplete(() => CanBeEaten = true);
        }

        public void RemoveBuildingCapture(IHolableObjectCapture holableObject)
        {
            _buildingCaptures.Remove(holableObject);
        }

        public void AddBuildingCapture(IHolableObjectCapture holableObject)
        {
            _buildingCaptures.Add(holableObject);
        }

        public void MoveBy(Vector3 diff)
        {
            transform.position += diff;
        }

        /// <summary>
        /// Recomputes Size from the current scale, so an object rescaled after Awake gets a
        /// matching score.
        /// </summary>
        public void MarkAsCanBeEaten()
        {
            Size = transform.localScale.x*_collider.size.x;
            CanBeEaten = true;
        }
    }
}
