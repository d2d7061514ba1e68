/*
 * Hides the placeholder while the input field is selected and shows it on deselect only if the
 * text is empty. Start runs the deselect logic with null event data to set the initial state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldFocusModifier : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	[SerializeField] private InputField _input;
	[SerializeField] private GameObject _placeholder;
	
	private void Start()
	{
		OnDeselect(null);
	}

	public void OnSelect(BaseEventData eventData)
	{
		_placeholder.SetActive(false);
	}

	public void OnDeselect(BaseEventData eventData)
	{
		_placeholder.SetActive(string.IsNullOrEmpty(_input.text));
	}
	
	public void ResetInputField()
	{
		_input.text   = string.Empty;
		// The text was just cleared, so the placeholder is shown without checking it.
		_placeholder.SetActive(true);
	}
}
