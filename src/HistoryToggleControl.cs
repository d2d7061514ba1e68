/*
 * Shows one of two labels to match the Toggle's isOn. OnToggled runs once in Start and again
 * whenever it is called, fetching the Toggle on first use.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class HistoryToggleControl : MonoBehaviour
{
	private Toggle _toggle;
	
	[SerializeField] private Text _activeText;
	[SerializeField] private Text _notActiveText;
	
	private void Start()
	{
		OnToggled();
	}

	public void OnToggled()
	{
		if (_toggle == null)
			_toggle = GetComponent<Toggle>();
		
		_activeText.gameObject.SetActive(_toggle.isOn);
		_notActiveText.gameObject.SetActive(!_toggle.isOn);
	}
}
