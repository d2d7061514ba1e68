using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalviRelWrapper;
using Data;
using Security;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.UI.Modified;
using Xunit;

/// <summary>The challenges chosen as the main scene starts: options, turns, scores, leaderboards, export, exit.</summary>
public class ChallengeTests : AccountTest
{
    private static T Find<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
    /// <summary>
    /// Returns the first active one, so each test must leave only one panel of a type showing.
    /// </summary>
    private static T Shown<T>() where T : Component => Object.FindObjectOfType<T>();
    private static string Text(Component root, string path) => Find<Text>(root, path).text;
    private static void Click(Component root, string path) => MainScene.Click(Find<Button>(root, path));

    /// <summary>The challenge chosen from the main scene; the player logs in from the login panel first if given.</summary>
    private void Open(CGameManager.GAME_RULES_TYPE rules, string player = null)
    {
        BuildScene();
        if (player != null)
        {
            CreateAccount(player, player + "@example.com");
            LogIn(player);
        }
        Play(rules);
        EngineHost.Step();
    }

    /// <summary>Start on the last options page; then the game waits for the first shot.</summary>
    private static void Start(ChallengeOptions options)
    {
        EngineHost.Step();
        Click(options, "_commonBtnsState/_startGameBtn");
        // Either the rounds view or game over can follow the start; an event opens straight to the
        // kiosk leaderboard.
        Until(() => CGameManager.instance.IsGameOver || Object.FindObjectOfType<RoundsAndTurnsView>() != null);
    }

