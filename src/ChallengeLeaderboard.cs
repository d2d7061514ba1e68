/*
 * Builds and drives the challenge results screen in one of three variants (single player,
 * multiplayer or event), chosen by game type. Create loads the prefab under the main canvas and
 * wires the buttons. SetUp stores the round count, entry count, rules, score card and scoring
 * mode, then installs a nested state object whose methods call back into this class's private
 * methods to build shot cells and rank rows. PopulateLeaderboard ranks the score card and fills
 * the rows, and ShowEndLeaderboard and DisplayScreen show them. ShowLeaderboardFor rebuilds a
 * score card from the database for a past activity. The row lists persist across calls: they grow
 * and are reset, but rows are never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeLeaderboard : MonoBehaviour
{
    /// <summary>
    /// Path relative to a Resources folder, loaded by Create through Resources.Load.
    /// </summary>
    private const string PrefabPath = "Prefabs/Challenge/ChallengeResults";
    private const string HeaderSP = "ChallengesMisc_FinalResults";
    private const string TotalHeader = "TOTAL";
    /// <summary>
    /// Row limit passed to both database top-score queries, so at most this many history rows are
    /// requested.
    /// </summary>
    private const int TopEntriesMaxCount = 8;
    /// <summary>
    /// Top offset of the records panel while the multiplayer list is shown without the winner line.
    /// ShowEndLeaderboardMP sets it back to 0 when the winner text appears.
    /// </summary>
    private const int RecordsTopAnchorMP = 185;
    [SerializeField] private Animator _animator;
    [SerializeField] private ShotItemView _shotItemMaster;
    [SerializeField] private RankItemView _rankItemMaster;
    [SerializeField] private Text _mainHeaderSPTxt;
    [SerializeField] private Text _scoringModeHeader;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private GameObject _panelSP;
    [SerializeField] private GameObject _panelMP;
    [SerializeField] private GameObject _panelEvent;
    [SerializeField] private Text _winnerPlayerTxt;
    [SerializeField] private RectTransform _recordsPanel;

    [Header("Event Mode")]
    [SerializeField] private Text _eventHeader;
    [SerializeField] private Text _eventCountPlayersText;
    [SerializeField] private InputField _eventPlayerNameInput;
    [SerializeField] private InputField _eventPlayerEmailInput;
    [SerializeField] private CustomSwitch _eventPlayerHandness;
    [SerializeField] private Button _startNewEventPlayer;
    [SerializeField] private RankItemView _eventScrollItemView;
    [SerializeField] private GameObject _blockingPanel;
    [SerializeField] private GameObject _emailError;
    [SerializeField] private Text _eventDistanceHeaderText;
    [Header("Export Event")]
    [SerializeField] private Button _exportButton;
    /// <summary>
    /// Rank, name and score strings for the PDF export. DoPopulateLeaderboardEvent rebuilds them
    /// together with the event rows, so the export matches the screen.
    /// </summary>
    private readonly List<EventLeaderboardItem> _eventLeaderboardItems = new List<EventLeaderboardItem>();

    private string _eventName;
    /// <summary>
    /// Set only by ShowLeaderboardFor. For a live game it stays 0 and is passed to the export as
    /// is.
    /// </summary>
    private int _historyActivityId;
    /// <summary>
    /// Copied from enableEmail in EventGame.SetUp. When true, OnStartEventPlayer refuses to add a
    /// player without a valid email.
    /// </summary>
    private bool _emailIsUsed;

    /// <summary>
    /// Number of shot cells InitShots creates, one per round.
    /// </summary>
    private int _roundsNumber;
    /// <summary>
    /// Number of rank rows built for multiplayer and live single player. The row-building loops
    /// make one extra clone for the header, which is never stored in _rankItemsList.
    /// </summary>
    private int _dataEntries;

    /// <summary>
    /// SetUp replaces this default through CurrentGameState.Create, which is also what sets its
    /// Leaderboard field. Until then, only GameType of this instance is meaningful.
    /// </summary>
    private CurrentGameState _currentGameState = new SingleplayerGame();

    private ChallengeScoringModes _scoringMode;
    private CGameManager.GAME_RULES_TYPE _rulesType = CGameManager.GAME_RULES_TYPE.ClosestToPin;

    private List<ShotItemView> _shotItemsList;
    private List<RankItemView> _rankItemsList;
    /// <summary>
    /// Single-player history rows from the database. Null until CreateTopEightList first runs,
    /// which DisplayScreen checks before showing the top eight.
    /// </summary>
    private List<ScoreListObject> _topEightScoresList;

    /// <summary>
    /// Best score of the shown player. SetTopEight compares it with each database row to highlight
    /// the player's own entry, and MarkBestScore uses it to mark shot cells.
    /// </summary>
    private float _bestScore;
    /// <summary>
    /// Start time of a historical challenge. The array overload of SetTopEight uses it in place of
    /// the score card's date when matching rows to the player.
    /// </summary>
    private DateTime _bestShotDate;
    private IList<float> _scoreList;
    private CGameScoreCard _scoreCard;

    public bool IsActive
    {
        // activeInHierarchy is false whenever any parent is inactive, even if this object itself
        // is active.
        get { return gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Returns null after logging when no object is tagged MainCanvas or the prefab is missing.
    /// With parentIsCanvas the instance goes directly under the canvas; otherwise it goes under the
    /// GameUIHolder found below the canvas. Init leaves the instance hidden, so the caller still
    /// has to call SetUp and then show it.
    /// </summary>
    public static ChallengeLeaderboard Create(bool parentIsCanvas = false)
    {
        ChallengeLeaderboard challengeLeaderboard = null;

        GameObject canvasGameObject = GameObject.FindGameObjectWithTag("MainCanvas");
        if (canvasGameObject == null)
        {
            Debug.LogError("Main canvas wasn't found.");
            return null;
        }

        GameObject challengeLeaderboardPrefab = Resources.Load<GameObject>(PrefabPath);
        if (challengeLeaderboardPrefab == null)
        {
            Debug.LogError("Prefab is null");
            return null;
        }

        // Init logic
        GameUIHolder gameUiHolder = canvasGameObject.GetComponentInChildren<GameUIHolder>();
        GameObject instantiatedChallengeLeaderboard = Instantiate(challengeLeaderboardPrefab,
            parentIsCanvas ? canvasGameObject.transform : gameUiHolder.transform);
        if (instantiatedChallengeLeaderboard != null)
            challengeLeaderboard = instantiatedChallengeLeaderboard.GetComponent<ChallengeLeaderboard>();

        if (challengeLeaderboard != null)
        {
            challengeLeaderboard.Init();
        }

        return challengeLeaderboard;
    }

    private void Init()
    {
        // Starts hidden. DisplayScreen, ShowEndLeaderboard or ShowLeaderboardFor activate it
        // later.
        gameObject.SetActive(false);

        // Default close behaviour for live games. ShowLeaderboardFor removes this listener and
        // destroys the object on close instead.
        _closeBtn.onClick.AddListener(OnCloseBtnClickedHandler);

        // With value 1, the test value <= 0.5f in OnStartEventPlayer gives left-handed, so the
        // switch starts on that side.
        _eventPlayerHandness.value = 1;
        _startNewEventPlayer.onClick.AddListener(OnStartEventPlayer);
        _eventPlayerNameInput.onValueChanged.AddListener(OnEventPlayerNameChanged);
        _eventPlayerEmailInput.onValueChanged.AddListener(OnEventPlayerEmailChange);
        _exportButton.onClick.AddListener(ExportEventLeaderboard);
    }

    private void ExportEventLeaderboard()
    {
        // Stays disabled while the export coroutine runs. The callback passed with the data turns
        // it back on when the export invokes it.
        _exportButton.interactable = false;
        // Title is the event name, the localized challenge name and the localized challenge word,
        // joined by spaces. An empty event name leaves the title starting with a space.
        var leaderboardName = _eventName + " " + GetChallengeNameByType() + " " +
                              LocalizationManager.GetLocalizedString("ChallengeCTP_Challenge");
        // GetCurrentChallengeColumnName returns a localization key, which is turned into text
        // here.
        var currentChallengeColumnName =
            LocalizationManager.GetLocalizedString(GetCurrentChallengeColumnName());
        var exportController = new EventLeaderboardPdfExportController();
        StartCoroutine(exportController.ExportEventLeaderboard(
            new EventLeaderboardData(leaderboardName, _historyActivityId, currentChallengeColumnName, DateTime.Now,
                _scoreCard.RankedPlayers.Count, _eventLeaderboardItems), () => { _exportButton.interactable = true; }));
    }

    /// <summary>
    /// Every field must be stored before the state's SetUp runs, because the state methods read
    /// _roundsNumber, _dataEntries, _scoringMode and _scoreCard. SetUp must precede
    /// PopulateLeaderboard and ShowEndLeaderboard. Calling it again appends more single-player shot
    /// cells, since InitShots never clears its list.
    /// </summary>
    public void SetUp(int entries, int rounds, float distanceToPin, CGameManager.GAME_RULES_TYPE rulesType,
        CGameScoreCard scoreCard, ChallengeScoringModes scoringMode, GAME_TYPE gameType, string eventName = "",
        bool enableEmail = false)
    {
        // Throws ArgumentException for a game type other than the three handled ones.
        _currentGameState = CurrentGameState.Create(gameType, this);
        _roundsNumber = rounds;
        _dataEntries = entries;
        _scoringMode = scoringMode;
        _rulesType = rulesType;
        _scoreCard = scoreCard;
        _eventName = eventName;
        _scoringModeHeader.SetLocalizedTextFormat("ChallengesMisc_ScoringMode",
            GetFormattedScoringMode(scoringMode));

        SetupGameTypePanels();
        _currentGameState.SetUp(distanceToPin, eventName, enableEmail);
    }

    /// <summary>
    /// Other rules types give an empty name, which leaves a gap in the event header and the export
    /// title.
    /// </summary>
    private string GetChallengeNameByType()
    {
        switch (_rulesType)
        {
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_Closest");
            case CGameManager.GAME_RULES_TYPE.LongDrive:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_LongDrive");
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_Target");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns a localization key, not display text; both callers localize it. Unknown points types
    /// give an empty key.
    /// </summary>
    private string GetCurrentChallengeColumnName()
    {
        switch (_scoreCard.pointsType)
        {
            case CGameScoreCard.POINTS_TYPE.YARDS:
                return "ChallengesMisc_Distance";
            case CGameScoreCard.POINTS_TYPE.INCHES:
                return "ChallengesMisc_PinDistance";
            case CGameScoreCard.POINTS_TYPE.POINTS:
                return "ChallengesMisc_Points";
            default:
                return string.Empty;
        }
    }

    private void SetupGameTypePanels()
    {
        // Exactly one of the three panels ends up active, matching the state installed by SetUp.
        _panelSP.SetActive(_currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER);
        _panelMP.SetActive(_currentGameState.GameType == GAME_TYPE.MULTI_PLAYER);
        _panelEvent.SetActive(_currentGameState.GameType == GAME_TYPE.EVENT);
    }

    public void ShowEndLeaderboard()
    {
        // The state fills its rows before the screen becomes visible.
        _currentGameState.ShowEndLeaderboard();
        DisplayScreen(true);
    }

    private string GetFormattedScoringMode(ChallengeScoringModes scoringMode)
    {
        switch (scoringMode)
        {
            case ChallengeScoringModes.TopScore:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_TopScore");
            case ChallengeScoringModes.Cumulative:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_Cumulative");
            default:
                // Any unknown mode falls back to the top-score label.
                return LocalizationManager.GetLocalizedString("ChallengeCTP_TopScore");
        }
    }

    /// <summary>
    /// Fills rows from _topEightScoresList in list order. A row past the end of the list, or whose
    /// highScore is negative, is reset but keeps its rank number. The highlight compares each row
    /// with the score card's CurrentDate.
    /// </summary>
    private void SetTopEight(CGameScoreCard.POINTS_TYPE pointsType)
    {
        for (int i = 0; i < _rankItemsList.Count; ++i)
        {
            _rankItemsList[i].SetRank(i + 1);
            if (i >= _topEightScoresList.Count || _topEightScoresList[i].highScore < 0)
            {
                _rankItemsList[i].Reset();
                continue;
            }

            // Shown as month/day/year, with no zero padding.
            _rankItemsList[i].SetDate(_topEightScoresList[i].date.Month + "/" + _topEightScoresList[i].date.Day +
                                      "/" + _topEightScoresList[i].date.Year);

            // Left blank when the stored distance is 0 or less. Otherwise it is converted to the
            // current units and shown with no decimals.
            var distanceToPin = _topEightScoresList[i].distanceToPin > 0
                ? string.Format("{0:F0} {1}",
                    UnitsConverter.Instance.GetDistance(_topEightScoresList[i].distanceToPin),
                    UnitsConverter.CurrentDistanceUnitsShort)
                : string.Empty;
            _rankItemsList[i].SetDistance(distanceToPin);

            var formattedScoreFromDB =
                CGameScoreCard.GetFormattedScoreWithUnits(_topEightScoresList[i].highScore, pointsType);
            // Points scores go to the points column; yards and inches go to the pin-distance
            // column.
            if (pointsType == CGameScoreCard.POINTS_TYPE.POINTS)
            {
                _rankItemsList[i].SetPoints(formattedScoreFromDB);
            }
            else
            {
                _rankItemsList[i].SetPinDistance(formattedScoreFromDB);
            }
            _rankItemsList[i].gameObject.SetActive(true);
            // A row is highlighted only when its score matches _bestScore and its date lies within
            // 10 seconds of the current date.
            _rankItemsList[i].HighlightAsBest(IsCurrentPlayerBestShot(
                _topEightScoresList[i].highScore, _bestScore, _scoreCard.CurrentDate, _topEightScoresList[i].date));
        }
    }

    /// <summary>
    /// History overload: it first clones the master row until there are as many rows as scores. The
    /// list never shrinks, so rows left over from a longer list are reset. The stored date string
    /// is displayed as is and parsed only for the highlight check.
    /// </summary>
    private void SetTopEight(ChallengeTopScore[] topScores, CGameScoreCard.POINTS_TYPE pointsType)
    {
        int countOfNewItemsRequired = topScores.Length;
        if (_rankItemsList.Count < countOfNewItemsRequired)
        {
            var countOfItemsToCreate = countOfNewItemsRequired - _rankItemsList.Count;
            for (int i = 0; i < countOfItemsToCreate; i++)
            {
                var newRankItem = _rankItemMaster.CloneItself();
                _rankItemsList.Add(newRankItem);
            }
        }

        for (int i = 0; i < _rankItemsList.Count; ++i)
        {
            _rankItemsList[i].SetRank(i + 1);

            if (i >= topScores.Length)
            {
                _rankItemsList[i].Reset();
                continue;
            }

            _rankItemsList[i].SetDate(topScores[i].Date);

            // This overload writes into the points column for every points type, with units chosen
            // by pointsType.
            _rankItemsList[i].SetPoints(
                   CGameScoreCard.GetFormattedScoreWithUnits(topScores[i].Score, pointsType));
            _rankItemsList[i].gameObject.SetActive(true);
            _rankItemsList[i].HighlightAsBest(IsCurrentPlayerBestShot(
                topScores[i].Score, _bestScore, _bestShotDate, DateTime.Parse(topScores[i].Date)));
        }
    }

    /// <summary>
    /// Example: score 12.5 and best 12.5, with dates 3 s apart, gives true; at 12 s apart it gives
    /// false. Math.Abs makes the order of the two dates irrelevant. The scores are compared with
    /// NearEquals, not ==.
    /// </summary>
    private bool IsCurrentPlayerBestShot(float score, float bestScore, DateTime currentDate, DateTime date)
    {
        var areShotsSeparatedByLess10Seconds = Math.Abs((currentDate - date).TotalSeconds) < 10;
        return bestScore.NearEquals(score, 4) && areShotsSeparatedByLess10Seconds;
    }

    public void ResetUI()
    {
        // When no rank rows were ever built this returns at once, so the state's ResetUI is
        // skipped too.
        if (_rankItemsList == null)
            return;

        foreach (RankItemView item in _rankItemsList)
        {
            item.Reset();
            item.gameObject.SetActive(false);
        }

        _currentGameState.ResetUI();
    }

    public void DisplayScreen(bool display)
    {
        DisplayScreenInternal(display);
        // Only single player has a top-eight list. It is loaded lazily the first time the screen
        // is shown, unless PopulateLeaderboard already loaded it.
        if (display && _currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER)
        {
            if (_topEightScoresList == null)
                CreateTopEightList();

            _currentGameState.ShowTopEight();
        }

        // Cleared for every live display. Only ShowLeaderboardFor sets it true, and only for
        // events.
        _animator.SetBool("IsHistory", false);
    }

    /*************************** HISTORY STUFF ***************************/

    public void PopulateLeaderboard(int entriesToDisplay, bool sortDescending, CGameScoreCard.POINTS_TYPE pointsType)
    {
        // The score card must be ranked first, because the state's populate step reads
        // RankedPlayers and per-player best scores.
        _scoreCard.CreateFinalResultsByScore(sortDescending, pointsType, _scoringMode);
        _currentGameState.PopulateLeaderboard(entriesToDisplay);
    }

    /// <summary>
    /// History entry point. The close button is rewired to destroy this object. The stored mode
    /// flag selects the builder, and a flag outside the three handled values builds nothing. The
    /// screen is shown in every case.
    /// </summary>
    public void ShowLeaderboardFor(int activityId, CGameManager.GAME_RULES_TYPE gameRulesType)
    {
        // Closest-to-pin maps to inches, Bullseye to points, and every other rules type to yards.
        var pointsType = GetPointsType(gameRulesType);

        _historyActivityId = activityId;
        _closeBtn.onClick.RemoveAllListeners();
        _closeBtn.onClick.AddListener(() => { Destroy(gameObject); });

        var gameModeFlag = DatabaseManager.GetActivityGameModeFlag(activityId);
        var activityFlag = (GameModeFlags) gameModeFlag;
        switch (activityFlag)
        {
            case GameModeFlags.Regular:
                ShowLeaderboardForCommon(activityId, gameRulesType, pointsType);
                break;
            case GameModeFlags.Event:
                ShowLeaderboardForEvent(activityId, gameRulesType, pointsType);
                break;
            case GameModeFlags.MPChallenge:
                ShowLeaderboardForMP(activityId, gameRulesType, pointsType);
                break;
        }

        DisplayScreenInternal(true);
        _animator.SetBool("IsHistory", _currentGameState.GameType == GAME_TYPE.EVENT);
    }

    /// <summary>
    /// Rebuilds a one-player score card with one round per stored shot. It then runs SetUp as
    /// single player with one entry, which creates the shot cells and the header row before they
    /// are filled here.
    /// </summary>
    private void ShowLeaderboardForCommon(int activityId, CGameManager.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeHistory(activityId,
            Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        var roundsCount = history.AllShotScores.Count;
        _bestScore = history.GetBestScore(Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        // Parsed so the history rows from the database can be matched to this run within
        // IsCurrentPlayerBestShot's 10-second window.
        _bestShotDate = DateTime.Parse(history.ChallengeStartTime);


        // Top-score mode asks the database for the rules type's own aggregate, and cumulative mode
        // asks for a sum. The last argument is true only for closest-to-pin.
        var topScores = DatabaseManager.GetChallengeTopScores(
            Activity.GetChallengesSubTypeForGameRulesType(gameRulesType),
            TopEntriesMaxCount,
            history.ScoringMode == ChallengeScoringModes.TopScore
                ? CGameManager.ConvertGameTypeToQueryAggregateFunc(gameRulesType)
                : DatabaseManager.QueryAggregateFunc.SUM,
            history.ScoringMode,
            gameRulesType == CGameManager.GAME_RULES_TYPE.ClosestToPin);
        // Rows scoring 0 or less are dropped before the rows are sized and filled.
        topScores = topScores.Where(score => score.Score > 0).ToArray();

        _scoreCard = new CGameScoreCard();
        // A single placeholder player at index 0 with empty name fields holds the stored shots.
        _scoreCard.SetUp(roundsCount, new List<PLAYER> {new PLAYER(0, string.Empty, string.Empty, false, false)}, pointsType, history.DistanceToPin);
        SetUp(1, roundsCount, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode,
            GAME_TYPE.SINGLE_PLAYER);
        // Shots are written before the best shot is marked, and both happen before the database
        // rows are filled.
        UpdateShots(history.AllShotScores, history.DistanceToPin, _bestScore, pointsType);
        MarkBestScore(pointsType, _bestScore, history.AllShotScores);
        SetTopEight(topScores, pointsType);
    }

    /// <summary>
    /// The shot count is taken from the first player's score list. Entries is passed as 0 because
    /// event rows are sized later from RankedPlayers. The controls for adding players are disabled,
    /// since a past event takes no new players.
    /// </summary>
    private void ShowLeaderboardForEvent(int activityId, CGameManager.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeEventHistory(activityId,
            Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));

        _scoreCard = new CGameScoreCard();
        var shotsCount = history.PlayersData.Values.First().Item2.Count;
        var players = history.PlayersData.Values.Select(t => t.Item1).ToList();
        _scoreCard.SetUp(shotsCount, players, pointsType, history.DistanceToPin);
        SetUp(0, shotsCount, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode,
            GAME_TYPE.EVENT, history.EventName);
        DisableEventControls(true);

        var playerIndex = 0;
        foreach (var playerData in history.PlayersData.Values)
        {
            var scores = playerData.Item2;
            for (var shotIndex = 0; shotIndex < scores.Count; shotIndex++)
            {
                var shotScore = scores[shotIndex];
                // The player index follows the dictionary's enumeration order. The players list
                // above is built in that same order, so index and player match.
                _scoreCard.AddTrackSheetScore(shotIndex, playerIndex, shotScore);
            }

            playerIndex++;
        }

        // Sorts descending except for closest-to-pin, where a smaller distance ranks higher.
        _scoreCard.CreateFinalResultsByScore(gameRulesType != CGameManager.GAME_RULES_TYPE.ClosestToPin, pointsType, history.ScoringMode);
        DoPopulateLeaderboardEvent();
    }

    /// <summary>
    /// Same rebuild as for events, but with the player count as entries. SetUp already fills the
    /// multiplayer rows from the still-empty card; ShowEndLeaderboard below rewrites them after the
    /// scores are added and ranked.
    /// </summary>
    private void ShowLeaderboardForMP(int activityId, CGameManager.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeEventHistory(activityId,
            Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));


        _scoreCard = new CGameScoreCard();
        var shotsCount = history.PlayersData.Values.First().Item2.Count;
        var players = history.PlayersData.Values.Select(t => t.Item1).ToList();
        _scoreCard.SetUp(shotsCount, players, pointsType, history.DistanceToPin);
        SetUp(players.Count, shotsCount, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode,
            GAME_TYPE.MULTI_PLAYER, history.EventName);

        var playerIndex = 0;
        foreach (var playerData in history.PlayersData.Values)
        {
            var scores = playerData.Item2;
            for (var shotIndex = 0; shotIndex < scores.Count; shotIndex++)
            {
                var shotScore = scores[shotIndex];
                _scoreCard.AddTrackSheetScore(shotIndex, playerIndex, shotScore);
            }

            playerIndex++;
        }

        _scoreCard.CreateFinalResultsByScore(gameRulesType != CGameManager.GAME_RULES_TYPE.ClosestToPin, pointsType, history.ScoringMode);

        _currentGameState.ShowEndLeaderboard();
    }

    private CGameScoreCard.POINTS_TYPE GetPointsType(CGameManager.GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                return CGameScoreCard.POINTS_TYPE.INCHES;
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                return CGameScoreCard.POINTS_TYPE.POINTS;
            default:
                return CGameScoreCard.POINTS_TYPE.YARDS;
        }
    }

    private void DisplayScreenInternal(bool show)
    {
        // Only toggles visibility; no rows are built or refreshed here.
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Appends one cell per round, plus a total cell in cumulative mode. Example: 5 rounds in
    /// cumulative mode give 6 cells, and UpdateShots later writes the total into the sixth. The
    /// list is never cleared here.
    /// </summary>
    private void InitShots(ChallengeScoringModes scoringMode)
    {
        if (_shotItemsList == null)
        {
            _shotItemsList = new List<ShotItemView>();
        }

        // Shots
        for (int i = 0; i < _roundsNumber; i++)
        {
            ShotItemView newShotItem = _shotItemMaster.CloneItself();
            newShotItem.SetShotNumber(i + 1);
            // Blank until UpdateShots writes the real score.
            newShotItem.SetScore(string.Empty, CGameScoreCard.POINTS_TYPE.INCHES);
            _shotItemsList.Add(newShotItem);
        }

        if (scoringMode == ChallengeScoringModes.Cumulative)
        {
            ShotItemView newShotItem = _shotItemMaster.CloneItself();
            newShotItem.SetShotNumber(-1, true);
            _shotItemsList.Add(newShotItem);
        }
    }

    /// <summary>
    /// The first clone (i == 0) becomes the header and is initialised but not stored. In single
    /// player the loop stops there, and the rows are created later by ShowTopEight or SetTopEight.
    /// Otherwise, with _dataEntries = 3, the loop makes 4 clones: the header plus 3 stored rows,
    /// which get no Init call.
    /// </summary>
    private void InitRankItems()
    {
        if (_rankItemsList == null)
        {
            _rankItemsList = new List<RankItemView>();
        }
        // Records
        for (int i = 0; i < _dataEntries + 1; i++)
        {
            RankItemView newRankItem = _rankItemMaster.CloneItself();
            if (i == 0)
            {
                newRankItem.Init(true, _scoreCard, _currentGameState.GameType);
                if (_currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER)
                {
                    break;
                }
            }
            else
                _rankItemsList.Add(newRankItem);
        }
    }

    private void DoPopulateLeaderboardSP()
    {
        // Player 0 is the only player in single player. Their best score is kept for MarkBestScore
        // and the top-eight highlight.
        _scoreList = _scoreCard.GetTrackSheetScores(0);
        _bestScore = _scoreCard.GetHighestScoreByPlayer(0, _scoringMode);

        UpdateShots(_scoreList, _scoreCard.DistanceToPin, _bestScore, _scoreCard.pointsType);

        // Records
        CreateTopEightList();
    }

    /// <summary>
    /// The rules type comes from CGameManager.instance, not _rulesType, so a live game manager is
    /// required. The empty list made first is replaced at once by the query result.
    /// </summary>
    private void CreateTopEightList()
    {
        _topEightScoresList = new List<ScoreListObject>();
        _topEightScoresList = DatabaseManager.GetTopScores(Activity.GetChallengesSubTypeForGameRulesType(
                CGameManager.instance.currentGameType),
            TopEntriesMaxCount,
            _scoringMode == ChallengeScoringModes.TopScore
                ? CGameManager.ConvertGameTypeToQueryAggregateFunc(CGameManager.instance.currentGameType)
                : DatabaseManager.QueryAggregateFunc.SUM,
            _scoringMode,
            CGameManager.instance.currentGameType != CGameManager.GAME_RULES_TYPE.ClosestToPin);
    }

    /// <summary>
    /// Rows are limited both by _dataEntries and by the number of rows built. A negative best score
    /// means the player has no result, so that row is reset.
    /// </summary>
    private void DoPopulateLeaderboardMP(int entriesToDisplay)
    {
        IList<PLAYER> rankedPlayers = _scoreCard.RankedPlayers;

        // Records
        for (int i = 0; i < _dataEntries; i++)
        {
            if (i >= _rankItemsList.Count)
                break;

            float highestScore =
                _scoreCard.GetHighestScoreByPlayer(rankedPlayers[i].Index, _scoringMode);
            _rankItemsList[i].SetRank(i + 1);
            if (highestScore < 0)
                _rankItemsList[i].Reset();
            else
            {
                _rankItemsList[i].SetPlayerName(rankedPlayers[i].Name);
                var formattedHighestScore =
                    CGameScoreCard.GetFormattedScoreWithUnits(highestScore, _scoreCard.pointsType);
                _rankItemsList[i].SetPinDistance(formattedHighestScore);
                _rankItemsList[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// First refreshes the player count and start button, then grows the rows to the number of
    /// ranked players, and only then writes the rows and export items in the same loop.
    /// </summary>
    private void DoPopulateLeaderboardEvent()
    {
        UpdateEventPanels();
        InitRankItemsEvent();
        var orderedPlayers = _scoreCard.RankedPlayers;

        _eventLeaderboardItems.Clear();
        for (int i = 0; i < orderedPlayers.Count; i++)
        {
            _rankItemsList[i].SetRank(i + 1);
            _rankItemsList[i].SetPlayerName(orderedPlayers[i].Name);
            var formattedHighestScore = CGameScoreCard.GetFormattedScoreWithUnits(
                _scoreCard.GetHighestScoreByPlayer(orderedPlayers[i].Index, _scoringMode), _scoreCard.pointsType);
            _rankItemsList[i].SetPinDistance(formattedHighestScore);
            _rankItemsList[i].gameObject.SetActive(true);
            _eventLeaderboardItems.Add(new EventLeaderboardItem((i + 1).ToString(), orderedPlayers[i].Name,
                formattedHighestScore));
        }

        // Export button could be interacted only if there's participants
        _exportButton.interactable = _eventLeaderboardItems.Count > 0;
    }

    private void SetMainHeaderSP(float distanceToPin)
    {
        // With a positive distance, the header becomes "<title> - <distance> <unit>", with the
        // distance converted to current units and no decimals. Otherwise only the title is shown.
        _mainHeaderSPTxt.text = distanceToPin > 0
            ? string.Format("{0} - {1:F0} {2}", LocalizationManager.GetLocalizedString(HeaderSP),
                UnitsConverter.Instance.GetDistance(distanceToPin), UnitsConverter.CurrentDistanceUnitsShort)
            : LocalizationManager.GetLocalizedString(HeaderSP);
    }
    private void UpdateShots(IList<float> scores, float distanceToPin, float bestScore, CGameScoreCard.POINTS_TYPE scoreType)
    {
        // Score i goes into shot cell i, and the divider is enabled on the cell of the last shot.
        for (int i = 0; i < scores.Count; ++i)
        {
            if (i >= scores.Count)
                break;

            _shotItemsList[i].SetScore(CGameScoreCard.GetFormattedScore(scores[i], scoreType), scoreType);
            if (i == scores.Count - 1) _shotItemsList[i].EnableRightDivider();
        }

        //For cumulative challenges the total is the last entry
        if (scoreType == CGameScoreCard.POINTS_TYPE.POINTS || _scoringMode == ChallengeScoringModes.Cumulative)
        {
            // In points scoring or cumulative mode, the last cell gets bestScore as a total,
            // marked by the final true. In cumulative mode that is the extra cell from InitShots;
            // in top-score mode with points it overwrites the last shot's cell.
            _shotItemsList[_shotItemsList.Count - 1].SetScore(
                CGameScoreCard.GetFormattedScore(bestScore, scoreType), scoreType, true);
            _shotItemsList[_shotItemsList.Count - 1].EnableRightDivider();
        }
    }

    /// <summary>
    /// Live-game overload: marks every cell whose score exactly equals _bestScore, but only in
    /// top-score mode with non-points scoring. It marks only when there is no game manager or the
    /// game is over. All other cells are unmarked. _scoreList is indexed by cell position.
    /// </summary>
    private void MarkBestScore()
    {
        for (int i = 0; i < _shotItemsList.Count; i++)
        {
            if (_scoringMode != ChallengeScoringModes.Cumulative &&
                _scoreCard.pointsType != CGameScoreCard.POINTS_TYPE.POINTS)
            {
                if (_scoreList[i].Equals(_bestScore))
                {
                    if (CGameManager.instance == null || CGameManager.instance.IsGameOver)
                    {
                        _shotItemsList[i].MarkBestShot(true);

                        continue;
                    }
                }
            }

            _shotItemsList[i].MarkBestShot(false);
        }
    }

    /// <summary>
    /// History overload: the same rule as above, using the passed scores and best score, with no
    /// game-over condition.
    /// </summary>
    private void MarkBestScore(CGameScoreCard.POINTS_TYPE pointsType, float bestScore, List<float> scores)
    {
        for (int i = 0; i < _shotItemsList.Count; i++)
        {
            if (_scoringMode != ChallengeScoringModes.Cumulative && pointsType != CGameScoreCard.POINTS_TYPE.POINTS)
            {
                if (scores[i].Equals(bestScore))
                {
                    _shotItemsList[i].MarkBestShot(true);

                    continue;
                }
            }

            _shotItemsList[i].MarkBestShot(false);
        }
    }

    private void OnCloseBtnClickedHandler()
    {
        // Once the game is over, closing ends the game through the manager. Otherwise the screen
        // is only hidden and can be shown again.
        if (CGameManager.instance != null && CGameManager.instance.IsGameOver)
        {
            CGameManager.instance.RequestExitGame();
        }
        else
        {
            DisplayScreenInternal(false);
        }
    }

    /// <summary>
    /// Hides the winner line and moves the records panel up. Rows are built only the first time and
    /// are then refilled from the current card.
    /// </summary>
    private void SetUpMpPanels()
    {
        _winnerPlayerTxt.gameObject.SetActive(false);
        _recordsPanel.offsetMax = new Vector2(0, RecordsTopAnchorMP);
        if (_rankItemsList == null || _rankItemsList.Count == 0)
            InitRankItemsMP(_dataEntries);
        DoPopulateLeaderboardMP(_dataEntries);
    }

    private void UpdateEventPanels()
    {
        // Shows the number of players on the card, then re-runs name validation so the start
        // button reflects the new player list.
        _eventCountPlayersText.text = _scoreCard.RankedPlayers.Count.ToString();
        OnEventPlayerNameChanged(_eventPlayerNameInput.text);
    }

    /// <summary>
    /// Grows the rows to the player count by cloning the event scroll item. Existing rows are
    /// reused and never removed.
    /// </summary>
    private void InitRankItemsEvent()
    {
        if (_rankItemsList == null)
        {
            _rankItemsList = new List<RankItemView>();
        }

        var players = _scoreCard.RankedPlayers;
        for (int i = 0; i < players.Count; ++i)
        {
            if (i + 1 > _rankItemsList.Count)
            {
                var newRankItem = _eventScrollItemView.CloneItself();
                newRankItem.Init(false, _scoreCard, _currentGameState.GameType);
                _rankItemsList.Add(newRankItem);
            }
        }
    }

    /// <summary>
    /// Like InitRankItems, but every stored row is initialised as a non-header row. With entries =
    /// 2 it makes 3 clones: the header plus 2 rows.
    /// </summary>
    private void InitRankItemsMP(int entries)
    {
        if (_rankItemsList == null)
        {
            _rankItemsList = new List<RankItemView>();
        }

        // Records
        for (int i = 0; i < entries + 1; i++)
        {
            if (i == 0)
            {
                RankItemView newRankItem = _rankItemMaster.CloneItself();
                newRankItem.Init(true, _scoreCard, _currentGameState.GameType);
            }
            else
            {
                RankItemView newRankItem = _rankItemMaster.CloneItself();
                newRankItem.Init(false, _scoreCard, _currentGameState.GameType);
                _rankItemsList.Add(newRankItem);
            }
        }
    }

    /// <summary>
    /// Any later player whose score exactly equals the leader's gets the T1 key, and so does row 0
    /// once row 1 ties. Example: scores 10, 10, 7 show T1, T1, 3 with the draw text. Without a tie
    /// the winner text names rank 0 in upper case. Reading orderedPlayers[0] needs at least one
    /// ranked player.
    /// </summary>
    private void ShowEndLeaderboardMP()
    {
        IList<PLAYER> orderedPlayers = _scoreCard.RankedPlayers;
        float leaderScore = _scoreCard.GetHighestScoreByPlayer(orderedPlayers[0].Index, _scoringMode);
        bool areThereEqualScores = false;

        for (int i = 0; i < _dataEntries; i++)
        {
            if (i >= _rankItemsList.Count)
                break;

            float highestScore =
                _scoreCard.GetHighestScoreByPlayer(orderedPlayers[i].Index, _scoringMode);
            if (highestScore < 0)
            {
                _rankItemsList[i].SetRank(i + 1);
                _rankItemsList[i].Reset();
                continue;
            }

            _rankItemsList[i].SetPlayerName(orderedPlayers[i].Name);

            var formattedHighestScore = CGameScoreCard.GetFormattedScoreWithUnits(highestScore, _scoreCard.pointsType);

            // Check if there are some players with the same score as a first one
            if (highestScore == leaderScore && i > 0)
            {
                if (i == 1)
                {
                    _rankItemsList[0].SetRank("ChallengesMisc_T1");
                    areThereEqualScores = true;
                }

                _rankItemsList[i].SetRank("ChallengesMisc_T1");
            }
            else
                _rankItemsList[i].SetRank(i + 1);

            _rankItemsList[i].SetPinDistance(formattedHighestScore);
            _rankItemsList[i].gameObject.SetActive(true);
        }

        if (areThereEqualScores)
            _winnerPlayerTxt.SetLocalizedText("BagMapping_Draw");
        else
            _winnerPlayerTxt.SetLocalizedTextFormat("ChallengesMisc_Winner",
                _scoreCard.RankedPlayers[0].Name.ToUpper());

        _winnerPlayerTxt.gameObject.SetActive(true);
        // Removes the RecordsTopAnchorMP offset set by SetUpMpPanels once the winner line is
        // visible.
        _recordsPanel.offsetMax = new Vector2(0, 0);
    }

    /// <summary>
    /// Formats the best score of the player at position id in the given ranking, with units from
    /// the card's points type.
    /// </summary>
    private string GetScoreByPlayerIndex(IList<PLAYER> rankedPlayers, int id)
    {
        return CGameScoreCard.GetFormattedScoreWithUnits(
            _scoreCard.GetHighestScoreByPlayer(rankedPlayers[id].Index, _scoringMode),
            _scoreCard.pointsType);
    }

    #region CurrentGameState

    /// <summary>
    /// Each subclass maps the shared calls onto the leaderboard's private methods for one game
    /// type. Being nested lets them reach those private members. The no-op methods mean a call does
    /// nothing for that type.
    /// </summary>
    private abstract class CurrentGameState
    {
        /// <summary>
        /// The leaderboard this state acts on, set by Create.
        /// </summary>
        protected ChallengeLeaderboard Leaderboard;

        public abstract GAME_TYPE GameType { get; }

        public abstract void SetUp(float distanceToPin, string eventName, bool enableEmail);
        public abstract void ShowTopEight();
        public abstract void ShowEndLeaderboard();
        public abstract void PopulateLeaderboard(int entriesToDisplay);
        public abstract void ResetUI();

        /// <summary>
        /// The object initializer sets Leaderboard, which the subclasses use in every method.
        /// </summary>
        public static CurrentGameState Create(GAME_TYPE gameType, ChallengeLeaderboard leaderboard)
        {
            switch (gameType)
            {
                case GAME_TYPE.SINGLE_PLAYER:
                    return new SingleplayerGame { Leaderboard = leaderboard };
                case GAME_TYPE.MULTI_PLAYER:
                    return new MultiplayerGame { Leaderboard = leaderboard };
                case GAME_TYPE.EVENT:
                    return new EventGame { Leaderboard = leaderboard };
                default:
                    throw new ArgumentException(string.Format("{0} not found", gameType));
            }
        }
    }

    private class SingleplayerGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.SINGLE_PLAYER; }
        }

        public override void SetUp(float distanceToPin, string eventName, bool enableEmail)
        {
            // Shot cells come first, then the header row, then the title with the distance.
            Leaderboard.InitShots(Leaderboard._scoringMode);
            Leaderboard.InitRankItems();
            Leaderboard.SetMainHeaderSP(distanceToPin);
        }

        public override void ShowEndLeaderboard()
        {
            // Fills the database rows, then marks the best shot cells.
            ShowTopEight();
            Leaderboard.MarkBestScore();
        }

        /// <summary>
        /// Grows the rows to match the database list, then fills them; both branches make the same
        /// SetTopEight call. The list must already be loaded, which DisplayScreen ensures before
        /// calling this.
        /// </summary>
        public override void ShowTopEight()
        {
            int countOfNewItemsRequired = Leaderboard._topEightScoresList.Count;
            if (Leaderboard._rankItemsList.Count < countOfNewItemsRequired)
            {
                var countOfItemsToCreate = countOfNewItemsRequired - Leaderboard._rankItemsList.Count;
                for (int i = 0; i < countOfItemsToCreate; i++)
                {
                    var newRankItem = Leaderboard._rankItemMaster.CloneItself();
                    Leaderboard._rankItemsList.Add(newRankItem);
                }

                Leaderboard.SetTopEight(Leaderboard._scoreCard.pointsType);
            }
            else
            {
                Leaderboard.SetTopEight(Leaderboard._scoreCard.pointsType);
            }
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            Leaderboard.DoPopulateLeaderboardSP();
        }

        public override void ResetUI()
        {
            foreach (ShotItemView item in Leaderboard._shotItemsList)
            {
                item.Reset();
            }
        }
    }

    private class MultiplayerGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.MULTI_PLAYER; }
        }

        public override void SetUp(float distanceToPin, string eventName, bool enableEmail)
        {
            // Builds the rows if needed and fills them from the card as it stands at SetUp time.
            Leaderboard.SetUpMpPanels();
        }

        public override void ShowEndLeaderboard()
        {
            Leaderboard.ShowEndLeaderboardMP();
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            Leaderboard.DoPopulateLeaderboardMP(entriesToDisplay);
        }

        public override void ResetUI()
        {
            // Resetting refills the rows from the current card instead of clearing them.
            Leaderboard.SetUpMpPanels();
        }

        public override void ShowTopEight()
        {
        }
    }

    private class EventGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.EVENT; }
        }

        public override void SetUp(float distanceToPin, string eventName, bool enableEmail)
        {
            // Falls back to the localized default word when no event name is given.
            Leaderboard._eventHeader.SetLocalizedTextFormat("ChallengeEvent_Header",
                !string.IsNullOrEmpty(eventName) ? eventName : LocalizationManager.GetLocalizedString("ChallengeEvent_Event"),
                Leaderboard.GetChallengeNameByType());
            Leaderboard._eventDistanceHeaderText.SetLocalizedText(Leaderboard.GetCurrentChallengeColumnName());
            // The email field is visible only when email entry is enabled for this event.
            Leaderboard._eventPlayerEmailInput.gameObject.SetActive(enableEmail);
            Leaderboard._emailIsUsed = enableEmail;
            Leaderboard.UpdateEventPanels();
        }

        public override void ShowEndLeaderboard()
        {
            // Re-enables the add-player controls after a round, which OnStartEventPlayer disabled,
            // and refreshes the count.
            Leaderboard.DisableEventControls(false);
            Leaderboard.UpdateEventPanels();
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            Leaderboard.DoPopulateLeaderboardEvent();
        }

        public override void ResetUI()
        {
            Leaderboard.UpdateEventPanels();
        }

        public override void ShowTopEight()
        {
        }
    }

    #endregion CurrentGameState

