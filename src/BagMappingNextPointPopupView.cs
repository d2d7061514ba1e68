/*
 * Shows a popup announcing the next club with its number, name and image, plus a ten-second
 * countdown. Create instantiates it under the main canvas, and Show stores the controller, fills
 * the labels and restarts the countdown. Each button, and the countdown's expiry, hides the popup
 * and then calls one controller action, so Show must run before any click.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BagMappingNextPointPopupView : MonoBehaviour
{
	[SerializeField]
	private Text _numberOfPointLabel;

	[SerializeField]
	private Text _clubHeader;

	[SerializeField]
	private Text _clubNameLabel;

	[SerializeField]
	private Text _timerLabel;

	[SerializeField]
	private Image _clubImage;

	[SerializeField]
	private Button _proceedButton;

	[SerializeField]
	private Button _redoPrevPointButton;

	[SerializeField]
	private Button _returnToPrevShotButton;

	public const string PathToPrefab = "Prefabs/BagMapping/BagMappingNextClubPopup";

	private const int DefaultTimeInterval = 10;

	private IGameImprovementGameType _controller;

	/// <summary>
	/// Start runs on the first enable, so the listeners are added once per instance.
	/// </summary>
	private void Start()
	{
		_proceedButton.onClick.AddListener(OnProceedButtonClick);
		_redoPrevPointButton.onClick.AddListener(OnRedoPrevTargetButtonClick);
		_returnToPrevShotButton.onClick.AddListener(OnReturnToPrevShotButtonClick);
	}

	public static BagMappingNextPointPopupView Create()
	{
		GameObject prefab = Resources.Load<GameObject>(PathToPrefab);
		if (prefab == null)
		{
			// Fails loudly when the prefab is missing or lacks this component.
			throw new Exception("There is no prefab for path: " + PathToPrefab);
		}
		GameObject canvas = GameObject.FindGameObjectWithTag("MainCanvas");
		BagMappingNextPointPopupView popup = Instantiate(prefab, canvas.transform).GetComponent<BagMappingNextPointPopupView>();
		if (popup == null)
		{
			throw new Exception("BagMappingNextPointPopupView not attached to created GameObject");
		}
		return popup;
	}

	public void Show(IGameImprovementGameType controller, BagMappingPointSetup setup, int pointNumber, int maxPoints)
	{
		_controller = controller;
		// Stops a countdown from an earlier Show so two timers never run at once.
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
		}
		_clubHeader.SetLocalizedTextFormat("BagMapping_NextUp", pointNumber.ToString(), maxPoints.ToString());
		_numberOfPointLabel.SetLocalizedTextFormat("BagMapping_Club", pointNumber.ToString());
		_clubNameLabel.text = Club.GetLocalizedClubName(setup.ClubInfo.ClubName);
		_clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(setup.ClubInfo.ClubName));
		// Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
		// object.
		gameObject.SetActive(true);
		StartCoroutine(StartTimer());
	}

	public void Hide()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	private void OnProceedButtonClick()
	{
		Hide();
		// Hide runs first so the countdown stops before the controller acts.
		_controller.NextPoint();
	}

	private void OnRedoPrevTargetButtonClick()
	{
		Hide();
		_controller.RedoPoint();
	}

	private void OnReturnToPrevShotButtonClick()
	{
		Hide();
		_controller.RedoShot();
	}

	private IEnumerator StartTimer()
	{
		float startTime = Time.time;
		float timePassed = 0f;
		while (timePassed < DefaultTimeInterval)
		{
			timePassed = Time.time - startTime;
			// Remaining seconds are shown with no decimals, so 3.6 seconds left reads :4.
			// Time.time is scaled time, so the countdown follows Time.timeScale.
			_timerLabel.text = $":{DefaultTimeInterval - timePassed:F0}";
			yield return null;
		}
		// Proceeds automatically only if the popup is still shown; Hide also stops this coroutine.
		if (gameObject.activeInHierarchy)
		{
			OnProceedButtonClick();
		}
	}
}
