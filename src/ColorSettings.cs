/*
 * Asset holding the selectable profile palette, plus a fixed colour built from 0–255 channel
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class ColorSettings : ScriptableObject
{
    public const int ColorsCount = 12;
    public static readonly Color OfflineColor = new Color(251f / 255f, 139f / 255f, 134f / 255f);
    public List<Color> ProfileColors = new List<Color>();
}
