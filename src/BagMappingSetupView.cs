using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bag Mapping's setup: a club for each slot (a slot left at "N/A" is skipped), shots per club,
/// best shots kept, intended gap, gap tolerance and handedness. Start sends them to the game: the
/// first time as the setup, later as an update of the clubs. A point's slot is blocked once its
/// shots are under way.
/// </summary>
public class BagMappingSetupView : MonoBehaviour
{
    private const string PathToPrefab = "Prefabs/BagMapping/BagMappingSetupView";

    [SerializeField] private Dropdown[] _clubDropdowns;
    [SerializeField] private Slider _shotsPerClubSlider;
    [SerializeField] private Slider _bestShotsSlider;
    [SerializeField] private Slider _intendedGapSlider;
    [SerializeField] private Slider _gapToleranceSlider;
    [SerializeField] private Toggle _leftyToggle;
    [SerializeField] private Button _startButton;

    private IBagMappingGameType _game;
    private BagMappingSetupPreset _preset;

    public static BagMappingSetupView Create()
    {
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            throw new Exception($"There is no prefab for path: {PathToPrefab}");
        }

        var uiCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
        return Instantiate(prefab, uiCanvas.transform).GetComponent<BagMappingSetupView>();
    }

    private void Awake()
    {
        var clubNames = new List<string> { LocalizationManager.GetLocalizedString("Practice_NA") };
        clubNames.AddRange(Club.ClubInfoList.Select(club => Club.GetLocalizedClubName(club.ClubName)));
        foreach (var dropdown in _clubDropdowns)
        {
            dropdown.AddOptions(clubNames);
        }

        _startButton.onClick.AddListener(OnStartClick);
    }

    /// <summary>
    /// Shows the preset's settings, the default ones for none (a player who never set up).
    /// </summary>
    public void Init(IBagMappingGameType game, BagMappingSetupPreset preset)
    {
        _game = game;
        _preset = preset = preset ?? BagMappingSetupPreset.GetDefault();

        for (var i = 0; i < _clubDropdowns.Length; i++)
        {
            _clubDropdowns[i].value = i < preset.Clubs.Count ? Club.ClubInfoList.FindIndex(club => club.UniqueId == preset.Clubs[i]) + 1 : 0;
        }

        _shotsPerClubSlider.value = preset.ShotsPerPoint;
        _bestShotsSlider.value = preset.BestShotsSelected;
        _intendedGapSlider.value = preset.IntendedGap;
        _gapToleranceSlider.value = preset.GapTolerance;
        _leftyToggle.isOn = preset.IsLefty;
    }

    public void Deinit()
    {
        foreach (var dropdown in _clubDropdowns)
        {
            dropdown.interactable = true;
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Blocks or frees the slot of the point with this index.
    /// </summary>
    public void BlockTarget(int pointIndex, bool block)
    {
        _clubDropdowns[ChosenSlots()[pointIndex]].interactable = !block;
    }

    /// <summary>
    /// A preset with the settings this view was opened with takes that preset's name.
    /// </summary>
    public void SetNameForPreset(BagMappingSetupPreset preset)
    {
        if (_preset != null && _preset.Equals(preset))
        {
            preset.PresetName = _preset.PresetName;
        }
    }

    private List<int> ChosenSlots()
    {
        return Enumerable.Range(0, _clubDropdowns.Length).Where(i => _clubDropdowns[i].value > 0).ToList();
    }

    private void OnStartClick()
    {
        var points = ChosenSlots().Select(i => new BagMappingPointSetup(Club.ClubInfoList[_clubDropdowns[i].value - 1])).ToList();
        if (points.Count == 0)
        {
            return;
        }

        if (_game.PointSetups == null)
        {
            _game.SetupCompleted((int)_shotsPerClubSlider.value, (int)_bestShotsSlider.value, _intendedGapSlider.value,
                _gapToleranceSlider.value, _leftyToggle.isOn, points);
        }
        else
        {
            _game.SetupUpdated(points, _leftyToggle.isOn);
        }
    }
}
