using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skills Assessment's setup: a distance (in the shown units) and a club for each target (a target
/// whose distance is left empty is skipped), shots per target, best shots kept and handedness.
/// Start sends them to the game: the first time as the setup, later as an update of the targets.
/// </summary>
public class SkillsAssessmentSetupView : MonoBehaviour
{
    private const string PathToPrefab = "Prefabs/SkillsAssessment/SkillsAssessmentSetupView";

    [SerializeField] private InputField[] _distanceInputs;
    [SerializeField] private Dropdown[] _clubDropdowns;
    [SerializeField] private Slider _shotsPerTargetSlider;
    [SerializeField] private Slider _bestShotsSlider;
    [SerializeField] private Toggle _leftyToggle;
    [SerializeField] private Button _startButton;

    private ISkillsAssessmentGameType _game;

    public static SkillsAssessmentSetupView Create()
    {
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            throw new Exception($"There is no prefab for path: {PathToPrefab}");
        }

        var uiCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
        return Instantiate(prefab, uiCanvas.transform).GetComponent<SkillsAssessmentSetupView>();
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
    /// Shows the preset's settings; a club not in the catalogue shows as "N/A".
    /// </summary>
    public void Init(ISkillsAssessmentGameType game, SkillsAssessmentSetupPreset preset)
    {
        _game = game;

        for (var i = 0; i < _distanceInputs.Length; i++)
        {
            var isTarget = i < preset.Distances.Count;
            _distanceInputs[i].text = isTarget ? Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(preset.Distances[i])).ToString() : string.Empty;
            _clubDropdowns[i].value = isTarget ? Club.ClubInfoList.FindIndex(club => club.UniqueId == preset.Clubs[i]) + 1 : 0;
        }

        _shotsPerTargetSlider.value = preset.ShotsPerTarget;
        _bestShotsSlider.value = preset.BestShotsSelected;
        _leftyToggle.isOn = preset.IsLefty;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    private void OnStartClick()
    {
        var targets = new List<SkillAssessmentTargetSetup>();
        for (var i = 0; i < _distanceInputs.Length; i++)
        {
            if (float.TryParse(_distanceInputs[i].text, out float distance) && distance > 0)
            {
                var club = _clubDropdowns[i].value > 0 ? Club.ClubInfoList[_clubDropdowns[i].value - 1] : Club.UndefinedClubInfo;
                targets.Add(new SkillAssessmentTargetSetup(UnitsConverter.Instance.ConvertToYards(distance), club));
            }
        }

        if (targets.Count == 0)
        {
            return;
        }

        if (_game.TargetSetups == null)
        {
            _game.SetupCompleted((int)_shotsPerTargetSlider.value, (int)_bestShotsSlider.value, _leftyToggle.isOn, targets);
        }
        else
        {
            _game.SetupUpdated(targets, _leftyToggle.isOn);
        }
    }
}
