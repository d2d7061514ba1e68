using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skills Assessment's setup: a distance (in the shown units) and a club for each target (a target
/// whose distance is left empty is skipped), shots per target, best shots kept and handedness.
/// Start sends them to the game: the first time as the setup, later as an update of the targets;
/// with no target it marks the club dropdowns.
/// </summary>
public class SkillsAssessmentSetupView : MonoBehaviour
{
    private const string PathToPrefab = "Prefabs/SkillsAssessment/SkillsAssessmentSetupView";

    [SerializeField] private InputField[] _distanceInputs;
    [SerializeField] private ClubSelectionDropdown[] _clubDropdowns;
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
        _startButton.onClick.AddListener(OnStartClick);
    }

    /// <summary>
    /// Shows the preset's settings; a club not in the catalogue shows as undefined.
    /// </summary>
    public void Init(ISkillsAssessmentGameType game, SkillsAssessmentSetupPreset preset)
    {
        _game = game;

        for (var i = 0; i < _distanceInputs.Length; i++)
        {
            var isTarget = i < preset.Distances.Count;
            _distanceInputs[i].text = isTarget ? Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(preset.Distances[i])).ToString() : string.Empty;
            var club = Club.ClubInfoList.Find(info => isTarget && info.UniqueId == preset.Clubs[i]);
            _clubDropdowns[i].OnClubSelected(club.Equals(default(ClubInfo)) ? Club.UndefinedClubInfo : club);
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
                targets.Add(new SkillAssessmentTargetSetup(UnitsConverter.Instance.ConvertToYards(distance), _clubDropdowns[i].ClubInfo));
            }
        }

        if (targets.Count == 0)
        {
            foreach (var dropdown in _clubDropdowns)
            {
                dropdown.ShowError(true);
            }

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
