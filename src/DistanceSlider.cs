/*
 * A slider for a whole-number distance, starting at 155, with decrease and increase buttons. Each
 * button steps by one within 10 to 300 when pressed, and keeps stepping while it is held. Start
 * wires the slider's change event and each button's EventTrigger. Every value change rounds the
 * slider value, raises OnDistanceChangedEvent and refreshes the label. Update runs the
 * hold-to-repeat once a 0.8 second delay has passed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DistanceSlider : Slider
{
    [SerializeField]
    private Text _distanceTxt;
    [SerializeField]
    private EventTrigger _decreaseEventTrigger;
    [SerializeField] 
    private EventTrigger _increaseEventTrigger;

    private DistanceSlider _distSlider;
    private int _currentDistance;
    private bool _decreaseBtnPressed;
    private bool _increaseBtnPressed;
    private readonly Vector2 MinMaxDistance = new Vector2(10f, 300f);
    private const int StartDistanceValue = 155;

    private const float StartChangingDelay = 0.8f;
    private const float ChangingSpeed = 20;

    private float _startChangingTime;
    private float _repeatProgress;

    public int CurrentDistance => _currentDistance;

    public event Action<int> OnDistanceChangedEvent;

    protected override void Start()
    {
        base.Start();
        _distSlider = GetComponent<DistanceSlider>();
        if (_distSlider == null)
            return;

        _distSlider.onValueChanged.AddListener(OnDistanceSliderValueChanged);
        // Each EventTrigger needs at least two entries. Entry 0 is bound as pointer-down and entry
        // 1 as pointer-up, whatever event types the Inspector gave them.
        _decreaseEventTrigger.triggers[0].callback.AddListener(OnDecreaseBtnPointerDown);
        _increaseEventTrigger.triggers[0].callback.AddListener(OnIncreaseBtnPointerDown);
        _decreaseEventTrigger.triggers[1].callback.AddListener(OnDecreaseBtnPointerUp);
        _increaseEventTrigger.triggers[1].callback.AddListener(OnIncreaseBtnPointerUp);

        _distSlider.value = StartDistanceValue;
        // Setting an unchanged value raises no onValueChanged, so this call makes sure the label
        // and the event still show the start value.
        OnDistanceSliderValueChanged(_distSlider.value);
    }

    private void Update()
    {
        if (!_decreaseBtnPressed && !_increaseBtnPressed)
        {
            return;
        }

        // The press has already stepped once, so repeating waits until 0.8 seconds after it.
        if (Time.time - _startChangingTime < StartChangingDelay)
        {
            return;
        }

        // _repeatProgress builds up to 1 at 20 per second, giving about one step every 0.05 seconds, at
        // most one per frame.
        _repeatProgress += Time.deltaTime * ChangingSpeed;
        if (_repeatProgress >= 1)
        {
            _repeatProgress = 0;
            // If both buttons are held, each repeat steps down and then up. At 10 the decrease
            // clamps to 10 and the increase gives 11.
            if (_decreaseBtnPressed)
            {
                OnDecreaseDistanceBtnClicked();
            }
            if (_increaseBtnPressed)
            {
                OnIncreaseDistanceBtnClicked();
            }
        }
    }

    private void UpdateDistanceLabel()
    {
        _distanceTxt.text = _currentDistance.ToString();
    }

    private void OnDistanceSliderValueChanged(float newVal)
    {
        // Rounding turns a dragged value of 154.6 into 155. The event fires before the label is
        // updated.
        _currentDistance = Mathf.RoundToInt(newVal);
        OnDistanceChangedEvent?.Invoke(_currentDistance);
        UpdateDistanceLabel();
    }
      
    private void OnIncreaseDistanceBtnClicked()
    {
        float newVal = _distSlider.value + 1;
        // This assignment drives onValueChanged, which updates _currentDistance, the event and the
        // label. At 300 the clamp keeps the value at 300, so nothing fires.
        _distSlider.value = Mathf.Clamp(newVal, MinMaxDistance.x, MinMaxDistance.y);
    }

    private void OnDecreaseDistanceBtnClicked()
    {
        float newVal = _distSlider.value - 1;
        _distSlider.value = Mathf.Clamp(newVal, MinMaxDistance.x, MinMaxDistance.y);
    }

    private void OnIncreaseBtnPointerUp(BaseEventData eventData)
    {
        _increaseBtnPressed = false;
    }

    private void OnDecreaseBtnPointerUp(BaseEventData eventData)
    {
        _decreaseBtnPressed = false;
    }

    private void OnIncreaseBtnPointerDown(BaseEventData eventData)
    {
        _increaseBtnPressed = true;
        OnIncreaseDistanceBtnClicked();
        // This time starts the repeat delay. _repeatProgress is not reset here and keeps whatever
        // was left from the last hold.
        _startChangingTime = Time.time;
    }

    private void OnDecreaseBtnPointerDown(BaseEventData eventData)
    {
        _decreaseBtnPressed = true;
        OnDecreaseDistanceBtnClicked();
        _startChangingTime = Time.time;
    }
}
