using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wedge Matrix's setup: a club for each slot (chosen among the wedges; a slot left undefined is
/// skipped), the swings played with each club (a slot whose toggle is off is skipped), shots per
/// swing, best shots kept, handedness and carry or total. Start sends them to the game: the first
/// time as the setup, later as an update.
/// </summary>
public class WedgeMatrixSetupView : MonoBehaviour
{
    private const string PathToPrefab = "Prefabs/WedgeMatrix/WedgeMatrixSetupView";

    [SerializeField] private ClubSelectionDropdown[] _clubDropdowns;
    [SerializeField] private SwingSelectionDropdown[] _swingDropdowns;
    [SerializeField] private Toggle[] _swingToggles;
    [SerializeField] private Slider _shotsPerPointSlider;
    [SerializeField] private Slider _bestShotsSlider;
    [SerializeField] private Toggle _leftyToggle;
    [SerializeField] private Toggle _totalToggle;
    [SerializeField] private Button _startButton;

    private IWedgeMatrixGameType _game;

    public static WedgeMatrixSetupView Create()
    {
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            throw new Exception($"There is no prefab for path: {PathToPrefab}");
        }

        var uiCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
        return Instantiate(prefab, uiCanvas.transform).GetComponent<WedgeMatrixSetupView>();
    }

    private void Awake()
    {
        _startButton.onClick.AddListener(OnStartClick);
    }

    public void Init(IWedgeMatrixGameType game, WedgeMatrixSetupPreset preset)
    {
        _game = game;
        for (var i = 0; i < _clubDropdowns.Length; i++)
        {
            _clubDropdowns[i].OnClubSelected(i < preset.Clubs.Count ? Club.ClubInfoList.Find(club => club.UniqueId == preset.Clubs[i]) : Club.UndefinedClubInfo);
        }

        for (var i = 0; i < _swingDropdowns.Length; i++)
        {
            _swingToggles[i].isOn = i < preset.SwingTypeList.Count;
            if (_swingToggles[i].isOn)
            {
                _swingDropdowns[i].OnSwingSelected(preset.SwingTypeList[i]);
            }
        }

        _shotsPerPointSlider.value = preset.ShotsPerPoint;
        _bestShotsSlider.value = preset.BestShotsSelected;
        _leftyToggle.isOn = preset.IsLefty;
        _totalToggle.isOn = preset.IsTotal;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    private void OnStartClick()
    {
        // A swing chosen twice is played once.
        var swings = Enumerable.Range(0, _swingDropdowns.Length).Where(i => _swingToggles[i].isOn && _swingDropdowns[i].SwingType.HasValue)
            .Select(i => _swingDropdowns[i].SwingType.Value).Distinct().ToList();
        var points = _clubDropdowns.Where(dropdown => dropdown.ClubInfo.ClubOrder != ClubOrder.Undefined)
            .Select(dropdown => new WedgeMatrixPointSetup(dropdown.ClubInfo, swings)).ToList();
        if (points.Count == 0 || swings.Count == 0)
        {
            // A club or swing chosen in any dropdown takes the markers of its kind away.
            foreach (var dropdown in _clubDropdowns)
            {
                dropdown.ShowError(points.Count == 0);
            }

            foreach (var dropdown in _swingDropdowns)
            {
                dropdown.ShowError(swings.Count == 0);
            }

            return;
        }

        if (_game.PointSetups == null)
        {
            _game.SetupCompleted((int)_shotsPerPointSlider.value, (int)_bestShotsSlider.value, _leftyToggle.isOn, _totalToggle.isOn, points);
        }
        else
        {
            _game.SetupUpdated(points, _leftyToggle.isOn, _totalToggle.isOn);
        }
    }
}
