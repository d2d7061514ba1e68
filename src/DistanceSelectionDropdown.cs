/*
 * Distance picker made of a slider and minus/plus buttons that repeat while held. Start syncs the
 * labels and adds pointer-down and pointer-up entries to both EventTriggers; these set the pressed
 * flags and record the press time. Update then steps the slider by one, up to ChangingSpeed times
 * a second, once a button has been held past StartChangingDelay. Opening the selection lifts it
 * onto its own high-order canvas and puts a transparent full-screen blocker just beneath it;
 * closing destroys the blocker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DistanceSelectionDropdown : MonoBehaviour
{
    [SerializeField] private Color _clubSelectedBGColor;
    [SerializeField] private Color _clubUnselectedBGColor;
	[SerializeField] private Color _clubSelectedTextColor;
	[SerializeField] private Color _clubUnselectedTextColor;
    [SerializeField] private Text _selectedDistance;
    [SerializeField] private GameObject _distanceSelection;
    [SerializeField] private Slider _distanceSlider;
    [SerializeField] private Text _distanceValue;
    [SerializeField] private Image _bgImage;
	[SerializeField] private EventTrigger _minusBtnEvTrigger;
	[SerializeField] private EventTrigger _plusBtnEvTrigger;

	private GameObject _blocker;

	private bool _isOpened;
	private bool _decreaseBtnPressed;
	private bool _increaseBtnPressed;

	/// <summary>
	/// Seconds a button must be held, counted from its latest pointer-down, before repeating
	/// starts.
	/// </summary>
	private const float StartChangingDelay = 0.8f;
	/// <summary>
	/// Steps per second while repeating. At 60 fps each frame adds 20/60, about 0.33, so a step
	/// fires roughly every third frame.
	/// </summary>
	private const float ChangingSpeed = 20f;

	private float _startChangingTime;
	private float _repeatAccumulator;
	
	/// <summary>
	/// The setter changes only the slider; the text labels change through OnDistanceValueChanged.
	/// </summary>
	public float Value
	{
		get { return _distanceSlider.value; }
		set { _distanceSlider.value = value; }
	}
	
	private void Start()
	{
		// Brings both labels in line with the slider value present at startup.
		OnDistanceValueChanged();

		EventTrigger.TriggerEvent decreasePointerDown = new EventTrigger.TriggerEvent();
		decreasePointerDown.AddListener(delegate {
			_decreaseBtnPressed = true;
			_startChangingTime = Time.time; });
		_minusBtnEvTrigger.triggers.Add(new EventTrigger.Entry
		{
			eventID = EventTriggerType.PointerDown,
			callback = decreasePointerDown
		});

		EventTrigger.TriggerEvent decreasePointerUp = new EventTrigger.TriggerEvent();
		decreasePointerUp.AddListener(delegate { _decreaseBtnPressed = false; });
		_minusBtnEvTrigger.triggers.Add(new EventTrigger.Entry
		{
			eventID = EventTriggerType.PointerUp,
			callback = decreasePointerUp
		});

		EventTrigger.TriggerEvent increasePointerDown = new EventTrigger.TriggerEvent();
		increasePointerDown.AddListener(delegate { 
			_increaseBtnPressed = true;
			_startChangingTime = Time.time; });
		_plusBtnEvTrigger.triggers.Add(new EventTrigger.Entry
		{
			eventID = EventTriggerType.PointerDown,
			callback = increasePointerDown
		});

		EventTrigger.TriggerEvent increasePointerUp = new EventTrigger.TriggerEvent();
		increasePointerUp.AddListener(delegate { _increaseBtnPressed = false; });
		_plusBtnEvTrigger.triggers.Add(new EventTrigger.Entry
		{
			eventID = EventTriggerType.PointerUp,
			callback = increasePointerUp
		});
	}

	private void Update()
	{
		if (!_decreaseBtnPressed && !_increaseBtnPressed)
			return;

		if (Time.time - _startChangingTime < StartChangingDelay)
			return;

		_repeatAccumulator += Time.deltaTime * ChangingSpeed;

		if (_repeatAccumulator >= 1f)
		{
			// Reset to zero instead of subtracting one, so the fraction left over is dropped and
			// at most one step fires per frame.
			_repeatAccumulator = 0f;

			// If both buttons are held, the -1 and +1 steps cancel out within the same frame.
			if (_decreaseBtnPressed)
				OnDistanceIncrement(-1f);
			
			if (_increaseBtnPressed)
				OnDistanceIncrement(1f);
		}
	}

	/// <summary>
	/// The range is set before the value, so the slider clamps distance into the new range. Only
	/// _distanceValue is written here; _selectedDistance keeps its old text until
	/// OnDistanceValueChanged runs.
	/// </summary>
	public void Setup(int distance, int minValue, int maxValue)
	{
		_distanceSlider.minValue = minValue;
		_distanceSlider.maxValue = maxValue;
		_distanceSlider.value = distance;
		_distanceValue.text = distance.ToString();
	}
	
	public void OnDropdownClick()
	{
		// Flips the open state, and the blocker is added or removed to match.
		_distanceSelection.SetActive(!_isOpened);
		_isOpened = !_isOpened;

		if (_isOpened)
			AddBlocker();
		else
			DestroyBlocker();
	}

	public void SetInteractable(bool enable)
	{
		_bgImage.color = enable ? _clubSelectedBGColor : _clubUnselectedBGColor;
		_selectedDistance.color = enable ? _clubSelectedTextColor : _clubUnselectedTextColor;
		GetComponent<Image>().raycastTarget = enable;
		GetComponent<Button>().interactable = enable;
	}
	
	public void OnDistanceValueChanged()
	{
		// The F0 format shows the slider value rounded to a whole number, in both labels.
		_distanceValue.text =
		_selectedDistance.text = string.Format("{0:F0}", _distanceSlider.value);
	}

	public void OnDistanceIncrement(float step)
	{
		// The slider clamps to its min and max, so holding a button at a limit leaves the value
		// unchanged.
		_distanceSlider.value += step;
		OnDistanceValueChanged();
	}

	private void AddBlocker()
	{
		#region Blocker
		Canvas selfCanvas = GetOrAddComponent<Canvas>(_distanceSelection);
		selfCanvas.overrideSorting = true;
		// The selection's own canvas overrides sorting to draw above normal UI. The
		// GraphicRaycaster added next lets that canvas receive pointer input.
		selfCanvas.sortingOrder = 30000;
		GetOrAddComponent<GraphicRaycaster>(_distanceSelection);
		GetOrAddComponent<CanvasGroup>(_distanceSelection);

		Canvas uiCanvas = GetComponentInParent<Canvas>();
		GameObject blocker = new GameObject("Blocker");
		RectTransform rect = blocker.AddComponent<RectTransform>();
		// Parented to the nearest parent canvas and stretched over it by full anchors with zero
		// size delta.
		rect.SetParent(uiCanvas.transform, false);
		rect.anchorMin = Vector3.zero;
		rect.anchorMax = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		Canvas blockerCanvas = blocker.AddComponent<Canvas>();
		blockerCanvas.overrideSorting = true;
		blockerCanvas.sortingLayerID = selfCanvas.sortingLayerID;
		// One below the selection, so the blocker covers everything else while the selection stays
		// clickable.
		blockerCanvas.sortingOrder = selfCanvas.sortingOrder - 1;
		blocker.AddComponent<GraphicRaycaster>();
		// A clear Image still receives raycasts, so the blocker absorbs clicks outside the
		// selection. No handler is attached, so those clicks do not close it.
		blocker.AddComponent<Image>().color = Color.clear;
		#endregion

		_blocker = blocker;
	}

	private void DestroyBlocker()
	{
		if (_blocker != null)
		{
			Destroy(_blocker);
			_blocker = null;
		}
	}

	private static T GetOrAddComponent<T>(GameObject go) where T : Component
	{
		var res = go.GetComponent<T>();

		// Unity's object bool test treats both null and a destroyed component as missing.
		if (!res)
			res = go.AddComponent<T>();

		return res;
	}
}
