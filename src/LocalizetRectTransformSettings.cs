/*
 * Serializable pair of minimum and maximum anchors tied to a localization, plus an IsCorrect flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct LocalizetRectTransformSettings
{
    public bool IsCorrect;
    public Vector2 AnchorMin;
    public Vector2 AnchorMax;
    public LocalizationManager.Localization Localization;
}
