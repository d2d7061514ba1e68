/*
 * Drives a battery indicator from the device connection. Each Update hides the panel unless the
 * device is connected, licence-checked and checking is enabled. Otherwise it fills the level bar
 * and percent text. After a wait it switches to a low-battery look and raises one popup, then
 * picks a light or dark style from the scene's menus. ShowHide and the two setters only change
 * fields that Update reads on its next call.
 */
using System;
using Security;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class BatteryPanelData
{
    public BatteryPanelUI Ui;

    /// <summary>
    /// Stays true after the popup until the level climbs above 20, so at most one popup appears per
    /// low-battery episode.
    /// </summary>
    private bool _isWarningShowed;
    private float _waitTime;
    private bool _isBatteryChecking;

    private NumericDisplayStatic _numericDisplayStatic;

    private bool _showPanel = true;
    /// <summary>
    /// Seconds of connected time before the low-level look may apply; additions from
    /// IncreaseWaitTimeFor accumulate and nothing here resets them.
    /// </summary>
    private float _timeToCheckBattery = 5.0f;

    public void IncreaseWaitTimeFor(float addTime)
    {
        _timeToCheckBattery += addTime;
    }

    public void SetBatteryChecking(bool enable)
    {
        _isBatteryChecking = enable;
    }

    public void Update()
    {
        if (null == Ui)
        {
            return;
        }

        if (!SecurityWrapperService.Instance.IsConnected ||
            !SecurityWrapperService.Instance.IsLicenseChecked ||
            !_isBatteryChecking)
        {
            Ui.Root.SetActive(false); // Instead of setting canvasGroup.alpha to 0, we need to disable the entire thing so it will check if it's added on or not for some UI elements.
            
            Ui.gameObject.SetActive(false);
            // Resetting the timer makes each reconnect wait the full delay again before any
            // low-battery styling.
            _waitTime = 0;
            return;
        }

        float boxBatteryPercent = SecurityWrapperService.Instance.BoxBatteryPercent;
        // The bar gets the unclamped fraction (45 becomes 0.45), while only the text is clamped,
        // so 105 shows "100%".
        Ui.BatteryLevel.value = boxBatteryPercent / 100f;
        Ui.BatteryPercentage.text = Math.Max(0.0f, Math.Min(boxBatteryPercent, 100.0f)).ToString("F0") + "%";

        _waitTime += Time.deltaTime;
        // At 10 or below, before the wait ends, neither style call runs and the previous style
        // stays.
        if (_waitTime > _timeToCheckBattery && boxBatteryPercent <= 10)
        {
            Ui.SetLowLevelBattery();

            if (!_isWarningShowed && !SecurityWrapperService.Instance.BatteryIsCharging)
            {
                MonoSingleton<UIData>.Singleton.MenuPopupData.Show(
                    "LOW BATTERY",
                    "The battery in your device is critically low. It is recommended you charge your device now to prevent any loss of shot data.",
                    0f,
                    false);
                _isWarningShowed = true;
            }
        }
        else if (boxBatteryPercent > 10)
        {
            Ui.SetGoodLevelBattery();
        }

        // The gap between 10 and 20 stops the popup from repeating while the reading wobbles
        // around the low threshold.
        if (boxBatteryPercent > 20)
        {
            _isWarningShowed = false;
        }

        SetTextColor();


        Ui.Charging.gameObject.SetActive(SecurityWrapperService.Instance.BatteryIsCharging);
        Ui.Root.SetActive(_showPanel);
        Ui.gameObject.SetActive(_showPanel);
    }

    public void ShowHide(bool show)
    {
        _showPanel = show;
    }
    private void SetTextColor()
    {
        var showLightStyle     = false;
        var enableOnTopSorting = false;
        if (SceneManager.GetActiveScene().name.Equals("OLD_DrivingRange_Mountain_new") && null!= CGameManager.instance)
        {
            // && binds tighter than ||, so the club view counts only while its instructions are
            // not active.
            showLightStyle = !CGameManager.instance.UiHolder.PauseMenuObj.activeInHierarchy ||
                             CGameManager.instance.UiHolder.NumericDisplaysStatic.IsActive ||
                             CGameManager.instance.UiHolder.ClubDataView.ContentGO.activeSelf &&
                             !CGameManager.instance.UiHolder.ClubDataView.IsSkyProInstructionsActive;

            enableOnTopSorting = CGameManager.instance.UiHolder.NumericDisplaysStatic.IsActive ||
                                 CGameManager.instance.UiHolder.ClubDataView.ContentGO.activeSelf &&
                                 !CGameManager.instance.UiHolder.ClubDataView.IsSkyProInstructionsActive;
        }
            
        if (showLightStyle)
        {
            Ui.SetLightStyle();
        }
        else
        {
            Ui.SetDarkStyle();
        }

        // This runs every frame, so outside that scene on-top sorting is switched off again.
        Ui.MakeOnTop(enableOnTopSorting);
    }
}
