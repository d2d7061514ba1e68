/*
 * Panel that shows an activity's type, date and player, takes a player name and notes typed in
 * uppercase, and exports grouped shots as CSV or PDF. A slider acts as the format switch and its
 * value is kept in PlayerPrefs across runs. Show or ShowCurrentActivity fills and opens the panel;
 * StartExport sends the fields' current texts to the exporter and runs a timed progress bar that
 * then hides the panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShotsHistoryExportView : MonoBehaviour
{
	private const string IsCsvKey = "IsCsvEnabled";

	[SerializeField]
	private Text _activityType;
	[SerializeField]
	private Text _activityDate;
	[SerializeField]
	private InputField _playerNameInput;
	[SerializeField]
	private InputField _notesInput;
	[SerializeField]
	private Slider _exportTypeToggle;
	[SerializeField]
	private Slider _exportProgress;

	private bool _isCsvEnabled;
	private System.Collections.Generic.List<SessionDataSort> _sessionDataSort;

	private void Awake()
	{
		// The first trigger on the slider's EventTrigger flips it: any value under 1 becomes 1
		// (CSV), otherwise 0 (PDF).
		_exportTypeToggle.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers[0].callback.AddListener((arg0) =>
		{
			_exportTypeToggle.value = _exportTypeToggle.value < 1.0f ? 1.0f : 0.0f;
			ExportTypeToggleChanged();
		});
		// With no saved value the slider starts at 0, so PDF is the default.
		_exportTypeToggle.value = PlayerPrefs.GetFloat(IsCsvKey, 0.0f);
		_isCsvEnabled = _exportTypeToggle.value >= 1.0f;
		_playerNameInput.onValidateInput += OnValidateCaps;
		_notesInput.onValidateInput += OnValidateCaps;
	}

	private void OnDestroy()
	{
		_playerNameInput.onValidateInput -= OnValidateCaps;
		_notesInput.onValidateInput -= OnValidateCaps;
	}

	public void Show(string activityType, string activityDate, string playerName, System.Collections.Generic.List<SessionDataSort> sessionDataSort)
	{
		_activityType.ResetLocalization();
		_activityType.text = activityType;
		_activityDate.text = activityDate;
		_playerNameInput.text = playerName;
		_sessionDataSort = sessionDataSort;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the view for the current activity's shots, one group per club.
	/// </summary>
	public void ShowCurrentActivity()
	{
		Data.Activity activity = SessionAndActivityManager.Instance.CurrentActivity;
		// Without an activity or a logged-in user the panel is not opened.
		if (activity == null || !LoginManager.IsUserLoggedIn)
			return;
		// Shots are grouped by ClubInfo, each group white and SwingTypes.Full.
		var groups = Data.DatabaseManager.GetHistoryShotsAsFlightData(activity.Id).GroupBy(f => f.ClubInfo).Select(shots =>
		{
			var group = new SessionDataSort(shots.Key, Color.white, SwingTypes.Full, null);
			group.shots.AddRange(shots);
			return group;
		}).ToList();
		Show(CGameManager.instance.currentGameType.ToString().ToUpper(), activity.StartDate.ToString("MM/dd/yyyy HH:mm"), activity.User.NickName.ToUpper(), groups);
	}

	public void StartExport()
	{
		UpdateProgress(0.5f);
		StartCoroutine(ExportProgressBarUpdate());

		if (_isCsvEnabled)
		{
			new ShotsHistoryCsvExport().Export(_activityType.text, _activityDate.text, _playerNameInput.text, _notesInput.text, _sessionDataSort);
		}
		else
		{
			// PDF export runs as a coroutine on an object of its own, which this view's hiding does
			// not stop and which goes when the export is done, while CSV export finishes within this
			// call.
			var host = new GameObject().AddComponent<CoroutinesTool>();
			host.StartCoroutine(ExportPdf());

			System.Collections.IEnumerator ExportPdf()
			{
				yield return new ShotsHistoryPdfExportController().ExportShotsHistory(_activityType.text, _activityDate.text,
					_playerNameInput.text, _notesInput.text, _sessionDataSort);
				Destroy(host.gameObject);
			}
		}
	}

	private char OnValidateCaps(string input, int charIndex, char addedChar)
	{
		// Every typed character is uppercased, whatever its position.
		return char.ToUpper(addedChar);
	}

	private void ExportTypeToggleChanged()
	{
		_isCsvEnabled = _exportTypeToggle.value >= 1.0f;

		// Saving the raw slider value lets the next Awake restore the chosen format.
		PlayerPrefs.SetFloat(IsCsvKey, _exportTypeToggle.value);
	}

	private System.Collections.IEnumerator ExportProgressBarUpdate()
	{
		// The bar goes from 0.5 to full after 0.5 s, empties after another second, and the panel
		// hides 0.1 s later, about 1.6 s in all.
		yield return new WaitForSeconds(0.5f);

		UpdateProgress(1.0f);

		yield return new WaitForSeconds(1f);

		_exportProgress.value = 0;

		yield return new WaitForSeconds(0.1f);

		// Deactivating stops every coroutine started on this behaviour; the PDF export runs elsewhere.
		gameObject.SetActive(false);
	}

	private void UpdateProgress(float progress)
	{
		_exportProgress.value = progress;
	}
}