    /// <summary>A shot as the device reports it (m/s, degrees, rpm), watched until the next turn.</summary>
    private static TFlightData Hit(float metresPerSecond, float horizontalAngle = 0f)
    {
        // Launch angle and backspin are fixed, so speed and horizontal angle alone decide each
        // shot.
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = metresPerSecond, launchAngle = 22f, horizontalAngle = horizontalAngle },
            new RIPESpinParamsType { backSpin = -8000f }, new RIPEFlightParamsType());
        // The shot has to be picked up within 100 steps or the test fails here rather than
        // hanging.
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.WATCH_SHOT, 100));
        Until(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT);
        // One more frame lets the score views take the finished shot.
        EngineHost.Step();
        return CFlightDataStorage.instance.GetMostRecentFlight();
    }

    /// <summary>
    /// Inches are truncated, not rounded, e.g. 2.45 yd is 88.2 in, shown as 7'4".
    /// </summary>
    private static string FeetAndInches(float yards) => $"{(int)(yards * 36f) / 12}'{(int)(yards * 36f) % 12}\"";

    [Fact]
    public void ClosestToPinScoresEachShotInFeetAndInchesAndTheSavedGameIsInTheHistoryNextTime()
    {
        Open(CGameManager.GAME_RULES_TYPE.ClosestToPin, "golfer1");
        Click(Shown<ChallengeOptions>(), "_playerSelectPanel/SinglePlayer");
        Assert.False(Shown<ChallengeOptions>().Players[0].IsLefty);
        Start(Shown<ChallengeOptions>());
        var pin = GameObject.FindGameObjectWithTag("Pin").transform.position;
        // The pin's z is in metres and is scaled to yards, 1 m = 1.0936133 yd, to match the
        // flight's positions.
        var distances = new[] { 44.5f, 47f, 45.5f }.Select(v => { var f = Hit(v); return new Vector2(f.totalPosX, f.totalPosY - pin.z * 1.0936133f).magnitude; }).ToList();

        ChallengeLeaderboard results = Shown<ChallengeLeaderboard>();
        ShotItemView[] shots = results.GetComponentsInChildren<ShotItemView>();
        Assert.Equal(distances.Select(FeetAndInches), shots.Select(s => Text(s, "_score")));
        // Only the shortest distance carries the best-shot mark.
        Assert.Equal(distances.Select(d => d == distances.Min()), shots.Select(s => s.transform.Find("_bestShotMark").gameObject.activeSelf));

        // Closed, the results lead to the exit panel; a new challenge starts the scene again.
        MainScene.Click(Find<Button>(results, "_closeBtn"));
        GameExitPanelView exit = Shown<GameExitPanelView>();
        Assert.Equal("NEW CHALLENGE", Text(exit, "_newGameButton/Label"));
        CGameManager game = CGameManager.instance;
        MainScene.Click(Find<Button>(exit, "_newGameButton"));
        // A new CGameManager instance is the sign that the scene has restarted.
        Until(() => CGameManager.instance != game && Shown<ChallengeOptions>() != null);
        EngineHost.Step();
        Click(Shown<ChallengeOptions>(), "_playerSelectPanel/SinglePlayer");
        Start(Shown<ChallengeOptions>());
        MainScene.Click(Find<Button>(CGameManager.instance.UiHolder.ChallengesGameView, "_leaderboardButton"));
        // The first RankItemView is the header row, so index 1 is the best game.
        RankItemView best = Shown<ChallengeLeaderboard>().GetComponentsInChildren<RankItemView>()[1];
        Assert.Equal(FeetAndInches(distances.Min()), Text(best, "_pinDistance"));
        Assert.Equal("155 yd", Text(best, "_distance"));
    }

    /// <summary>Guests in the first slots, their handedness kept, then the settings page.</summary>
    private static ChallengeOptions MultiPlayer(int players)
    {
        EngineHost.Step();
        ChallengeOptions options = Shown<ChallengeOptions>();
        Click(options, "_playerSelectPanel/Multiplayer");
        for (int i = 0; i < players; i++)
            Find<ModifiedDropdown>(options, $"_playerSelection/_playerDropdowns[{i}]").value = 1;
        EngineHost.Step();
        // The first Next leads to the handedness page and the second to the settings page.
        Click(options, "_commonBtnsState/_nextBtn");
        Click(options, "_commonBtnsState/_nextBtn");
        return options;
    }

    [Fact]
    public void LongDriveTurnsRotateAShotOffTheFairwayIsOutOfBoundsAndEqualBestsTieFirst()
    {
        Open(CGameManager.GAME_RULES_TYPE.LongDrive);
        Start(MultiPlayer(3));
        var up = new List<string>();
        var flights = new List<TFlightData>();
        // Turns rotate, so guest 1 hits 50, 45, 40; guest 2 hits 45, 50, 40; guest 3 hits 25° off
        // line (out of bounds), 45, 40. Guests 1 and 2 tie on 50 and guest 3 is third.
        foreach (var (speed, angle) in new[] { (50f, 0f), (45f, 0f), (45f, 25f), (45f, 0f), (50f, 0f), (45f, 0f), (40f, 0f), (40f, 0f), (40f, 0f) })
        {
            up.Add(Text(NextPlayerPopUp.instance, "_playerText"));
            flights.Add(Hit(speed, angle));
            if (flights.Count == 3)
            {
                MiniScoreBoardManager board = Shown<MiniScoreBoardManager>();
                // Name and score pairs sit in cells 1-2, 4-5 and 7-8.
                Assert.Equal(new[] { "GUEST 1", Yards(flights[0]), "GUEST 2", Yards(flights[1]), "GUEST 3", "OB" },
                    new[] { 1, 2, 4, 5, 7, 8 }.Select(i => Text(board, $"_cells[{i}]")));
            }
        }
        Assert.Equal(Enumerable.Repeat(new[] { "GUEST 1", "GUEST 2", "GUEST 3" }, 3).SelectMany(p => p), up);

        ChallengeLeaderboard results = Shown<ChallengeLeaderboard>();
        RankItemView[] ranks = results.GetComponentsInChildren<RankItemView>().Skip(1).ToArray();
        Assert.Equal(new[] { "T1", "T1", "3" }, ranks.Select(r => Text(r, "_rank")));
        Assert.Equal(new[] { "GUEST 1", "GUEST 2", "GUEST 3" }, ranks.Select(r => Text(r, "_playerName")));
        Assert.Equal(new[] { Yards(flights[0]), Yards(flights[4]), Yards(flights[5]) }, ranks.Select(r => Text(r, "_pinDistance")));
        Assert.Equal("DRAW", Text(results, "_winnerPlayerTxt"));
    }

    /// <summary>
    /// Carry and roll are rounded separately, e.g. 200.4 + 10.4 shows as 210 yd, not 211.
    /// </summary>
    private static string Yards(TFlightData f) => $"{Mathf.RoundToInt(f.carry) + Mathf.RoundToInt(f.roll)} yd";

    [Fact]
    public void TargetPracticeRingsScoreByWhereTheBallStops()
    {
        Open(CGameManager.GAME_RULES_TYPE.Bullseye);
        EngineHost.Step();
        ChallengeOptions options = Shown<ChallengeOptions>();
        Click(options, "_playerSelectPanel/SinglePlayer");
        // With this switch at 1 the game has six rounds, as "ROUND 5/6" after four shots shows.
        Find<CustomSwitch>(options, "_targetPracticeSettings/_roundsNumberSwitch").value = 1;
        Click(options, "_commonBtnsState/_backBtn");
        Click(options, "_playerSelectPanel/SinglePlayer");
        Start(options);
        foreach (float speed in new[] { 47f, 44.5f, 42f, 40f })
            Hit(speed);
        RoundsAndTurnsView round = Shown<RoundsAndTurnsView>();
        // Slower shots stop in outer rings, from 100 down to 0 points; rounds not yet played stay
        // blank.
        Assert.Equal(new[] { "100 PTS", "50 PTS", "25 PTS", "0 PTS", "", "" }, Enumerable.Range(0, 6).Select(i => Text(round, $"_scores[{i}]")));
        Assert.Equal("ROUND 5/6", Text(round, "_round"));
    }

    /// <summary>A player signed up at the event's kiosk (the leaderboard shown at game over).</summary>
    private static void SignUp(ChallengeLeaderboard kiosk, string name, string email)
    {
        Find<InputField>(kiosk, "_eventPlayerNameInput").text = name;
        Find<InputField>(kiosk, "_eventPlayerEmailInput").text = email;
        MainScene.Click(Find<Button>(kiosk, "_startNewEventPlayer"));
        // The sign-up takes effect over a short run of frames, not within the click.
        EngineHost.RunFor(0.05f);
    }

    [Fact]
    public void EventPlayersSignUpAtTheKioskPlayInTurnAndTheExportedLeaderboardOpens()
    {
        Open(CGameManager.GAME_RULES_TYPE.ClosestToPin, "kiosk1");
        EngineHost.Step();
        ChallengeOptions options = Shown<ChallengeOptions>();
        Click(options, "_playerSelectPanel/Event");
        Find<InputField>(options, "_inputFieldEventName").Type("Spring Open");
        Click(options, "_commonBtnsState/_nextBtn");
        Find<Toggle>(options, "_toggleEventEmail").isOn = true;
        foreach (string page in new[] { "_closestToPinSettingMulti", "_longDriveSettingsMulti", "_targetPracticeSettingsMulti" })
            Assert.Null(options.transform.Find(page + "/_shotOrderSwitch"));
        CustomSwitch order = Find<CustomSwitch>(options, "_closestToPinSettingMulti/_shotOrderSelectionView/_canvasGroup/Switch");
        order.OnPointerDown(null);
        order.OnPointerUp(null);
        // A press and release with no drag leaves the switch at 0.
        Assert.Equal(0f, order.value);
        Start(options);
        Until(() => Shown<ChallengeLeaderboard>() != null);
        ChallengeLeaderboard kiosk = Shown<ChallengeLeaderboard>();
        Assert.Equal("Spring Open - CLOSEST TO PIN", Text(kiosk, "_eventHeader"));
        // A malformed email shows the error and signs no one up, so the count stays 0.
        SignUp(kiosk, "Ann Lee", "ann@");
        Assert.True(kiosk.transform.Find("_emailError").gameObject.activeSelf);
        Assert.Equal("0", Text(kiosk, "_eventCountPlayersText"));
        SignUp(kiosk, "Ann Lee", "ann@example.com");
        // The kiosk hides while the signed-up player takes the three shots and shows again
        // afterwards.
        Assert.False(kiosk.IsActive);
        Assert.False(CGameManager.instance.UiHolder.GameSettings.IsHandnessLefty);
        foreach (float speed in new[] { 44.5f, 45.5f, 44f })
            Hit(speed);
        Assert.True(kiosk.IsActive);
        // Handedness switch at 0 makes the next player, Bo, left-handed; Ann had the default,
        // right-handed.
        Find<CustomSwitch>(kiosk, "_eventPlayerHandness").value = 0f;
        SignUp(kiosk, "Bo", "bo@example.com");
        Assert.True(CGameManager.instance.UiHolder.GameSettings.IsHandnessLefty);
        foreach (float speed in new[] { 47f, 40f, 40f })
            Hit(speed);

        RankItemView[] rows = kiosk.GetComponentsInChildren<RankItemView>();
        Assert.Equal(new[] { "1 Bo", "2 Ann Lee" }, rows.Select(r => Text(r, "_rank") + " " + Text(r, "_playerName")));
        Assert.Equal("2", Text(kiosk, "_eventCountPlayersText"));
        Button export = Find<Button>(kiosk, "_exportButton");
        MainScene.Click(export);
        // The button is disabled while the export runs, so wait for it to come back.
        Until(() => export.interactable);
        using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Directory.GetFiles(Path.Combine(DataDir, "Export"), "*EventLeaderboard*.pdf").Single()))
        {
            string page = pdf.GetPage(1).Text;
            Assert.Equal(2, pdf.NumberOfPages);
            // Page 1 lists names in capitals; page 2 keeps "Ann Lee" as typed.
            foreach (string shown in new[] { "EVENT LEADERBOARD", "Players: 2", "PAGE 1 OF 2", "BO", "ANN LEE", Text(rows[0], "_pinDistance"), Text(rows[1], "_pinDistance") })
                Assert.Contains(shown, page);
            Assert.Contains("Ann Lee", pdf.GetPage(2).Text);
        }

        // The stored event shows again as history.
        ChallengeLeaderboard history = ChallengeLeaderboard.Create();
        history.ShowLeaderboardFor(SessionAndActivityManager.Instance.CurrentActivity.Id, CGameManager.GAME_RULES_TYPE.ClosestToPin);
        Assert.Equal(rows.Select(r => Text(r, "_playerName") + Text(r, "_pinDistance")),
            history.GetComponentsInChildren<RankItemView>().Select(r => Text(r, "_playerName") + Text(r, "_pinDistance")));

        // The kiosk signs up a name typed with a trailing space while the history is open, and shows its round.
        SignUp(kiosk, "Cy ", "cy@example.com");
        Assert.False(kiosk.IsActive);
        foreach (float speed in new[] { 44f, 44f, 44f })
            Hit(speed);
        // The open history keeps the count of 2 it was shown with, while the kiosk counts Cy as
        // the third player.
        Assert.Equal(new[] { "3", "2" }, new[] { kiosk, history }.Select(b => Text(b, "_eventCountPlayersText")));
    }

    [Fact]
    public void TheHistoryListsTheSinglePlayerGamesOfTheChallengeAndScoringBestFirst()
    {
        Open(CGameManager.GAME_RULES_TYPE.Practice, "ann");
        void Game(int subType, int flag, string scoring, params float[] scores)
        {
            var game = DataEntry.GetInstance<Activity>(DatabaseManager.GetAvailableId<Activity>());
            (game.User, game.SubTypeId, game.GameModeFlag) = (LoginManager.CurrentUserData, subType, flag);
            game.AdditionalData = $"{{\\\"ScoringMode\\\":\\\"{scoring}\\\"}}";
            DatabaseManager.InsertOrUpdate(game);
            foreach (float score in scores)
            {
                var shot = DataEntry.GetInstance<Shot>(DatabaseManager.GetAvailableId<Shot>());
                (shot.Activity, shot.Score) = (game, score);
                DatabaseManager.InsertOrUpdate(shot);
            }
        }
        Game(205, 0, "TopScore", 3f, 1.5f);
        Game(205, 0, "TopScore", 2f);
        Game(205, 0, "Cumulative", 1f);
        Game(205, 2, "TopScore", 0.5f);
        Game(204, 0, "TopScore", 250f);
        // Only subtype 205 single-player TopScore games count, each by its lowest shot: 1.5 (from
        // 3 and 1.5), then 2.
        Assert.Equal(new[] { 1.5f, 2f }, DatabaseManager.GetTopScores(205, 8, DatabaseManager.QueryAggregateFunc.MIN, ChallengeScoringModes.TopScore, false).Select(s => s.highScore));
        Assert.Equal(new[] { 2f, 1.5f }, DatabaseManager.GetChallengeTopScores(205, 8, DatabaseManager.QueryAggregateFunc.MIN, ChallengeScoringModes.TopScore, false).Select(s => s.Score));
        // SUM with a limit of 1 gives the first game's total, 3 + 1.5 = 4.5.
        Assert.Equal(new[] { 4.5f }, DatabaseManager.GetTopScores(205, 1, DatabaseManager.QueryAggregateFunc.SUM, ChallengeScoringModes.TopScore, true).Select(s => s.highScore));
    }

    /// <summary>The pause menu's exit, after its delay: the exit panel.</summary>
    private static GameExitPanelView Pause()
    {
        MainScene.Click(Find<Button>(Shown<PauseMenu>(), "_exitButton"));
        EngineHost.RunFor(0.5f);
        // The panel must not appear within half a second of the click.
        Assert.Null(Shown<GameExitPanelView>());
        Until(() => Shown<GameExitPanelView>() != null);
        return Shown<GameExitPanelView>();
    }

    [Fact]
    public void PauseOpensTheExitPanelToPlayAgainStartANewChallengeOrQuit()
    {
        Open(CGameManager.GAME_RULES_TYPE.LongDrive);
        EngineHost.Step();
        Click(Shown<ChallengeOptions>(), "_playerSelectPanel/SinglePlayer");
        Start(Shown<ChallengeOptions>());
        Hit(45f);
        RoundsAndTurnsView round = Shown<RoundsAndTurnsView>();
        // A single-player long drive has three rounds by default.
        Assert.Equal("ROUND 2/3", Text(round, "_round"));

        GameExitPanelView exit = Pause();
        Assert.Equal(new[] { "NEW CHALLENGE", "REPEAT CHALLENGE", "EXIT" }, new[] { "_newGameButton", "_repeatGameButton", "_exitButton" }.Select(b => Text(exit, b + "/Label")));
        MainScene.Click(Find<Button>(exit, "_repeatGameButton"));
        EngineHost.Step();
        Assert.False(exit.IsActive);
        // Repeat reuses the same rounds view, back at round 1 with scores cleared.
        Assert.Equal(new[] { "ROUND 1/3", "" }, new[] { "_round", "_scores[0]" }.Select(t => Text(round, t)));

        CGameManager game = CGameManager.instance;
        MainScene.Click(Find<Button>(Pause(), "_newGameButton"));
        Until(() => CGameManager.instance != game && Shown<ChallengeOptions>() != null);
        Assert.Equal(CGameManager.GAME_RULES_TYPE.LongDrive, CGameManager.instance.currentGameType);

        EngineHost.Step();
        Click(Shown<ChallengeOptions>(), "_playerSelectPanel/SinglePlayer");
        Start(Shown<ChallengeOptions>());
        game = CGameManager.instance;
        MainScene.Click(Find<Button>(Pause(), "_exitButton"));
        // Exit starts a new game manager that returns to Practice with no options panel.
        Until(() => CGameManager.instance != game && CGameManager.instance.gameState == CGameManager.GAMESTATE.RUNNING);
        Assert.Equal(CGameManager.GAME_RULES_TYPE.Practice, CGameManager.instance.currentGameType);
        Assert.Null(Shown<ChallengeOptions>());
        Hit(45f);
        // Practice starts a fresh shot count, so only this shot is stored.
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
    }

    [Fact]
    public void ALongDriveSetUpOnHardCallsADriveTwelveDegreesOffLineOutOfBounds()
    {
        Open(CGameManager.GAME_RULES_TYPE.LongDrive);
        EngineHost.Step();
        ChallengeOptions options = Shown<ChallengeOptions>();
        Click(options, "_playerSelectPanel/SinglePlayer");
        EngineHost.Step();
        // Toggle 2 is the hard difficulty, which makes a 12° drive out of bounds.
        Find<Toggle>(options, "_longDriveSettings/_difficultyTogglesArray[2]").OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Start(options);
        Hit(45f, 12f);
        Assert.Equal("0 yd", Text(Shown<RoundsAndTurnsView>(), "_scores[0]"));
    }

    [Fact]
    public void NextWaitsForTwoPlayersAndOnlyTheChosenPlayersGetAHandednessSwitch()
    {
        Open(CGameManager.GAME_RULES_TYPE.LongDrive);
        EngineHost.Step();
        ChallengeOptions options = Shown<ChallengeOptions>();
        Click(options, "_playerSelectPanel/Multiplayer");
        Button next = Find<Button>(options, "_commonBtnsState/_nextBtn");
        EngineHost.Step();
        Assert.False(next.interactable);
        foreach (int player in new[] { 0, 1 })
        {
            Find<ModifiedDropdown>(options, $"_playerSelection/_playerDropdowns[{player}]").value = 1;
            EngineHost.Step();
            // Next only becomes active once two players are chosen.
            Assert.Equal(player == 1, next.interactable);
        }
        MainScene.Click(next);
        Assert.True(options.gameObject.activeSelf);
        // Only Player1 and Player2, the chosen slots, show a handedness switch.
        Assert.Equal(new[] { true, true, false, false, false, false }, Enumerable.Range(1, 6).Select(i => options.transform.Find($"_handnessPanel/Player{i}").gameObject.activeSelf));
    }
}
