/*
 * UI switch for the swing sensor: a slider works as an on/off toggle whose changes are passed to a
 * callback registered by another component. An indicator object shows the ready status, and the
 * slider is set from SkyProBLEManager.IsRunning on enable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkyProInstructionsView : MonoBehaviour
{
    #region Fields

    [SerializeField] private Slider _skyProSlider;
    [SerializeField] private GameObject _conectionIndicator;

    private Action<bool> _callback;

    #endregion

    #region Unity Methods
    private void Start()
    {
        EventTrigger trigger = _skyProSlider.GetComponent<EventTrigger>();
        // The first EventTrigger entry flips the slider between 0 and 1, so the slider needs an
        // EventTrigger with at least one entry.
        trigger.triggers[0].callback.AddListener((BaseEventData arg0) =>
        {
            _skyProSlider.value = _skyProSlider.value >= 1 ? 0 : 1;
        });
    }

    private void OnEnable()
    {
        _skyProSlider.onValueChanged.AddListener(OnSkyProSliderChanged);
        // The listener is attached before the value is set, so if the value changes here the
        // callback fires with the running state.
        _skyProSlider.value = SkyProBLEManager.IsRunning ? 1 : 0;
    }

    private void OnDisable()
    {
        _skyProSlider.onValueChanged.RemoveListener(OnSkyProSliderChanged);
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Only one callback is kept; registering again replaces the previous one.
    /// </summary>
    public void RegisterSkyProEnablingCallback(Action<bool> callback) => _callback = callback;
    public void SetReadyStatus(bool ready) => _conectionIndicator.SetActive(ready);

    #endregion

    #region Private Methods
    private void OnSkyProSliderChanged(float val)
    {
        // Any value at or above 1 counts as on; the slider is read directly rather than through
        // the argument.
        bool isOn = _skyProSlider.value >= 1;
        _callback?.Invoke(isOn);
    }

    #endregion
}
