using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs delegates repeatedly, each at its own interval in seconds, from the frame loop.
/// </summary>
public class Scheduler : MonoBehaviour
{
    private class Entry
    {
        public Action Action;
        public float Interval;
        public float Due;
    }

    private static Scheduler _instance;
    private readonly List<Entry> _entries = new List<Entry>();

    public static Scheduler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Scheduler").AddComponent<Scheduler>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The action first runs after the interval, then after each interval; returns its index.
    /// </summary>
    public int AddDelegate(Action action, float seconds)
    {
        _entries.Add(new Entry { Action = action, Interval = seconds, Due = Time.time + seconds });
        return _entries.Count - 1;
    }

    /// <summary>
    /// The delegate at the index runs at the next frame, then at its interval again.
    /// </summary>
    public void SetSchedulerIndexToImmediate(int index)
    {
        _entries[index].Due = Time.time;
    }

    private void Update()
    {
        foreach (var entry in _entries.ToArray())
        {
            if (Time.time < entry.Due)
                continue;
            entry.Due = Time.time + entry.Interval;
            entry.Action();
        }
    }
}
