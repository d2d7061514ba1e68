/*
 * Owns the game-field ellipse views, one per added data set. Each view's colour index is its
 * position in the list, so data must be added in club order. Visibility follows the settings flag
 * when a view is created and whenever Show is called, and Reset destroys every view.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFieldEllipses : MonoBehaviour
{
	#region Fields

	private readonly List<GameFieldEllipseView> _dispersionEllipses = new List<GameFieldEllipseView>();

    #endregion
    #region Properties

    private GameSettings _settings => CGameManager.instance.UiHolder.GameSettings;

    #endregion

    #region Public Methods

    public void Show(bool show)
	{
		foreach (var dispersion in _dispersionEllipses)
		{
			dispersion.gameObject.SetActive(show);
		}
	}

	public void AddNewEllipse(ShotsDispersionData data)
	{
		_dispersionEllipses.Add(GameFieldEllipseView.Create(_dispersionEllipses.Count, data));
		// A new view starts shown or hidden to match the current setting, but it keeps zero scale
		// until it is drawn.
		_dispersionEllipses[_dispersionEllipses.Count - 1].gameObject.SetActive(_settings.DispersionCirclesEnabled);
	}

	public void DrawDispersionEllipse(int index)
	{
		// Indices past the end are ignored.
		if (index + 1 > _dispersionEllipses.Count)
		{
			return;
		}

		_dispersionEllipses[index].DrawEllipse(_settings.IsDispersionDistanceTotal);
	}

	/// <summary>
	/// Destroying the objects and clearing the list makes the next added ellipse take index 0
	/// again.
	/// </summary>
	public void Reset()
	{
		foreach (var dispersion in _dispersionEllipses)
		{
			Destroy(dispersion.gameObject);
		}
		_dispersionEllipses.Clear();
	}

    #endregion
}
