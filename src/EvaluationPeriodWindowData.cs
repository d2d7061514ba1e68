using System;
using DalviRelWrapper.DalviRelSW;
using UnityEngine;

/// <summary>
/// The evaluation-period window: the licence's header and warning; a click on the background
/// closes it once the given seconds have passed; its register button registers the device.
/// </summary>
[Serializable]
public class EvaluationPeriodWindowData
{
    public EvaluationPeriodWindowUI Ui;

    private float _closableAt;
    private bool _signedOn;

    public void Show(MMSLicense license, float seconds)
    {
        if (!_signedOn)
        {
            Ui.BackgroundButton.onClick.AddListener(OnBackgroundClick);
            Ui.RegisterDeviceButton.onClick.AddListener(OnRegisterDeviceClick);
            _signedOn = true;
        }
        Ui.Header.text = license.Header;
        Ui.WarningText.text = license.Body;
        _closableAt = Time.time + seconds;
        Ui.Root.SetActive(true);
    }

    /// <summary>
    /// Registers the device to the logged-in account: the window closes on success, otherwise it
    /// shows why.
    /// </summary>
    private void OnRegisterDeviceClick()
    {
        DeviceRegistration.RegisterDalvirel(Security.SecurityWrapperService.Instance.Esn,
            () => Ui.Root.SetActive(false), error => Ui.WarningText.text = error);
    }

    private void OnBackgroundClick()
    {
        if (Time.time >= _closableAt)
            Ui.Root.SetActive(false);
    }
}
