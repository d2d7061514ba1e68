/*
 * Shows which club and shot of a bag-mapping run is current. It exposes the replay and delete
 * buttons' click events so callers can attach handlers directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BagMappingPointInfoView : MonoBehaviour
{
	[SerializeField]
	private Text _pointInfoLine;

	[SerializeField]
	private Text _shotNumberLine;

	[SerializeField]
	private Button _replayButton;

	[SerializeField]
	private Button _deleteButton;

	private const string PathToPrefab = "Prefabs/BagMapping/BMTargetInfo";

	/// <summary>
	/// Returns the button's own event, so listeners added through it stay on the button.
	/// </summary>
	public UnityEvent OnReplayButtonClick => _replayButton.onClick;

	public UnityEvent OnDeleteButtonClick => _deleteButton.onClick;

	public static BagMappingPointInfoView Create()
	{
		GameObject prefab = Resources.Load<GameObject>(PathToPrefab);
		if (prefab == null)
		{
			throw new Exception($"Error during loading {PathToPrefab}");
		}
		// Parented under the object tagged MainCanvas; a missing component is returned as null
		// rather than thrown.
		Transform parent = GameObject.FindGameObjectWithTag("MainCanvas").transform;
		return Instantiate(prefab, parent).GetComponent<BagMappingPointInfoView>();
	}

	public void ShowButtons(bool show)
	{
		_replayButton.gameObject.SetActive(show);
		_deleteButton.gameObject.SetActive(show);
	}

	public void UpdateInfo(int currentPointNumber, int maxPointsNumber, int shotNumber, int maxShots, string clubName)
	{
		// The integers go straight into the localized format, with the club name localized first.
		_pointInfoLine.SetLocalizedTextFormat("BagMapping_ClubOf", currentPointNumber, maxPointsNumber, Club.GetLocalizedClubName(clubName));
		_shotNumberLine.SetLocalizedTextFormat("BagMapping_ShotOf", shotNumber, maxShots);
	}
}
