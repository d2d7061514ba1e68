/*
 * Holds references, assigned in the Inspector, for a small evaluation-period window. It has no
 * behavior of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class EvaluationPeriodWindowUI : MonoBehaviour
{
    public GameObject Root;
    public Button BackgroundButton;
    public Text Header;
    public Text WarningText;
    public Transform Origin;

    public Button RegisterDeviceButton;
}
