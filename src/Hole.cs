/*
 * Drives one hole, either the player's or a bot's. Captured objects arrive through the
 * HoleCollider's ObjectCaptured event, add score and boosters, and grow the hole along
 * _thresholds; each size change is tweened into scale, camera distance, speed and the collider's
 * max size. Tick must be called repeatedly to age boosters, refresh booster icons and lay out the
 * name tag. Move is how the hole travels, clamped to the area given by SetBounds. Destroy pauses
 * the hole for a countdown and respawns it where SavePosition last stored it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.__Hole;
using Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Hole : MonoBehaviour, IHolableObject
{
	/// <summary>
	/// Size tween in progress; it is killed before a new one starts and on destroy.
	/// </summary>
	private Tweener _changeSizeTweener;
	private int _currentScore;
	/// <summary>
	/// Score that drives size and the progress ring; unlike _currentScore, it is reset to zero
	/// after each respawn.
	/// </summary>
	private int _scoreFromLastDeath;
	private bool _isBot;
	private int _id;
	private float _speed;
	private string _nickname;
	private Vector3 _boundsMin;
	private Vector3 _boundsMax;
	[SerializeField] private BuildingsData _buildingsData;
	[SerializeField] private Text _nicknameText;
	[SerializeField] private ScoreManager _scoreManager;
	[SerializeField] private Transform _holeRoot;
	[SerializeField] private SphereCollider _trigger;
	[SerializeField] private HoleCollider _changeBallLayer;
	[SerializeField] private Vector3 _cameraPositionBySizePoint;
	[SerializeField] private Camera _camera;
	[SerializeField] private Image _progress;
	[SerializeField] private GameObject _deadObject;
	[SerializeField] private Text _deadText;
	[SerializeField] private Image _progressBg;
	[SerializeField] private FloatingText _floatingText;
	[SerializeField] private Image _boosterPrototype;
	[SerializeField] private Image _botBosterPrototype;
	[SerializeField] private RectTransform _boosterObject;
	[SerializeField] private Text _boosterName;
	[SerializeField] private Image _boosterImage;
	[SerializeField] private Image _nameBackground;
	[SerializeField] private Text _name;
	[SerializeField] private Image _crown;
	[SerializeField] private HunterView _hunterView;

	public event Action<float> CurrentSizeChanged = i => { };
	public event Action<Hole, float> CurrentScoreChanged = (h, i) => { };

	/// <summary>
	/// Starts at 1, but Awake immediately sets it to 2.
	/// </summary>
	private float _currentSize = 1;

	/// <summary>
	/// One entry per active booster type; a repeated pickup extends the existing entry instead of
	/// adding another.
	/// </summary>
	private Dictionary<BoosterType, RuntimeBoosterInfo> _activeBoosters = new Dictionary<BoosterType, RuntimeBoosterInfo>();
	private HashSet<Building> _objectsBlockingView = new HashSet<Building>();
	/// <summary>
	/// Booster icons and their fill overlays, paired by index; the pool grows but never shrinks,
	/// and surplus pairs are hidden.
	/// </summary>
	private List<Image> _createdBoosters = new List<Image>();
	private List<Image> _createdBoostersChilds = new List<Image>();

	public bool IsBot => _isBot;
	public int Id => _id;

	public string Nickname => _nickname;

	/// <summary>
	/// Score steps for growth. Size comes from the index of the highest step reached, so the list
	/// needs an entry no greater than 0, the lowest score here, or Max throws.
	/// </summary>
	[SerializeField] private List<int> _thresholds = new List<int>();

	public float CurrentSize
	{
		get => _currentSize;
		set
		{
			if (_currentSize != value)
			{
				_currentSize = value;
				CurrentSizeChanged(_currentSize);
			}
		}
	}

	private float _sizeMultiplier = 1;

	/// <summary>
	/// Hunger raises capture score by half; Speed doubles movement.
	/// </summary>
	private float ScoreMultiplier => _activeBoosters.ContainsKey(BoosterType.Hunger) ? 1.5f : 1;
	private float SpeedMultiplier => _activeBoosters.ContainsKey(BoosterType.Speed) ? 2 : 1;

	public int CurrentScore
	{
		get => _currentScore;
		set
		{
			if (_currentScore != value)
			{
				if (!_isBot)
				{
					// Random.Range with ints excludes the upper bound, so clip numbers 1 through 8
					// are picked.
					AudioManager.Instance.PlaySound("coonsuming (" + Random.Range(1, 9) + ")");
				}
				_currentScore = value;
				CurrentScoreChanged(this, _currentScore);
			}
		}
	}

	public HoleCollider ChangeBallLayer => _changeBallLayer;

	/// <summary>
	/// The cast applies to _currentSize before the multiplication: a size of 2.7 gives 2 * 5 = 10.
	/// </summary>
	public int ScoreForCapturing => (int)_currentSize * 5;

	private void Awake()
	{
		// Init runs while CurrentSize is still 1; SetSizeInternal(2) below then passes the real
		// starting size to the collider.
		Init();

		IsAlive = true;
		_scoreFromLastDeath = 0;
		_deadObject.gameObject.SetActive(false);
		_changeBallLayer.ObjectCaptured += HandleObjectCaptured;

		_boosterPrototype.gameObject.SetActive(false);
		_boosterObject.gameObject.SetActive(false);

		SetSizeInternal(2);
	}

	public void SavePosition()
	{
		_startPosition = transform.position;
	}

	private void Init()
	{
		SetMaxSize();
		UpdateFillAmount();
	}

	/// <summary>
	/// Only one popup exists, so a running one is killed and restarted. It slides from y 1200 to
	/// 350 in 0.5 s, holds for 1 s, slides back in 0.5 s, then hides.
	/// </summary>
	private void RecreateFloatingPopup(Color backgroundColor, string image, string text)
	{
		if (_sequence != null)
		{
			_sequence.Kill();
			_sequence = null;
		}

		_boosterObject.gameObject.SetActive(true);
		_boosterObject.GetComponent<Image>().color = backgroundColor;
		_boosterObject.anchoredPosition = new Vector3(0, 1200);
		_boosterImage.sprite = Resources.Load<Sprite>(image);
		_boosterName.text = text;

		_sequence = DOTween.Sequence();
		_sequence.Append(DOTween.To(() => _boosterObject.anchoredPosition, s => _boosterObject.anchoredPosition = s, new Vector2(0, 350), 0.5f));
		_sequence.AppendInterval(1);
		_sequence.Append(DOTween.To(() => _boosterObject.anchoredPosition, s => _boosterObject.anchoredPosition = s, new Vector2(0, 1200), 0.5f));
		_sequence.AppendCallback(() => _boosterObject.gameObject.SetActive(false));
		_sequence.Play();
	}

	private void HandleObjectCaptured(IHolableObject obj)
	{
		if (!IsAlive)
		{
			return;
		}


		// Boosters are registered before the score is computed, so picking up a Hunger booster
		// already gets its 1.5 multiplier.
		if (obj.BoosterType != BoosterType.Undefined)
		{
			var info = BoosterInfoController.GetBoosterInfo(obj.BoosterType);
			if (info != null)
			{
				// A duplicate pickup adds its time to the running booster; the popup only appears
				// for a newly started type.
				if (_activeBoosters.ContainsKey(info.BoosterType))
				{
					_activeBoosters[info.BoosterType].Add(info.Time);
				}
				else
				{
					_activeBoosters[info.BoosterType] = new RuntimeBoosterInfo(info.BoosterType, info.Time);

					if (!_isBot)
					{
						RecreateFloatingPopup(new Color32(0, 0, 0, 200), info.BoosterType + "-2", info.Name);
					}
				}
			}
		}

		// Example: ScoreForCapturing 10 with Hunger active gives 15.
		int delta = Mathf.RoundToInt(obj.ScoreForCapturing * ScoreMultiplier);

		_scoreFromLastDeath += delta;
		CurrentScore += delta;

		_floatingText.AddText(delta);

		// Kill popup naming the captured hole, shown to the player only.
		if (!_isBot && obj is Hole)
		{
			var h = obj as Hole;

			RecreateFloatingPopup(new Color32(90, 0, 0, 200), "kill-icon", h.Nickname);
		}

		// Not forced, so a capture can only enlarge the hole.
		UpdateSize(false);

		UpdateFillAmount();
	}

	private void UpdateSize(bool force)
	{
		// Takes the highest threshold not above the score; IndexOf returns its first position.
		// Example: thresholds 0, 10, 30 and score 15 give 10 at index 1, so the projected size is
		// 2 (4 with the Size booster) and the new size is 2.5 (3.5).
		var currentNear = _thresholds.Where(t => t <= _scoreFromLastDeath).Max();

		float prognozedSize = (_thresholds.IndexOf(currentNear) + 1) * _sizeMultiplier;
		float newSize = 2 + (prognozedSize - 1) * 0.5f;

		// Size only grows unless forced, which HandleBoosters does when the Size booster starts or
		// ends, so the hole can also shrink.
		if (newSize > CurrentSize || force)
		{
			SetCurrentSize(newSize);
		}
	}

	public void Tick(float targetSize)
	{
		HandleBoosters();
		HandleName(targetSize);
	}

	private void HandleName(float targetSize)
	{
		_name.text = _nickname;

		// The crown is shown only for place 0 on the current leaderboard.
		_crown.gameObject.SetActive(LeaderboardController.Instance.Current.GetPlace(_id) == 0);

		bool isCrownActive = _crown.gameObject.activeSelf;

		// The scaled crown width, taken at 80%, shifts the name right by half of it and widens the
		// background by all of it.
		float deltaX = isCrownActive 
			? _crown.rectTransform.sizeDelta.x * _name.transform.localScale.x * 0.8f 
			: 0;
		_name.rectTransform.anchoredPosition = new Vector2(deltaX / 2, _name.rectTransform.anchoredPosition.y);

		_nameBackground.rectTransform.sizeDelta = new Vector2(
			(_name.preferredWidth + 7) * _name.transform.localScale.x + deltaX,
			(_name.preferredHeight + 7) * _name.transform.localScale.y);

		// The name tag scales as (targetSize / Size)^0.75; a ratio of 0.5 gives about 0.59. A NaN
		// result, for example from 0 / 0, falls back to 1.
		var scale = Mathf.Pow(targetSize / Size, 0.75f);
		if (float.IsNaN(scale))
		{
			scale = 1;
		}
		_nameBackground.rectTransform.localScale = new Vector3(scale, scale, 1);
	}

	private void HandleBoosters()
	{
		// Loops over a copy so that expired boosters can be removed during the loop.
		foreach (var boosterInfo in new Dictionary<BoosterType, RuntimeBoosterInfo>(_activeBoosters))
		{
			boosterInfo.Value.Tick();

			if (!boosterInfo.Value.IsAlive())
			{
				_activeBoosters.Remove(boosterInfo.Key);
			}
		}

		var prototype = _isBot ? _botBosterPrototype : _boosterPrototype;

		// Tops up the pool to one pair per active booster: the second instance is parented under
		// the first as its overlay, and the pair then goes under the prototype's parent without
		// keeping world position.
		for (int i = _createdBoosters.Count; i < _activeBoosters.Count; i++)
		{
			var create = Instantiate(prototype.gameObject);
			var create2 = Instantiate(prototype.gameObject);
			create2.transform.parent = create.transform;

			_createdBoosters.Add(create.GetComponent<Image>());
			_createdBoostersChilds.Add(create2.GetComponent<Image>());
			create.SetActive(true);
			create.transform.SetParent(prototype.transform.parent, false);
		}

		int boostersCount = 0;
		foreach (var pair in _activeBoosters)
		{
			// Sprites load by booster enum name plus "_img 1". The player gets a faint 25% icon
			// whose overlay fill shows the booster's FillAmount; a bot gets an opaque icon and no
			// overlay.
			_createdBoostersChilds[boostersCount].sprite = Resources.Load<Sprite>(pair.Key + "_img 1");
			_createdBoosters[boostersCount].sprite = Resources.Load<Sprite>(pair.Key + "_img 1");
			_createdBoostersChilds[boostersCount].fillAmount = pair.Value.FillAmount;
			_createdBoosters[boostersCount].color = new Color(1, 1, 1, IsBot ? 1 : 0.25f);
			_createdBoosters[boostersCount].gameObject.SetActive(true);
			_createdBoostersChilds[boostersCount].gameObject.SetActive(true && !IsBot);
			boostersCount++;
		}

		for (int i = boostersCount; i < _createdBoosters.Count; i++)
		{
			_createdBoosters[i].gameObject.SetActive(false);
			_createdBoostersChilds[i].gameObject.SetActive(false);
		}

		// Floating score numbers turn yellow while Hunger is active.
		_floatingText.SetColor(ScoreMultiplier > 1 ? Color.yellow : Color.white);

		_changeBallLayer.IsCrusher = _activeBoosters.ContainsKey(BoosterType.Crusher);
		_changeBallLayer.IsVortex = _activeBoosters.ContainsKey(BoosterType.Vortex);

		// Turning Size on or off forces UpdateSize, so the hole grows or shrinks to the new
		// multiplier.
		float newSizeMultiplier = _activeBoosters.ContainsKey(BoosterType.Size) ? 2 : 1;
		if (_sizeMultiplier != newSizeMultiplier)
		{
			_sizeMultiplier = newSizeMultiplier;
			UpdateSize(true);
		}

		if (_activeBoosters.ContainsKey(BoosterType.Hunter) && !_isBot)
		{
			// With Hunter active, the player's hunter view is given the nearest holes from the
			// building data.
			_hunterView.SetPoints(_buildingsData.GetNearestHoles(this));
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(_holeRoot.transform.position, _camera.transform.position);
	}

	private void FixedUpdate()
	{
		if (_isBot)
		{
			return;
		}

		// The ray runs along the camera-to-hole direction, starting a tenth of that vector behind
		// the camera; RaycastAll with no distance limit also counts hits beyond the hole.
		var cameraVector = _holeRoot.transform.position - _camera.transform.position;

		var hashSet = new HashSet<Building>();
		var hits = Physics.RaycastAll(_camera.transform.position - cameraVector / 10f, cameraVector);
		foreach (var hit in hits)
		{
			// Only uncaptured objects that belong to a building make that building transparent.
			var holableObject = hit.transform.gameObject.GetComponent<HolableObject>();
			if (holableObject != null && holableObject.Building != null && !holableObject.IsCaptured())
			{
				hashSet.Add(holableObject.Building);
			}
		}

		// Materials change only when a building enters or leaves the set, not every step for
		// buildings that stay in it.
		foreach (var building in hashSet)
		{
			if (!_objectsBlockingView.Contains(building))
			{
				building.SetTransparentMaterial();
			}
		}

		foreach (var building in _objectsBlockingView)
		{
			if (!hashSet.Contains(building))
			{
				building.SetDefaultMaterial();
			}
		}

		// This step's set becomes the baseline for the next comparison.
		_objectsBlockingView = hashSet;
	}

	public void SetPlayer(Player player)
	{
		_isBot = player.IsBot;
		_nickname = player.Name;
		_nicknameText.text = _nickname;
		_id = player.Id;

		// Only the player keeps the camera and floating score; each side shows only its own
		// booster container.
		_camera.gameObject.SetActive(!_isBot);
		_floatingText.gameObject.SetActive(!_isBot);
		_boosterPrototype.transform.parent.gameObject.SetActive(!_isBot);
		_botBosterPrototype.transform.parent.gameObject.SetActive(_isBot);

		_progress.color = ColorsManager.Instance.GetColor(player.ColorId);
		_progressBg.color = ColorsManager.Instance.GetColor(player.ColorId);
		
		// Lays out the name tag once at scale 1, since the target equals Size.
		HandleName(Size);
	}

	private void OnDestroy()
	{
		// Kills the tweens so they no longer call into this destroyed object.
		if (_changeSizeTweener != null)
		{
			_changeSizeTweener.Kill();
			_changeSizeTweener = null;
		}

		if (_sequence != null)
		{
			_sequence.Kill();
			_sequence = null;
		}

		_changeBallLayer.ObjectCaptured -= HandleObjectCaptured;
	}

	private void SetCurrentSize(float currentSize)
	{
		// Killing the old tween lets a new target take over from the current in-between size.
		if (_changeSizeTweener != null)
		{
			_changeSizeTweener.Kill();
			_changeSizeTweener = null;
		}

		// Tweens from the current size to the target over 0.5 s, applying each step through
		// SetSizeInternal.
		_changeSizeTweener = DOTween.To(() => CurrentSize, s => SetSizeInternal(s), currentSize, 0.5f);
	}

	private void SetSizeInternal(float s)
	{
		CurrentSize = s;
		_holeRoot.transform.localScale = new Vector3(s, 1, s);
		// Example at size 4: the camera offset is multiplied by about 2.83, and speed is about
		// 1.74 * 7.2, roughly 12.5.
		_camera.transform.localPosition = _cameraPositionBySizePoint * Mathf.Pow(CurrentSize, 0.75f);

		_speed = Mathf.Pow(CurrentSize, 0.4f) * 0.9f * 8f;

		// The ring shrinks with size down to a floor: size 2 gives 1.39, and from size 30 up it
		// stays at 1.25.
		float progressSize = 1.4f - Mathf.Min(0.15f, s * 0.005f);

		_progress.rectTransform.sizeDelta = new Vector2(progressSize, progressSize);
		_progressBg.rectTransform.sizeDelta = new Vector2(progressSize, progressSize);
		
		SetMaxSize();
	}

	public bool CanBeEaten => !_activeBoosters.ContainsKey(BoosterType.Invul);

	public void SetBounds(Vector3 min, Vector3 max)
	{
		_boundsMin = min;
		_boundsMax = max;
	}

	public void Move(Vector2 dir, float speedModifier, Vector2? maxDistance = null)
	{
		if (!IsAlive)
		{
			return;
		}
		
		// A zero input normalizes to zero, so the hole does not move; the modifier is capped at 1
		// but has no lower limit.
		dir = dir.normalized;

		if (speedModifier > 1)
		{
			speedModifier = 1;
		}
		// Input y maps to the hole's own forward axis, and x to its right axis.
		var v = transform.forward * dir.y;
		v += transform.right * dir.x;

		// Distance per physics step, so Move is meant to be called from FixedUpdate.
		v *= _speed * SpeedMultiplier * Time.fixedDeltaTime * speedModifier;

		// maxDistance.x caps the size of v.x and maxDistance.y caps the size of v.z, each keeping
		// its sign.
		if (maxDistance != null)
		{
			if (Mathf.Abs(v.x) > Mathf.Abs(maxDistance.Value.x))
			{
				v.x = Mathf.Sign(v.x) * maxDistance.Value.x;
			}
			if (Mathf.Abs(v.z) > Mathf.Abs(maxDistance.Value.y))
			{
				v.z = Mathf.Sign(v.z) * maxDistance.Value.y;
			}
		}

		var newPosition = transform.position + v;

		// The hole's centre may go up to half its size past each bound.
		if (newPosition.x < _boundsMin.x - _currentSize / 2)
		{
			newPosition.x = _boundsMin.x - _currentSize / 2;
		}

		if (newPosition.z < _boundsMin.z - _currentSize / 2)
		{
			newPosition.z = _boundsMin.z - _currentSize / 2;
		}

		if (newPosition.x > _boundsMax.x + _currentSize / 2)
		{
			newPosition.x = _boundsMax.x + _currentSize / 2;
		}

		if (newPosition.z > _boundsMax.z + _currentSize / 2)
		{
			newPosition.z = _boundsMax.z + _currentSize / 2;
		}

		transform.position = newPosition;
	}

	private void UpdateFillAmount()
	{
		// Fill is the fraction of the way between the surrounding thresholds: with 0, 10, 30 and
		// score 15 it is (15 - 10) / (30 - 10) = 0.25. It has the same need for an entry at or
		// below 0 as UpdateSize, and past the last threshold the next step falls back to 1.
		int currentNear = _thresholds.Where(t => t <= _scoreFromLastDeath).Max();
		int nextCheck = _thresholds.Any(t => t > _scoreFromLastDeath) ?  _thresholds.Where(t => t > _scoreFromLastDeath).Min() : 1;

		_progress.fillAmount = (_scoreFromLastDeath - currentNear) * 1f / (nextCheck - currentNear);
	}

	private void SetMaxSize()
	{
		_changeBallLayer.SetMaxSize(CurrentSize);
	}

	public void Destroy()
	{
		// While the hole is not alive, captures and Move calls are ignored.
		IsAlive = false;
		StartCoroutine(AliveCoroutine());
	}

	private Vector3 _startPosition;

	private Sequence _sequence;

	private IEnumerator AliveCoroutine()
	{
		_deadObject.gameObject.SetActive(true);
		// Bots hide their hole body while dead; the player keeps it visible.
		if (_isBot)
		{
			_holeRoot.gameObject.SetActive(false);
		}

		// Init runs before _scoreFromLastDeath is reset, so the progress ring reflects the score
		// before death until the countdown ends.
		Init();

		// Respawns at the position from SavePosition, which is the zero vector if SavePosition was
		// never called.
		transform.position = _startPosition;

		float time = 0;

		while (time < 3)
		{
			// Example: time 0 shows 4, then 3 until 1 s has passed, 2 until 2 s and 1 until 3 s.
			string text = string.Empty + (int)(4 - time);

			_deadText.text = text;

			time += Time.deltaTime;
			yield return null;
		}

		// Score toward size restarts from zero only after the countdown, and the ring with it; the
		// size itself is not reduced here.
		_scoreFromLastDeath = 0;
		UpdateFillAmount();
		IsAlive = true;
		_deadObject.gameObject.SetActive(false);
		if (_isBot)
		{
			_holeRoot.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A hole never counts as captured, and SimulateGeneration does nothing.
	/// </summary>
	public bool IsCaptured()
	{
		return false;
	}

	public bool IsCaptured(IHolableObjectCapture changeBallLayer)
	{
		return false;
	}

	public bool IsBuildingCaptured()
	{
		return false;
	}

	public bool IsBuildingCaptured(IHolableObjectCapture changeBallLayer)
	{
		return false;
	}

	public void SimulateGeneration(float y, bool simulate)
	{
	}

	public bool IsAlive { get; private set; }
	public bool IsDestroyed => !IsAlive;

	/// <summary>
	/// Reported 1% larger than the collider's max size.
	/// </summary>
	public float Size => _changeBallLayer.MaxSize * 1.01f;

	public Transform Transform => transform;

	public BoosterType BoosterType => BoosterType.Undefined;
}