#region EventMode

    /// <summary>
    /// The start button is enabled only when no ranked player has exactly this name
    /// (case-sensitive) and Validator accepts the name.
    /// </summary>
    private void OnEventPlayerNameChanged(string playerName)
    {
        var players = _scoreCard.RankedPlayers;
        bool nameExists = players.Any(p => p.Name == playerName);

        _startNewEventPlayer.interactable = !nameExists &&
                                            Validator.IsNameValid(playerName);
    }

    private void OnEventPlayerEmailChange(string email)
    {
        // Any edit hides the email error left by a failed OnStartEventPlayer.
        _emailError.SetActive(false);
    }

    private void OnStartEventPlayer()
    {
        // The email is checked before anything is read or reset, so a failed check keeps both
        // fields as entered.
        if (_emailIsUsed)
        {
            var enteredEmail = _eventPlayerEmailInput.text;
            if (string.IsNullOrEmpty(enteredEmail.Trim()) || !Validator.EmailIsValid(enteredEmail))
            {
                _emailError.SetActive(true);
                return;
            }
        }

        string name = _eventPlayerNameInput.text;
        // An empty field becomes null. When email entry is disabled, the hidden field's text is
        // still read here.
        string email = !string.IsNullOrEmpty(_eventPlayerEmailInput.text)
            ? _eventPlayerEmailInput.text
            : null;

        // Both values are read before the fields are cleared.
        _eventPlayerNameInput.GetComponent<InputFieldFocusModifier>().ResetInputField();
        _eventPlayerEmailInput.GetComponent<InputFieldFocusModifier>().ResetInputField();

        // Values up to 0.5 count as right-handed, so the default of 1 from Init means left-handed.
        bool isRightHanded = _eventPlayerHandness.value <= 0.5f;

        // Generate initials
        string initials;
        // Initials are the first letters of the first two words, or for a single word its first
        // and last characters, e.g. "Ann" gives "An". Leading, trailing and doubled spaces make no
        // words.
        string[] nameArray = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (nameArray.Length > 1)
            initials = nameArray[0].Substring(0, 1) + nameArray[1].Substring(0, 1);
        else
            initials = nameArray[0].Substring(0, 1) + nameArray[0].Substring(nameArray[0].Length - 1, 1);

        // Blocks more entries until EventGame.ShowEndLeaderboard re-enables the controls after
        // this player's round.
        DisableEventControls(true);
        CGameManager.instance.AddNewPlayerToEventGame(name, initials, isRightHanded, false, default(Color), email);
    }

    private void DisableEventControls(bool disable)
    {
        _eventPlayerNameInput.interactable = !disable;
        _eventPlayerEmailInput.interactable = !disable;
        _eventPlayerHandness.interactable = !disable;
        _startNewEventPlayer.interactable = !disable;
        // The blocking panel is shown while the controls are disabled and hidden when they are
        // enabled.
        _blockingPanel.SetActive(disable);
    }

    #endregion EventMode
}
