using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a Text showing the localized string of its key, formatted with its arguments.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    [SerializeField] private string _key;
    private object[] _args;

    private void OnEnable()
    {
        Apply();
    }

    /// <summary>
    /// A null key keeps the current one.
    /// </summary>
    public void UpdateLocalization(string key)
    {
        UpdateLocalizationFormat(key);
    }

    public void UpdateLocalizationFormat(string key, params object[] args)
    {
        _key = key ?? _key;
        _args = args;
        Apply();
    }

    /// <summary>
    /// Stops localizing, so text set directly afterwards stays.
    /// </summary>
    public void ResetLocalization()
    {
        _key = null;
        _args = null;
    }

    private void Apply()
    {
        if (string.IsNullOrEmpty(_key))
            return;
        string text = LocalizationManager.GetLocalizedString(_key);
        GetComponent<Text>().text = _args == null || _args.Length == 0 ? text : string.Format(text, _args);
    }
}
