using System;
using DalviRelWrapper;
using DalviRelWrapper.Data;
using UnityEngine;

namespace Security
{
    /// <summary>
    /// The app's side of the device layer: owns the device SDK, forwards the lifecycle calls to it and
    /// hands each measured shot to the simulation as a TFlightData (mph, degrees, rpm).
    /// </summary>
    public class SecurityWrapperService
    {
        /// <summary>
        /// One mph is exactly 0.44704 m/s.
        /// </summary>
        private const float MetresPerSecondPerMph = 0.44704f;
        private readonly DalviRelDevice _device;
        private bool _started;

        public static SecurityWrapperService Instance { get; private set; }

        public SecurityWrapperService()
        {
            // The last service constructed becomes Instance. An earlier one keeps its own device
            // and subscription.
            Instance = this;
            _device = new DalviRelDevice(new SWExternalInterface(), new DefaultSWLogger(), new DefaultInternetVerifier());
            // Subscribed once, for the lifetime of the service.
            _device.ShotMeasured += OnShotMeasured;
        }

        public bool IsConnected { get { return _device.IsConnected; } }
        public bool IsLicenseChecked { get { return _device.IsLicenseChecked; } }
        public float BoxBatteryPercent { get { return _device.BatteryPercent; } }
        public bool BatteryIsCharging { get { return _device.IsCharging; } }
        public bool IsBoxForcedInAPMode { get { return _device.IsForcedInAPMode; } }
        public bool IsLefty { get { return _device.IsLefty; } }
        public int TotalShotsTaken { get { return _device.TotalShotsTaken; } }
        public string Esn { get { return _device.Esn; } }
        public MMSData MMSData { get { return _device.MMSData; } }

        public void OnEnable()
        {
            // Connects only after Start has run, so an OnEnable that comes before Start does not
            // connect twice.
            if (_started)
                _device.Connect();
        }

        public void Start()
        {
            _started = true;
            _device.Connect();
        }

        public void Update()
        {
            _device.Update();
        }

        public void OnDisable()
        {
            _device.Disconnect();
        }

        public void OnApplicationPause(bool pauseStatus)
        {
            // A pause disarms the box. Resuming does not re-arm it here.
            if (pauseStatus)
                _device.Disarm();
        }

        public void ArmBox() { _device.Arm(); }
        public void DisarmBox() { _device.Disarm(); }
        public void ForceDirectConnect() { _device.ForceAPMode(true); }
        public void ForceNetworkConnect() { _device.ForceAPMode(false); }
        public void SetHandedness(bool isLefty) { _device.SetHandedness(isLefty); }
        public void UpdateMMS() { _device.UpdateMMS(); }
        public void SetShotModeNormal() { _device.SetShotMode(false); }
        public void SetShotModePutting() { _device.SetShotMode(true); }
        public void AddEsnToCache(string esn) { _device.AddEsnToCache(esn); }

        public void MakeTestShot(RIPESpeedParamsType speed, RIPESpinParamsType spin, RIPEFlightParamsType flight)
        {
            _device.MakeTestShot(speed, spin, flight);
        }

        /// <summary>
        /// The device counts back spin negative; the app shows it positive. Total spin and spin axis
        /// follow from back and side spin.
        /// </summary>
        private void OnShotMeasured(RIPESpeedParamsType speed, RIPESpinParamsType spin, RIPEFlightParamsType flight)
        {
            // The device counts back spin negative, so -3000 rpm becomes 3000.
            float backSpin = -spin.backSpin;
            // Speed is divided by 0.44704, so 40 m/s becomes about 89.5 mph. With back spin 3000
            // and side spin 500, total spin is about 3041 and the spin axis is about 9.5 degrees,
            // signed like the side spin. esnShotId is the device count when the shot is reported,
            // and OnFlightWasDeleted matches on it. The club is the one current at that moment. A
            // shot with zero speed is still launched, marked invalid.
            var flightData = new TFlightData
            {
                esnShotId = _device.TotalShotsTaken,
                timeOfHit = Time.time,
                dateOfHit = DateTime.Now,
                isValid = speed.totalSpeed > 0f,
                isLefty = _device.IsLefty,
                IsFlightDataComplete = true,
                ClubInfo = CGameManager.instance.GetCurrentClub(),
                totalSpeedMPH = speed.totalSpeed / MetresPerSecondPerMph,
                launchAngle = speed.launchAngle,
                horizontalAngle = speed.horizontalAngle,
                side = speed.horizontalAngle,
                backSpin = backSpin,
                sideSpin = spin.sideSpin,
                totalSpin = Mathf.Sqrt(backSpin * backSpin + spin.sideSpin * spin.sideSpin),
                spinAxis = Mathf.Atan2(spin.sideSpin, backSpin) * Mathf.Rad2Deg
            };
            CSimulationManager.instance.LaunchBall(flightData);
        }
    }
}
