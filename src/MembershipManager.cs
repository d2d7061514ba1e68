using DalviRelWrapper;
using DalviRelWrapper.Data;
using Security;

/// <summary>
/// Membership features, granted only by the feature flags of the licence data the device layer
/// validated: none while the licence is refused.
/// </summary>
public static class MembershipManager
{
    private static int[] _featureFlags;

    public static void SetMMSData()
    {
        MMSData data = SecurityWrapperService.Instance.MMSData;
        _featureFlags = data == null ? null : data.FeatureFlags;
    }

    public static bool GetAccess(STSWMMSFeatureFlagType flag)
    {
        return STSWMMSFeatureFlags.IsSet(_featureFlags, flag);
    }
}
