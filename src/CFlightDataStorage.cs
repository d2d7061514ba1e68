using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The session's flights in the order they were hit.
/// </summary>
public class CFlightDataStorage : MonoBehaviour
{
    public static CFlightDataStorage instance;

    public Action<TFlightData> OnFlightWasDeleted;

    private readonly List<TFlightData> _flights = new List<TFlightData>();
    private bool _isLastFlightOk;

    public int ShotsCount { get { return _flights.Count; } }

    /// <summary>
    /// True when the last flight stored was valid and has not been deleted since.
    /// </summary>
    public bool IsLastFlightOk { get { return _isLastFlightOk; } }

    private void Awake()
    {
        instance = this;
    }

    public void AddFlight(TFlightData flight)
    {
        _flights.Add(flight);
        _isLastFlightOk = flight.isValid;
    }

    public TFlightData GetMostRecentFlight()
    {
        return _flights.Count == 0 ? null : _flights[_flights.Count - 1];
    }

    public List<TFlightData> GetFlights()
    {
        return new List<TFlightData>(_flights);
    }

    public TFlightData GetFlightData(int index)
    {
        return index >= 0 && index < _flights.Count ? _flights[index] : null;
    }

    /// <summary>
    /// Removes the flight hit at timeOfHit and announces it; nothing happens when there is none.
    /// </summary>
    public void DeleteFlight(float timeOfHit)
    {
        TFlightData flight = _flights.FirstOrDefault(f => f.timeOfHit == timeOfHit);
        if (flight == null)
            return;
        _flights.Remove(flight);
        _isLastFlightOk = false;
        OnFlightWasDeleted?.Invoke(flight);
    }

    public float GetAVGTotalDistance()
    {
        return _flights.Count == 0 ? 0f : _flights.Average(f => f.carry + f.roll);
    }

    public float GetAVGTotalCarry()
    {
        return _flights.Count == 0 ? 0f : _flights.Average(f => f.carry);
    }
}
