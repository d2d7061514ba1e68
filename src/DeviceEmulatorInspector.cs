using DalviRelWrapper;

/// <summary>
/// Inspector settings of the device emulation: whether the device layer emulates a device and the
/// charging state it reports.
/// </summary>
public class DeviceEmulatorInspector : MonoSingleton<DeviceEmulatorInspector>
{
    public bool UseDeviceEmulation;
    public RIPEBoxChargingStateType ChargingType = RIPEBoxChargingStateType.RIPE_BATT_NOT_CHARGING;
}
