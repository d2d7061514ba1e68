using System;
using DalviRelWrapper.DalviRelSW;
using UnityEngine;

/// <summary>
/// The evaluation-period window: the licence's header and warning; a click on the background
/// closes it once the given seconds have passed.
/// </summary>
[Serializable]
public class EvaluationPeriodWindowData
{
    public EvaluationPeriodWindowUI Ui;

    private float _closableAt;
    private bool _signedOn;

    public void Show(MMSLicense license, float seconds)
    {
        if (!_signedOn)
        {
            Ui.BackgroundButton.onClick.AddListener(OnBackgroundClick);
            _signedOn = true;
        }
        Ui.Header.text = license.Header;
        Ui.WarningText.text = license.Body;
        _closableAt = Time.time + seconds;
        Ui.Root.SetActive(true);
    }

    private void OnBackgroundClick()
    {
        if (Time.time >= _closableAt)
            Ui.Root.SetActive(false);
    }
}
