/*
 * Binds one club's results row to a Toggle: Setup shows the club's colour, localized name and
 * average total or carry distance, while Reset hides them behind an N/A label and disables the
 * toggle. Toggle changes reach OnToggled together with the bound point setup, only while one is
 * bound.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BagMappingResultsClubView: MonoBehaviour
{
	[SerializeField]
	private Image _clubColorSprite;
	[SerializeField]
	private Text _clubNameLabel;
	[SerializeField]
	private Text _avgDistanceLabel;
	[SerializeField]
	private Text _naLabel;

	private BagMappingPointSetup _pointSetup;
	private Toggle _toggle;

	public Action<bool, BagMappingPointSetup> OnToggled;

	#region MonoBehaviour
	private void Awake()
	{
		_toggle = GetComponent<Toggle>();
		_toggle.onValueChanged.AddListener(OnToggleChanged);
	}

	private void OnDestroy()
	{
		_toggle.onValueChanged.RemoveListener(OnToggleChanged);
	}
	
	#endregion

	#region Public
	public void Setup(BagMappingPointSetup setup, Color clubColor, bool isTotal)
	{
		_pointSetup = setup;

		_clubColorSprite.gameObject.SetActive(true);
		_avgDistanceLabel.gameObject.SetActive(true);
		_naLabel.gameObject.SetActive(false);
		_clubNameLabel.gameObject.SetActive(true);

		_clubNameLabel.text = Club.GetLocalizedClubName(setup.ClubInfo.ClubName);
		// Reading AvgTotal or AvgCarry calculates the point if its cache is stale; F0 shows no
		// decimals.
		_avgDistanceLabel.text = string.Format("{0:F0} {1}",
			isTotal ? setup.AvgTotal : setup.AvgCarry,
			UnitsConverter.CurrentDistanceUnitsShort);

		_clubColorSprite.color = clubColor;

		GetComponent<Toggle>().interactable = true;
	}

	public void Reset()
	{
		_clubColorSprite.gameObject.SetActive(false);
		_avgDistanceLabel.gameObject.SetActive(false);
		_naLabel.gameObject.SetActive(true);
		_clubNameLabel.gameObject.SetActive(false);

		_pointSetup = null;

		GetComponent<Toggle>().interactable = false;

		// Turning the toggle off can fire OnToggleChanged, but _pointSetup is already null, so
		// OnToggled is not raised; _toggle is null if Awake has not run.
		if (_toggle != null)
		{
			_toggle.isOn = false;
		}
	}
	#endregion

	#region Local Methods
	private void OnToggleChanged(bool isOn)
	{
		if (OnToggled != null && _pointSetup != null)
		{
			OnToggled(_toggle.isOn, _pointSetup);
		}
	}
	#endregion
}
