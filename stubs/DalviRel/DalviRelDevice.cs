// Stand-in for the launch-monitor SDK (DalviRelWrapper): a plain device that connects, arms, reports its
// battery, handedness, shot mode and connection mode, and reports a shot when MakeTestShot asks for one.
// Licence (MMS) validation always refuses: no membership data and no feature flag is ever granted.
using System;
using System.Collections.Generic;
using DalviRelWrapper.DalviRelSW;
using DalviRelWrapper.Data;
using DalviRelWrapper.Interfaces;
using UnityEngine.SceneManagement;

namespace DalviRelWrapper
{
    public enum STSWNetworkStateType { STSW_NETWORK_NOT_VERIFIED, STSW_NETWORK_VERIFIED_OFFLINE, STSW_NETWORK_VERIFIED_ONLINE }
    public enum STSWServerUrlMode { STSW_SERVER_URL_PRODUCTION, STSW_SERVER_URL_BETA_TESTING }
    public enum RIPEBoxChargingStateType { RIPE_BATT_NOT_CHARGING, RIPE_BATT_CHARGING }

    /// <summary>Ball speed in m/s, angles in degrees (horizontal: positive to the right).</summary>
    public struct RIPESpeedParamsType { public float totalSpeed, launchAngle, horizontalAngle; }

    /// <summary>Spins in rpm; back spin is negative for a ball spinning backwards, side spin positive curves right.</summary>
    public struct RIPESpinParamsType { public float backSpin, sideSpin, spinAxis, totalSpin; }

    /// <summary>The device's own estimate of carry and apex, in metres.</summary>
    public struct RIPEFlightParamsType { public float carry, maxHeight; }

    public class DalviRelDevice
    {
        private readonly ISWExternalInterface _app;
        private readonly ILogger _logger;
        private readonly IInternetVerifier _internet;
        private readonly HashSet<string> _esnCache = new HashSet<string>();
        private Action _pendingShot;

        /// <summary>Raised from Update, while armed, for each shot measured.</summary>
        public event Action<RIPESpeedParamsType, RIPESpinParamsType, RIPEFlightParamsType> ShotMeasured;
        /// <summary>The device made last, for a host to set its battery level and charging.</summary>
        public static DalviRelDevice Current { get; private set; }

        public bool IsConnected { get; private set; }
        public bool IsArmed { get; private set; }
        public bool IsLicenseChecked { get; private set; }
        public float BatteryPercent { get; set; } = 80f;
        public bool IsCharging { get; set; }
        public bool IsLefty { get; private set; }
        public bool IsPuttingMode { get; private set; }
        public bool IsForcedInAPMode { get; private set; }
        public int TotalShotsTaken { get; private set; }
        /// <summary>The device's serial number (ESN), as the account server registers it.</summary>
        public string Esn { get; set; } = "DR0000000001";
        /// <summary>Validated membership data; null, as validation always refuses.</summary>
        public MMSData MMSData { get { return null; } }

        public DalviRelDevice(ISWExternalInterface app, ILogger logger, IInternetVerifier internet)
        {
            _app = app;
            _logger = logger;
            _internet = internet;
            Current = this;
        }

        public void Connect()
        {
            IsConnected = true;
            _logger.Info("Device connected (" + _internet.GetNetworkState() + ")");
            _app.SetBatteryChecking(true);
            if (_app.IsCorrectSceneForUpdateMMS(SceneManager.GetActiveScene()))
                UpdateMMS();
        }

        public void Disconnect()
        {
            IsConnected = IsArmed = false;
            _app.SetBatteryChecking(false);
        }

        /// <summary>Validation of the device's membership licence: always refused.</summary>
        public void UpdateMMS()
        {
            IsLicenseChecked = true;
            _logger.Warning("MMS licence not valid");
            _app.ShowEvaluationPeriodMessage(new MMSLicense
            {
                Header = "EVALUATION PERIOD",
                Body = "The membership of this device could not be validated. Register the device to unlock all features.",
                ValidationResult = MMSLicenseValidationResult.NotValid
            });
            _app.SetMMSData();
        }

        public void Arm() { IsArmed = IsConnected; }
        public void Disarm() { IsArmed = false; }
        public void SetHandedness(bool isLefty) { IsLefty = isLefty; }
        public void SetShotMode(bool putting) { IsPuttingMode = putting; }
        public void ForceAPMode(bool direct) { IsForcedInAPMode = direct; }
        public void AddEsnToCache(string esn) { _esnCache.Add(esn); }

        /// <summary>The shot is measured at the next Update that finds the device armed.</summary>
        public void MakeTestShot(RIPESpeedParamsType speed, RIPESpinParamsType spin, RIPEFlightParamsType flight)
        {
            _pendingShot = () => ShotMeasured?.Invoke(speed, spin, flight);
        }

        public void Update()
        {
            if (_pendingShot == null || !IsArmed)
                return;
            Action shot = _pendingShot;
            _pendingShot = null;
            IsArmed = false;
            TotalShotsTaken++;
            shot();
        }
    }
}

namespace DalviRelWrapper.DalviRelSW
{
    public enum MMSLicenseValidationResult { Valid, NotValid }

    public class MMSLicense
    {
        public string Header;
        public string Body;
        public MMSLicenseValidationResult ValidationResult;
    }
}

namespace DalviRelWrapper.Data
{
    /// <summary>The membership data a valid licence carries.</summary>
    public class MMSData
    {
        public int[] FeatureFlags;
        public int CustomerID;
        public int DataFormatVersion;
        public byte DeviceStatusFlag;
        public string ESNVerificationCode;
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
    }
}

namespace DalviRelWrapper.Interfaces
{
    public interface ISWExternalInterface
    {
        string AppVersion { get; }
        string AppShortVersion { get; }
        STSWServerUrlMode ServerUrl { get; }
        RIPEBoxChargingStateType OverridedChargingType { get; }
        bool IsCorrectSceneForUpdateMMS(Scene scene);
        bool IsEmulatorEnabled();
        void SetBatteryChecking(bool enable);
        void ShowEvaluationPeriodMessage(MMSLicense license);
        void ShowMessage(string header, string content, float showButtonsDelay = 0, bool autoHide = false);
        void SetMMSData();
    }

    public interface ILogger
    {
        string LogFilePath { get; }
        void Debug(string value);
        void Error(string value);
        void Info(string value);
        void Warning(string value);
    }

    public interface IInternetVerifier
    {
        STSWNetworkStateType GetNetworkState();
    }
}
