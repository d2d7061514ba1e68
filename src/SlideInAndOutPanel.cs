/*
 * Keeps shown panels in one static list so all can be hidden at once, passing each show and hide
 * to an attached IShowable.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlideInAndOutPanel : MonoBehaviour
{
	private static readonly List<SlideInAndOutPanel> _activePanels = new List<SlideInAndOutPanel>();

	private IShowable _showable;

	public static void HideAll()
	{
		while (_activePanels.Count > 0)
		{
			// The loop ends only because Hide removes this panel from the list.
			_activePanels[_activePanels.Count - 1].Hide();
		}
	}

	private void Awake()
	{
		_showable = (IShowable)GetComponent(typeof(IShowable));
	}

	private void OnDestroy()
	{
		// Keeps destroyed panels out of the shared list so HideAll never calls them.
		_activePanels.Remove(this);
	}

	public void Show()
	{
		// A panel already shown stays in the list once.
		if (!_activePanels.Contains(this))
			_activePanels.Add(this);
		if (_showable != null)
		{
			_showable.Show();
		}
	}

	public void Hide()
	{
		_activePanels.Remove(this);
		if (_showable != null)
		{
			_showable.Hide();
		}
	}
}
