/*
 * Supplies fixed answers for the wrapper's external interface: placeholder version strings, the
 * beta testing server mode, a charging battery state, every scene accepted and no emulator.
 * Battery checking and MMS data calls do nothing, and messages are only written to the Unity
 * console. The license message is skipped when its header or body is empty or null, and
 * ShowMessage ignores its delay and auto-hide arguments.
 */
using DalviRelWrapper.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DefaultSWExternalInterface : ISWExternalInterface
{
    public string AppVersion { get { return "0.0.0"; } }

    public string AppShortVersion { get { return "0.0"; } }

    public DalviRelWrapper.STSWServerUrlMode ServerUrl { get { return DalviRelWrapper.STSWServerUrlMode.STSW_SERVER_URL_BETA_TESTING; } }

    public DalviRelWrapper.RIPEBoxChargingStateType OverridedChargingType { get { return DalviRelWrapper.RIPEBoxChargingStateType.RIPE_BATT_CHARGING; } }

    public bool IsCorrectSceneForUpdateMMS(Scene scene)
    {
        return true;
    }

    public bool IsEmulatorEnabled()
    {
        return false;
    }

    public void SetBatteryChecking(bool enable)
    { }

    public void SetMMSData()
    { }

    public void ShowEvaluationPeriodMessage(DalviRelWrapper.DalviRelSW.MMSLicense license)
    {
        if(string.IsNullOrEmpty(license.Body) || string.IsNullOrEmpty(license.Header))
            return;

        Debug.Log(string.Format("MMS LICENSE: Result - {0}, Header - {1}, Body - {2}", license.ValidationResult, license.Header, license.Body));
    }

    public void ShowMessage(string header, string content, float showButtonsDelay = 0, bool autoHide = false)
    {
        Debug.Log(string.Format("SW MESSAGE: Header ({0}), Content({1})", header, content));
    }
}
