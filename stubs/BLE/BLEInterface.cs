// Stand-in for the BLE swing-sensor plug-in (BLEInterface, BLEValue): a plain sensor that connects on
// Init (ready on the next frame) and, while connected, reports a swing with the values Swing is given.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One value the sensor read, keyed by its characteristic's GUID (angles in radians, speeds in m/s).</summary>
public struct BLEValue
{
    public string guid;
    public float val;
}

public static class BLEInterface
{
    static List<BLEValue> _values = new List<BLEValue>();
    static long _swingTime;
    static bool _connected;

    public static event Action<bool, string> OnReadyStatus;
    public static event Action<long> OnSwingDetected;

    public static void Init()
    {
        _connected = true;
        EngineHost.After(0f, () => { if (_connected) OnReadyStatus?.Invoke(true, null); });
    }

    public static void Deinit() { _connected = false; }

    public static void ReadValues(Action<List<BLEValue>> callback) => callback(new List<BLEValue>(_values));

    /// <summary>A swing the sensor measured: reported when connected, its values read on request.</summary>
    public static void Swing(params BLEValue[] values)
    {
        if (!_connected) return;
        _values = new List<BLEValue>(values);
        OnSwingDetected?.Invoke(++_swingTime);
    }
}
