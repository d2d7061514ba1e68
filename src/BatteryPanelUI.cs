/*
 * Drives a battery indicator panel. Public setters recolor the percentage text, the charging icon,
 * and the fill and icon. MakeOnTop moves the panel's own Canvas between two sorting layers.
 * OnEnable and OnDisable subscribe to and unsubscribe from SkyProBLEManager status changes, which
 * show or hide a separate indicator object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BatteryPanelUI : MonoBehaviour
{
    /// <summary>
    /// Sorting order used with the "Default" layer when the panel is not raised.
    /// </summary>
    private const int DefaultSortingOrder = 1;
    private const int OnTopSortingOrder = 20;

    public GameObject Root;
    public Slider BatteryLevel;
    public Text BatteryPercentage;
    public Image Charging;
    public Image BatteryIcon;
    public Image BatteryFill;

    [SerializeField]
    private Color _lowLevelColor;
    [SerializeField]
    private Color _goodLevelColor;
    [SerializeField]
    private GameObject _skyProIndicator;

    private Canvas _canvas;

    private void OnEnable()
    {
        SkyProBLEManager.OnStatusChanged += OnSkyProStatusChanged;
        // Called once right after subscribing, so the indicator matches the current state at once
        // instead of waiting for the next status event.
        OnSkyProStatusChanged(SkyProBLEManager.IsRunning && SkyProBLEManager.IsReady);
    }

    private void OnDisable()
    {
        // Balances the subscription in OnEnable, so each enable adds exactly one handler and a
        // disabled panel gets no further status calls.
        SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
    }

    public void SetLightStyle()
    {
        Charging.color = Color.white;
        BatteryPercentage.color = Color.white;
    }

    public void SetDarkStyle()
    {
        Charging.color = Color.grey;
        BatteryPercentage.color = Color.grey;
    }

    public void MakeOnTop(bool onTop)
    {
        // The Canvas is looked up lazily and cached. Without one on this object, the call changes
        // nothing.
        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }

        if (_canvas != null)
        {
            // On top, the panel uses the "Forest" layer with order 20. Otherwise it uses "Default"
            // with order 1.
            _canvas.sortingLayerName = onTop ? "Forest" : "Default";
            _canvas.sortingOrder = onTop ? OnTopSortingOrder : DefaultSortingOrder;
        }
    }

    public void SetLowLevelBattery()
    {
        var color = _lowLevelColor;
        // The fill and the icon always share one color.
        BatteryFill.color = color;
        BatteryIcon.color = color;
    }

    public void SetGoodLevelBattery()
    {
        var color = _goodLevelColor;
        BatteryFill.color = color;
        BatteryIcon.color = color;
    }

    private void OnSkyProStatusChanged(bool isReady)
    {
        // IsRunning is checked again here, so a ready status that arrives while the manager is not
        // running still hides the indicator.
        _skyProIndicator.SetActive(SkyProBLEManager.IsRunning && isReady);
    }
}
