/*
 * Collects the settings for a challenge from switches, a distance slider and a group of difficulty
 * toggles, and keeps each choice in a private field that the public getters return. OnEnable
 * resets rounds to the default, subscribes to every control and seeds each field from saved player
 * data, the game manager's current game type and rules, or the control's own value. OnDisable
 * removes each of those subscriptions, so enabling the object again does not leave duplicate
 * handlers. Each switch is read as two positions: a value below 0.5 selects the first option,
 * anything else the second.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeSettingsContainer : MonoBehaviour
{

    /// <summary>
    /// Rounds used when the rounds switch is in its lower position; also the value set at the start
    /// of every OnEnable.
    /// </summary>
    private const int DefRoundsNumber = 3;

    /// <summary>
    /// Rounds used when the rounds switch is in its upper position.
    /// </summary>
    private const int MaxRoundsNumber = 6;

    [SerializeField]
    private CustomSwitch _roundsNumberSwitch;

    [SerializeField]
    private CustomSwitch _playerHandednessSwitch;

    [SerializeField]
    private CustomSwitch _shotOrderSwitch;

    [SerializeField]
    private CustomSwitch _scoringModeSwitch;

    [SerializeField]
    private DistanceSlider _distanceSlider;

    [SerializeField]
    private CustomDifficultyToggle[] _difficultyTogglesArray;

    [SerializeField]
    private ShotOrderSelectionView _shotOrderSelectionView;

    /// <summary>
    /// Holds the Difficulty of the selected toggle, counted from 1; stays at its last value if no
    /// toggles are assigned.
    /// </summary>
    private int _difficulty;

    private int _roundsNumber;

    private bool _isConsecutiveShotOrder;

    private bool _isTopScoreMode;

    private int _distance;

    private bool _isLefty;

    private ToggleGroup _difficultyTogglesGroup;

    private void OnEnable()
    {
        _roundsNumber = DefRoundsNumber;
        if (_distanceSlider != null)
        {
            _distance = _distanceSlider.CurrentDistance;
            // Subscribed on every enable and removed again in OnDisable.
            _distanceSlider.OnDistanceChangedEvent += OnDistanceChangedEventHandler;
        }

        if (_roundsNumberSwitch != null)
        {
            _roundsNumberSwitch.onValueChanged.AddListener(OnRoundsNumberChangedEventHandler);
            // Called directly so the field matches the switch's current position, not only later
            // changes. For example, a value of 0.3 gives 3 rounds and 0.7 gives 6.
            OnRoundsNumberChangedEventHandler(_roundsNumberSwitch.value);
        }

        if (_playerHandednessSwitch != null)
        {
            _playerHandednessSwitch.onValueChanged.AddListener(OnPlayerHandednessChangedEventHandler);
            _isLefty = ApplicationDataManager.instance.GetPlayerHandednessIsLefty();
            // Lefty maps to position 0, which the handler reads back as lefty because 0 is below
            // 0.5.
            _playerHandednessSwitch.value = _isLefty ? 0 : 1;
        }

        if (_shotOrderSwitch != null)
        {
            _shotOrderSwitch.onValueChanged.AddListener(OnShotOrderChangedEventHandler);
            GAME_TYPE gameType = CGameManager.instance.GameType;

            // Event games start on position 0, the consecutive order.
            _shotOrderSwitch.value = gameType == GAME_TYPE.EVENT ? 0 : 1;

            if (_shotOrderSelectionView != null)
            {
                // In event games the shot order selection view is not interactable.
                _shotOrderSelectionView.SetInteractable(!(gameType == GAME_TYPE.EVENT));
            }
        }

        if (_scoringModeSwitch != null)
        {
            _scoringModeSwitch.onValueChanged.AddListener(OnScoringModeChangedEventHandler);

            // Any rule set other than Bullseye selects position 0, the Top Score mode.
            _scoringModeSwitch.value = CGameManager.instance.currentGameType !=
                                       CGameManager.GAME_RULES_TYPE.Bullseye
                ? 0
                : 1;
        }

        if (_difficultyTogglesArray.Length > 0)
        {
            // The group is taken from the first toggle, so all toggles are expected to share it
            // for the selection handler to find the active one.
            _difficultyTogglesGroup = _difficultyTogglesArray[0].group;
            InitializeToggles();
        }

        if (_scoringModeSwitch != null)
        {
            // The value is read back after it was assigned above, so the field matches the switch
            // whether or not the assignment raised onValueChanged.
            _isTopScoreMode = _scoringModeSwitch.value <= 0.5f;
        }

        if (_shotOrderSwitch != null)
        {
            _isConsecutiveShotOrder = _shotOrderSwitch.value <= 0.5f;
        }
    }

    private void OnDisable()
    {
        if (_distanceSlider != null)
            _distanceSlider.OnDistanceChangedEvent -= OnDistanceChangedEventHandler;
        if (_roundsNumberSwitch != null)
            _roundsNumberSwitch.onValueChanged.RemoveListener(OnRoundsNumberChangedEventHandler);
        if (_playerHandednessSwitch != null)
            _playerHandednessSwitch.onValueChanged.RemoveListener(OnPlayerHandednessChangedEventHandler);
        if (_shotOrderSwitch != null)
            _shotOrderSwitch.onValueChanged.RemoveListener(OnShotOrderChangedEventHandler);
        if (_scoringModeSwitch != null)
            _scoringModeSwitch.onValueChanged.RemoveListener(OnScoringModeChangedEventHandler);
        // Removes the handlers that InitializeToggles adds on each enable.
        foreach (CustomDifficultyToggle difficultyToggle in _difficultyTogglesArray)
            difficultyToggle.OnToggleValueChangedEvent -= OnDifficultyToggleValueChangedEventHandler;
    }

    private void OnDistanceChangedEventHandler(int newDistance)
    {
        _distance = newDistance;
    }

    private void OnRoundsNumberChangedEventHandler(float val)
    {
        _roundsNumber = val < 0.5f ? DefRoundsNumber : MaxRoundsNumber;
    }

    private void OnPlayerHandednessChangedEventHandler(float val)
    {
        _isLefty = val < 0.5f;
    }

    private void OnShotOrderChangedEventHandler(float val)
    {
        _isConsecutiveShotOrder = val < 0.5f;
    }

    private void OnScoringModeChangedEventHandler(float val)
    {
        _isTopScoreMode = val < 0.5f;
    }

    private void InitializeToggles()
    {
        for (int i = 0; i < _difficultyTogglesArray.Length; i++)
        {
            CustomDifficultyToggle difficultyToggle = _difficultyTogglesArray[i];
            // Difficulties follow array order: index 0 is difficulty 1, index 2 is difficulty 3.
            difficultyToggle.Difficulty = i + 1;

            // The first toggle is switched on each time the object is enabled, so difficulty
            // restarts at 1.
            if (i == 0)
            {
                difficultyToggle.isOn = true;
                _difficulty = difficultyToggle.Difficulty;
            }

            difficultyToggle.OnToggleValueChangedEvent += OnDifficultyToggleValueChangedEventHandler;
        }
    }

    private void OnDifficultyToggleValueChangedEventHandler()
    {
        if (_difficultyTogglesGroup == null)
        {
            Debug.LogError("DifficultyToggleGroup is null");
        }
        else
        {
            // Only the first active toggle is used; if none is active or it is not a
            // CustomDifficultyToggle, the previous difficulty is kept.
            Toggle selectedToggle = _difficultyTogglesGroup.ActiveToggles().FirstOrDefault();

            if (selectedToggle != null)
            {
                var selectedDifficultyToggle = selectedToggle as CustomDifficultyToggle;

                if (selectedDifficultyToggle != null)
                {
                    _difficulty = selectedDifficultyToggle.Difficulty;
                }
            }
        }
    }

    public int GetDistance()
    {
        return _distance;
    }

    public int GetDifficulty()
    {
        return _difficulty;
    }

    public int GetRoundsNumber()
    {
        return _roundsNumber;
    }

    public bool IsPlayerLefty()
    {
        return _isLefty;
    }

    /// <summary>
    /// If true then shot order consecutive else shot order arbitrary
    /// </summary>
    public bool IsShotOrderConsecutive()
    {
        return _isConsecutiveShotOrder;
    }

    /// <summary>
    /// If true then scoring mode is Top Score else scoring mode is Bullseye
    /// </summary>
    public bool IsScoringModeTopScore()
    {
        return _isTopScoreMode;
    }
}
