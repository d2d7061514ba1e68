/*
 * Adapter that answers the DalviRel software interface from app singletons: version strings,
 * server URL mode, emulator settings and charging type. It also forwards battery checking, popups,
 * the evaluation notice and membership data to the UI and membership manager.
 */
using UnityEngine.SceneManagement;
using DalviRelWrapper.Interfaces;
using DalviRelWrapper.DalviRelSW;
using DalviRelWrapper;

public class SWExternalInterface : ISWExternalInterface
{
	public string AppVersion => SoftwareVersion.Version;
	public string AppShortVersion => SoftwareVersion.ShortVersion;
	public STSWServerUrlMode ServerUrl => WebService.ServerUrl;
	public RIPEBoxChargingStateType OverridedChargingType => DeviceEmulatorInspector.Singleton.ChargingType;

	public bool IsCorrectSceneForUpdateMMS(Scene scene)
	{
		// Exact, case-sensitive match on the scene name.
		return scene.name.Equals("MainNew");
	}

	public bool IsEmulatorEnabled()
	{
		return DeviceEmulatorInspector.Singleton.UseDeviceEmulation;
	}

	public void SetBatteryChecking(bool enable)
	{
		UIData.Singleton.BatteryPanelData.SetBatteryChecking(enable);
	}

	public void ShowEvaluationPeriodMessage(MMSLicense license)
	{
		// The license notice is shown with a 5 second argument.
		UIData.Singleton.EvaluationPeriodWindowData.Show(license, 5.0f);
	}

	public void ShowMessage(string header, string content, float showButtonsDelay = 0, bool autoHide = false)
	{
		UIData.Singleton.MenuPopupData.Show(header, content, showButtonsDelay, autoHide);
	}

	public void SetMMSData()
	{
		MembershipManager.SetMMSData();
	}

}
