using System;
using System.Globalization;
using DalviRelWrapper.Data;
using Newtonsoft.Json;

/// <summary>
/// A copy of the device's membership data that the debug panel shows and edits; the S* strings
/// are its dates as text (yyyy-MM-dd), and ToString gives it as JSON.
/// </summary>
[Serializable]
public class MMSDataStructForInspector
{
    /// <summary>
    /// Starts as an empty object, so the JSON holds an object here and not null.
    /// </summary>
    public STSWMMSFeatureFlags mFeatureFlags = new STSWMMSFeatureFlags();
    public int[] FeatureFlags;
    public int CustomerId;
    public int DataFormatVersion;
    public byte DeviceStatusFlag;
    public string EsnVerificationCode;
    public DateTime FirstUseDate;
    public short GraceDays;
    public DateTime InitialRegistrationDate;
    public string MemberFirstName;
    public string MemberLastName;
    public string MemberPhone;
    public DateTime MembershipExpireDate;
    public DateTime MembershipPackDate;
    public string MembershipName;
    public byte MembershipType;
    public short NewSystemGraceDays;
    public bool NewUnit;
    public string QuickAccessCode;
    public bool Registered;
    public short TotalShotsTaken;
    public DateTime TotalShotsTakenLastUpdatedDate;
    public string UnitType;

    /// <summary>
    /// JsonIgnore keeps each date in ToString's JSON once, as its DateTime field.
    /// </summary>
    [JsonIgnore] public string SFirstUseDate { get { return Text(FirstUseDate); } set { FirstUseDate = Date(value); } }
    [JsonIgnore] public string SInitialRegistrationDate { get { return Text(InitialRegistrationDate); } set { InitialRegistrationDate = Date(value); } }
    [JsonIgnore] public string SMembershipExpireDate { get { return Text(MembershipExpireDate); } set { MembershipExpireDate = Date(value); } }
    [JsonIgnore] public string SMembershipPackDate { get { return Text(MembershipPackDate); } set { MembershipPackDate = Date(value); } }
    [JsonIgnore] public string STotalShotsTakenLastUpdatedDate { get { return Text(TotalShotsTakenLastUpdatedDate); } set { TotalShotsTakenLastUpdatedDate = Date(value); } }

    private static string Text(DateTime date)
    {
        // The fixed format and InvariantCulture give the same text on every locale. The time of
        // day is dropped, so 14:30 written back through a setter becomes 00:00.
        return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Text that is not a date gives DateTime.MinValue.
    /// </summary>
    private static DateTime Date(string text)
    {
        // The parse uses InvariantCulture, so text is read the same on every locale. Formats other
        // than yyyy-MM-dd are accepted too.
        DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date);
        return date;
    }

    public override string ToString()
    {
        // Serializes the public fields. The S* text properties are left out.
        return JsonConvert.SerializeObject(this);
    }
}
