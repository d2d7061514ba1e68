/*
 * Drives a multi-page challenge setup dialog that starts with a player-select panel, adds pages
 * for single-player, multiplayer or event play, and stores the chosen settings in fields that
 * other code reads through the getters. Create instantiates the prefab under the main canvas.
 * InitialSetUp shows the header for the current rule type and builds the three panel lists. One of
 * the Do*GameOptions methods then fixes the mode and turns the first page. NextPage and
 * PreviousPage share one iterator over whichever list the mode selects, and OnStartGameBtnClick
 * copies the settings container's values into the fields and later raises isReadyForGameStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using Data.Event;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Modified;
using System.Linq;

public class ChallengeOptions : MonoBehaviour {

    /// <summary>
    /// Path relative to a Resources folder, as Resources.Load expects; Create logs an error and
    /// returns null if no prefab is found there.
    /// </summary>
    const string PathToPrefab = "Prefabs/Challenge/ChallengeSettings";
    const int MaxPlayersNumber = 6;

    /// <summary>
    /// Set by the Do*GameOptions methods; it decides which panel list NextPage and PreviousPage
    /// walk.
    /// </summary>
    GAME_TYPE _gameType;

    List<GameObject> _panelListSP;
    List<GameObject> _panelListMP;
    List<GameObject> _panelListEvent;
    /// <summary>
    /// Index into the active panel list, shared by all three lists. It starts at 0, the
    /// player-select panel that heads each list, and the move helpers clamp it to that list's
    /// bounds.
    /// </summary>
    int _panelListIterator;

    [SerializeField]
    GameObject _playerSelectPanel;

    /// <summary>
    /// MULTIPLAYER GAME START PANELS
    /// </summary>
    [SerializeField]
    GameObject _numPlayersPanel;
    [SerializeField]
    GameObject _handnessPanel;

    [SerializeField]
    GameObject _eventNamePanel;

    /// <summary>
    /// The single-player containers are read by SetUpGame only in single-player mode; the Multi
    /// containers serve both multiplayer and event games.
    /// </summary>
    [SerializeField]
    ChallengeSettingsContainer _closestToPinSetting;
    [SerializeField]
    ChallengeSettingsContainer _longDriveSettings;
    [SerializeField]
    ChallengeSettingsContainer _targetPracticeSettings;
    [SerializeField]
    ChallengeSettingsContainer _closestToPinSettingMulti;
    [SerializeField]
    ChallengeSettingsContainer _longDriveSettingsMulti;
    [SerializeField]
    ChallengeSettingsContainer _targetPracticeSettingsMulti;

    [SerializeField]
    InputField _inputFieldEventName;

    [SerializeField]
    Toggle _toggleEventEmail;

    [SerializeField]
    GameObject _closestToPinHeader;
    [SerializeField]
    GameObject _longDriveHeader;
    [SerializeField]
    GameObject _targetPracticeHeader;

    /// <summary>
    /// Parallel to the switches: entry i of both arrays belongs to player i, so both arrays need at
    /// least as many entries as the largest player list.
    /// </summary>
    [SerializeField]
    Text[] _handednessPlayerNames;
    [SerializeField]
    CustomSwitch[] _customHandednessSwitches;

    [SerializeField]
    CommonChallengeButtonsState _commonBtnsState;
    [SerializeField]
    GameObject _anchors;

    [SerializeField] ChallengePlayersSelectionView _playerSelection;

    /// <summary>
    /// Private variables used for setting Challenge Game State
    /// </summary>

    private TargetPracticeGameType.TARGET_DIFFICULTY _targetDifficulty;
    /// <summary>
    /// These defaults stay in effect until SetUpGame runs. Long drive never writes the yard
    /// distance, so 150 stays for that mode unless an earlier setup on this instance changed it.
    /// </summary>
    private int _yardsToPin = 150;

    private int _numberOfRounds = 3;

    private LongDriveGameType.LONGDRIVE_DIFFICULTY _longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY;

    private List<ChallengePlayer> _challengePlayers;

    /// <summary>
    /// GetTurnOrderType and GetScoringMode map these flags to enums: true gives CONSECUTIVE and
    /// TopScore, and false gives ROUND_ROBIN and Cumulative.
    /// </summary>
    private bool _isShotOrderConsecutive;
    private bool _isScoringModeTopScore;

    private void Awake()
    {
        // Re-checks the event name whenever editing ends and enables or disables Next to match.
        // NextPage checks the name only once, when the page is reached.
        _inputFieldEventName.onEndEdit.AddListener( EndEditInputField );
    }

    /// <summary>
    /// Returns null instead of throwing when the prefab or a MainCanvas-tagged object is missing,
    /// so callers must check the result. On success the caller must still call InitialSetUp before
    /// any page navigation.
    /// </summary>
    public static ChallengeOptions Create()
    {
        // load prefab Resources/Prefabs/Challenge/ChallengeSettings
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            Debug.LogError( $"There is no prefab on path: {PathToPrefab}" );
            return null;
        }

        // finds main canvas
        var canvasGO = GameObject.FindGameObjectWithTag( "MainCanvas" );
        if (canvasGO == null)
        {
            Debug.LogError( "UIOptions.Create(): canvas wasn't found on the scene." );
            return null;
        }

        // creates ChallengeOptions GameObject, set parent transform and find ChallengeOptions component
        var ui = Instantiate( prefab, canvasGO.transform );
        return ui.GetComponent<ChallengeOptions>();
    }

    public void InitialSetUp()
    {
        _targetPracticeHeader.gameObject.SetActive( false );
        _closestToPinHeader.gameObject.SetActive( false );
        _longDriveHeader.gameObject.SetActive( false );

        // Exactly one header is shown for a matching rule type; a rule type outside these three
        // leaves all headers hidden.
        switch (CGameManager.instance.currentGameType)
        {
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                _targetPracticeHeader.gameObject.SetActive( true );
                break;
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                _closestToPinHeader.gameObject.SetActive( true );
                break;
            case CGameManager.GAME_RULES_TYPE.LongDrive:
                _longDriveHeader.gameObject.SetActive( true );
                break;
        }

        // Must run before any Do*GameOptions call, because those methods turn pages through the
        // lists built here.
        SetUpPanelList();
    }

    /// <summary>
    /// Set by the Wait coroutine after a SetUp* method runs, not during OnStartGameBtnClick itself;
    /// nothing here sets it back to false.
    /// </summary>
    public bool isReadyForGameStart { get; private set; }

    public List<ChallengePlayer> Players
    {
        // Null until a Do*GameOptions call assigns it, or for multiplayer until the player-count
        // page is left. Event games hold an empty list.
        get { return _challengePlayers; }
    }

    public LongDriveGameType.LONGDRIVE_DIFFICULTY GetDifficultyLongDrive()
    {
        return _longDriveDifficulty;
    }

    public TargetPracticeGameType.TARGET_DIFFICULTY GetDifficultyTarget()
    {
        return _targetDifficulty;
    }

    public int GetYardsToPin()
    {
        return _yardsToPin;
    }

    public int GetNumberOfRounds()
    {
        return _numberOfRounds;
    }

    public TurnOrderTypes GetTurnOrderType()
    {
        return _isShotOrderConsecutive ? TurnOrderTypes.CONSECUTIVE : TurnOrderTypes.ROUND_ROBIN;
    }

    public ChallengeScoringModes GetScoringMode()
    {
        return _isScoringModeTopScore ? ChallengeScoringModes.TopScore : ChallengeScoringModes.Cumulative;
    }

    public string GetEventName()
    {
        return _inputFieldEventName.text;
    }

    public bool IsEventEmailRequired()
    {
        return _toggleEventEmail.isOn;
    }
    
    private void UpdatePlayerHandedness()
    {
        // Loops over players, not switches, so switches beyond the player count are ignored. A
        // player counts as lefty when their switch sits at its minValue; the setup code writes 0f
        // for lefty and 1f for righty.
        for (int playerIdx = 0; playerIdx < _challengePlayers.Count; playerIdx++)
        {
            _challengePlayers[playerIdx].IsLefty = _customHandednessSwitches[playerIdx].value == _customHandednessSwitches[playerIdx].minValue;
        }
    }

    public void ExitSession()
    {
        if (CGameManager.instance != null)
        {
            // Checks for a missing manager, which Reset does not, and passes false where Reset
            // passes true.
            CGameManager.instance.RequestShutdown(false);
        }
    }

    private void SetUpTargetPractice(int numRounds, int difficulty, int ydsToPin, bool isShotOrderConsecutive, bool isScoringModeTopScore)
    {
        _numberOfRounds = numRounds;
        _yardsToPin = ydsToPin;

        _isShotOrderConsecutive = isShotOrderConsecutive;
        _isScoringModeTopScore = isScoringModeTopScore;

        // Maps 1 to EASY, 2 to MEDIUM and 3 to HARD; any other value keeps the previous
        // difficulty.
        switch (difficulty)
        {
            case 1: _targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.EASY; break;
            case 2: _targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.MEDIUM; break;
            case 3: _targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.HARD; break;
        }

        // Hides the anchors. The coroutine then raises isReadyForGameStart when it resumes after
        // its yield, not during this call.
        _anchors.SetActive( false );
        StartCoroutine(Wait());
    }

    private void SetUpLongDrive(int numRounds, int difficulty, bool isShotOrderConsecutive, bool isScoringModeTopScore)
    {
        _numberOfRounds = numRounds;
        _isShotOrderConsecutive = isShotOrderConsecutive;
        _isScoringModeTopScore = isScoringModeTopScore;

        switch (difficulty)
        {
            case 1: _longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY; break;
            case 2: _longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.MEDIUM; break;
            case 3: _longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.HARD; break;
        }

        _anchors.SetActive( false );
        StartCoroutine(Wait());
    }

    /// <summary>
    /// Closest-to-pin has no difficulty; it takes only rounds, distance and the two mode flags.
    /// </summary>
    private void SetUpClosestToPin(int numRounds, int ydsToPin, bool isShotOrderConsecutive, bool isScoringModeTopScore)
    {
        _numberOfRounds = numRounds;
        _yardsToPin = ydsToPin;

        _isShotOrderConsecutive = isShotOrderConsecutive;
        _isScoringModeTopScore = isScoringModeTopScore;

        _anchors.SetActive( false );
        StartCoroutine( Wait() );
    }

    /// <summary>
    /// Shows the handedness panel and hides the three multiplayer settings panels without touching
    /// the iterator.
    /// </summary>
    public void SettingsToToggles()
    {
        _handnessPanel.SetActive(true);
        _closestToPinSettingMulti.gameObject.SetActive(false);
        _targetPracticeSettingsMulti.gameObject.SetActive(false);
        _longDriveSettingsMulti.gameObject.SetActive(false);
    }

    IEnumerator Wait() {
        yield return new WaitForSeconds( 0f );
        isReadyForGameStart = true;
    }

    /// <summary>
    /// The login nickname replaces the localized default name. The list is built before the first
    /// page turn; switch 0 takes the saved handedness first, so UpdatePlayerHandedness keeps it.
    /// </summary>
    public void DoSPGameOptions()
    {
        _gameType = GAME_TYPE.SINGLE_PLAYER;
        CGameManager.instance.GameType = _gameType;

        string localName = LocalizationManager.GetLocalizedString( "ChallengeCTP_Player1" );
        bool isLefty = ApplicationDataManager.instance.GetPlayerHandednessIsLefty();

        if (LoginManager.IsUserLoggedIn)
        {
            localName = $"{LoginManager.CurrentUserData.NickName}";
        }

        _challengePlayers = new List<ChallengePlayer>(new[] { new ChallengePlayer { PlayerName = localName, IsLefty = isLefty, PlayerUser = LoginManager.CurrentUserData} });
        _customHandednessSwitches[0].value = isLefty ? 0f : 1f;
        UpdatePlayerHandedness();
        NextPage();
    }

    /// <summary>
    /// Players are not set here; for multiplayer they come from the selection view when the
    /// player-count page is left.
    /// </summary>
    public void DoMPGameOptions()
    {
        _gameType = GAME_TYPE.MULTI_PLAYER;
        CGameManager.instance.GameType = _gameType;
        NextPage();
    }

    public void DoEventGameOptions()
    {
        _gameType = GAME_TYPE.EVENT;
        CGameManager.instance.GameType = _gameType;

        _challengePlayers = new List<ChallengePlayer>();

        NextPage();
    }

    public void NextPage()
    {
        // Each mode turns its own list and tells the button bar the new index and whether it is
        // the last page. Example: in single player the list is [player select, settings], so the
        // first call moves from 0 to 1 and reports last page as true.
        switch (_gameType)
        {
            case GAME_TYPE.SINGLE_PLAYER:
                MoveToNextPanel( _panelListSP );
                _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListSP.Count - 1 );
                break;
            case GAME_TYPE.MULTI_PLAYER:
                // The special handling can veto the move and leave the page and buttons unchanged,
                // for example when fewer than two players are selected.
                if (NextPanelSpecialHandlingMP())
                {
                    MoveToNextPanel( _panelListMP );
                    _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListMP.Count - 1 );
                    _commonBtnsState.SetCaption( _panelListIterator );
                }
                break;
            case GAME_TYPE.EVENT:
                MoveToNextPanel( _panelListEvent );
                _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListEvent.Count - 1 );

                // Panels are matched by GameObject name, so the event name panel needs a name
                // unique within the list. An invalid stored name keeps Next disabled until
                // EndEditInputField sees a valid one.
                if(_panelListEvent[_panelListIterator].name == _eventNamePanel.name && !Validator.IsNameValid(_inputFieldEventName.text))
                {
                    _commonBtnsState.EnableNextButton( false );
                }
                break;
        }
    }

    private void EndEditInputField( string value)
    {
        _commonBtnsState.EnableNextButton( Validator.IsNameValid( value ) );
    }

    public void PreviousPage()
    {
        switch (_gameType)
        {
            case GAME_TYPE.SINGLE_PLAYER:
                MoveToPreviousPanel( _panelListSP );
                _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListSP.Count - 1 );
                break;
            case GAME_TYPE.MULTI_PLAYER:
                // Going back never re-runs the multiplayer special handling, so the player list
                // and switch values stay as the last forward pass left them.
                MoveToPreviousPanel( _panelListMP );
                _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListMP.Count - 1 );
                _commonBtnsState.SetCaption( _panelListIterator );
                break;
            case GAME_TYPE.EVENT:
                MoveToPreviousPanel( _panelListEvent );
                _commonBtnsState.SetState( _panelListIterator, _panelListIterator == _panelListEvent.Count - 1 );
                break;
        }
    }

    /// <summary>
    /// Hides the current panel before moving and shows the target afterwards. At the last entry the
    /// index clamps, so the same panel is hidden and then shown again.
    /// </summary>
    private void MoveToNextPanel( IList<GameObject> list)
    {
        list[_panelListIterator].SetActive(false);
        ++_panelListIterator;

        if (_panelListIterator >= list.Count)
        {
            _panelListIterator = list.Count - 1;
        }

        list[_panelListIterator].SetActive(true);
    }

    /// <summary>
    /// Works like MoveToNextPanel but clamps at index 0.
    /// </summary>
    private void MoveToPreviousPanel(IList<GameObject> list)
    {
        list[_panelListIterator].SetActive( false );
        --_panelListIterator;

        if (_panelListIterator < 0)
        {
            _panelListIterator = 0;
        }

        list[_panelListIterator].SetActive( true );
    }

    /// <summary>
    /// Returns whether NextPage may advance. Leaving the player-count page pulls the list from the
    /// selection view and requires two or more players; leaving the handedness page commits the
    /// switch values to the players; any other page passes.
    /// </summary>
    private bool NextPanelSpecialHandlingMP()
    {
        if (_panelListMP[_panelListIterator].name == _numPlayersPanel.name)
        {
            _challengePlayers = _playerSelection.GetPlayerList();

            if (_challengePlayers.Count >= 2)
            {
                // Hides every switch row first so that rows left over from a larger earlier list
                // disappear, then shows one row per player.
                foreach (var handednessSwitch in _customHandednessSwitches)
                {
                    handednessSwitch.transform.parent.gameObject.SetActive( false );
                }

                for (int i = 0; i < _challengePlayers.Count; i++)
                {
                    _handednessPlayerNames[i].text = _challengePlayers[i].PlayerName;
                    _customHandednessSwitches[i].transform.parent.gameObject.SetActive( true );
                    // Preset to lefty (0f) only for players tied to a user whose settings say
                    // lefty; guests and right-handed users start at 1f.
                    _customHandednessSwitches[i].value = _challengePlayers[i].PlayerUser != null && _challengePlayers[i].PlayerUser.Settings.IsLefty ? 0f : 1f;
                }

                return true;
            }
            return false;
        }
        else if (_panelListMP[_panelListIterator].name == _handnessPanel.name)
        {
            UpdatePlayerHandedness();
            return true;
        }
            return true;
    }

    /// <summary>
    /// Empties the lists and rewinds the iterator. SetUpPanelList appends without clearing, so each
    /// call to it adds every entry again.
    /// </summary>
    private void ClearPanelList()
    {
        if (_panelListSP != null)
            _panelListSP.Clear();

        if (_panelListMP != null)
            _panelListMP.Clear();

        if (_panelListEvent != null)
            _panelListEvent.Clear();

        _panelListIterator = 0;
    }

    private void SetUpPanelList()
    {
        if(_panelListSP == null)
            _panelListSP = new List<GameObject>();
        if(_panelListMP == null)
            _panelListMP = new List<GameObject>();
        if (_panelListEvent == null)
            _panelListEvent = new List<GameObject>();


        // Every list starts with the player-select panel, so index 0 is the same page in all
        // modes. Multiplayer adds player-count and handedness pages, event adds the name page, and
        // each list ends with the rule type's settings panel.
        _panelListSP.Add(_playerSelectPanel);

        _panelListMP.Add(_playerSelectPanel);
        _panelListMP.Add(_numPlayersPanel);
        _panelListMP.Add(_handnessPanel);

        _panelListEvent.Add(_playerSelectPanel);
        _panelListEvent.Add(_eventNamePanel);

        switch (CGameManager.instance.currentGameType)
        {
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                _panelListSP.Add( _targetPracticeSettings.gameObject );
                _panelListMP.Add( _targetPracticeSettingsMulti.gameObject );
                _panelListEvent.Add( _targetPracticeSettingsMulti.gameObject );
                break;

            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                _panelListSP.Add( _closestToPinSetting.gameObject );
                _panelListMP.Add( _closestToPinSettingMulti.gameObject );
                _panelListEvent.Add( _closestToPinSettingMulti.gameObject );
                break;

            case CGameManager.GAME_RULES_TYPE.LongDrive:
                _panelListSP.Add( _longDriveSettings.gameObject );
                _panelListMP.Add( _longDriveSettingsMulti.gameObject );
                _panelListEvent.Add( _longDriveSettingsMulti.gameObject );
                break;
        }
    }

    public void Reset()
    {
        CGameManager.instance.RequestShutdown(true);
    }

    public void OnStartGameBtnClick()
    {
        SetUpGame(_gameType);
    }

    private void SetUpGame(GAME_TYPE gameType)
    {
        // The rule type here comes from CGameSelectManager.GameSelected, while the headers and
        // panel lists use CGameManager's currentGameType.
        ChallengeSettingsContainer chSettings = null;
        var isMPGame = gameType == GAME_TYPE.MULTI_PLAYER;
        var isEventGame = gameType == GAME_TYPE.EVENT;

        switch (CGameSelectManager.GameSelected)
        {
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                // Multiplayer and event games read the Multi containers, which are the settings
                // panels their lists showed.
                chSettings = (isMPGame || isEventGame) ? _closestToPinSettingMulti : _closestToPinSetting;
                SetUpClosestToPin(chSettings.GetRoundsNumber(),
                                  GetYardsToPin(chSettings), chSettings.IsShotOrderConsecutive(), chSettings.IsScoringModeTopScore());
                break;
            case CGameManager.GAME_RULES_TYPE.LongDrive:
                chSettings = (isMPGame || isEventGame) ? _longDriveSettingsMulti : _longDriveSettings;
                SetUpLongDrive(chSettings.GetRoundsNumber(),
                               chSettings.GetDifficulty(), chSettings.IsShotOrderConsecutive(), chSettings.IsScoringModeTopScore());
                break;
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                chSettings = (isMPGame || isEventGame) ? _targetPracticeSettingsMulti : _targetPracticeSettings;
                SetUpTargetPractice(chSettings.GetRoundsNumber(),
                                    chSettings.GetDifficulty(), GetYardsToPin(chSettings), chSettings.IsShotOrderConsecutive(), chSettings.IsScoringModeTopScore());
                break;
        }
        
        // Set App setting of handness for SingleGame when left handness enabled in challenge setting
        if (!isMPGame && !isEventGame)
        {
            // The handedness comes from the settings container, not from the player list.
            CGameManager.instance.UiHolder.GameSettings.UpdateHandnessValue(chSettings.IsPlayerLefty());
        }
    }

    private int GetYardsToPin(ChallengeSettingsContainer settings)
    {
        // Converts the container's distance to yards when metric units are on and uses it
        // unchanged otherwise, then rounds. Mathf.RoundToInt sends halves to the even integer, so
        // 150.5 becomes 150 and 151.5 becomes 152.
        return Mathf.RoundToInt( UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.ConvertToYards( settings.GetDistance() ) : settings.GetDistance() );
    }
}
