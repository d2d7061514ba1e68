/*
 * Store of named presets: add, look up, update or remove presets by name.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISetupPresetsCollection<T>
{
    IEnumerable<T> Presets { get; }

    void AddPreset(T preset);

    T GetPreset(string name);

    void UpdatePreset(T preset);

    void RemovePreset(string name);
}
