using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "upgrade required" note shown at a refused button for some seconds; null keys show the
/// default title and message.
/// </summary>
[Serializable]
public class UpgradeRequiredWindowData
{
    public GameObject Root;
    public Text Title;
    public Text Message;

    private float _hideAt;

    public void Show(GameObject anchor, string titleKey, string messageKey, float seconds)
    {
        Title.text = LocalizationManager.GetLocalizedString(titleKey ?? "Upgrade_Title");
        Message.text = LocalizationManager.GetLocalizedString(messageKey ?? "Upgrade_Message");
        Root.transform.position = anchor.transform.position;
        _hideAt = Time.time + seconds;
        Root.SetActive(true);
    }

    public void Update()
    {
        if (Root.activeSelf && Time.time >= _hideAt)
            Root.SetActive(false);
    }
}
