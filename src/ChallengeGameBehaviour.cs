/*
 * Runs a turn-based golf challenge on top of BaseGameBehaviour. The constructor builds the score
 * card, leaderboard, leaderboard buttons, mini scoreboard and options UI. SetUp then creates the
 * turn controller and the players from those options, and each shot passes through PrepareTee,
 * TakeShot, PostShot and SetNextTurn. The turn controller's 1-based CurrentPlayer and CurrentRound
 * index the players list and the score card, so AddNewPlayer and the per-shot methods need SetUp
 * to have run first. A subclass such as ClosestToPinGameType scores each shot into lastShotScore
 * and the score card, and ShowBallMarker keeps each multiplayer player's best ball marked.
 * GameOver polls flags set by the exit panel callbacks or by AddNewPlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public abstract class ChallengeGameBehaviour : BaseGameBehaviour {
	/// <summary>
	/// Key names for the JSON stored in the activity's AdditionalData by SetUp.
	/// </summary>
	public const string ScoringModeKey = "ScoringMode";
	public const string GameModeFlagKey = "GameModeFlag";

	protected CGameScoreCard scoreCard;

	// Leaderboard
	protected ChallengeLeaderboard _challengeLeaderboard;
	// Buttons at bottom of screen to show/hide leaderboard.
	protected LeaderboardMenuView _leaderboardMenuView;

	// Mini Scoreboard
	protected MiniScoreBoardManager _uiMiniScoreBoard;

	protected ChallengeOptions _challengeOptions;

	const string RestartChallengeGameButtonName = "Menu_RepeatChallenge";
	const string NewChallengeGameButtonName = "Menu_NewChallenge";
	const string ExitChallengeGameButtonName = "Menu_Exit";

	protected float lastShotScore;

	protected RoundsAndTurnsView _roundsAndTurnsView;

	/// <summary>
	/// Best score and its ball per player, keyed by the 1-based player order from the turn
	/// controller, so that only one marker per player stays shown.
	/// </summary>
	protected Dictionary<int, Tuple<float, CBall>> bestShotsScore = new Dictionary<int, Tuple<float, CBall>>();
	protected ChallengesTurnController _turnController;

	/// <summary>
	/// The leaderboard buttons start hidden, and InitialSetUp runs only when the options object was
	/// created; the ball tracer is switched to coloured mode for the challenge.
	/// </summary>
	protected ChallengeGameBehaviour() {
		panelFade.FadeOut();

		scoreCard = new CGameScoreCard();

		_challengeLeaderboard = ChallengeLeaderboard.Create(false);

		_leaderboardMenuView = CGameManager.instance.UiHolder.ChallengesGameView;
		_leaderboardMenuView.Init(_challengeLeaderboard);
		// Start hidden.
		if (_leaderboardMenuView != null) {
			_leaderboardMenuView.SetAllActive(false);
		}

		_uiMiniScoreBoard = MiniScoreBoardManager.Create();

		_challengeOptions = ChallengeOptions.Create();
		if (_challengeOptions != null) {
			_challengeOptions.InitialSetUp();
		}

		CSimulationManager.instance.SetBallTracerHasColor(true);

	}

	public override bool IsReadyForGameStart => _challengeOptions.isReadyForGameStart;

	public override bool IsPlayAgain { get; protected set; }

	public override bool IsNewGame { get; protected set; }

	public override bool IsNewPlayerAdded { get; protected set; }

	/// <summary>
	/// CurrentPlayer is 1-based, hence the -1; reading this before SetUp has created the turn
	/// controller fails.
	/// </summary>
	public override PLAYER CurrentChallengePlayer { get {
			return players [_turnController.CurrentPlayer - 1];
		} }

	/// <summary>
	/// The new player is the last one in the list after the base call, so that entry is the one
	/// given to the score card; the turn controller is told too, and the flag lets GameOver reset
	/// an event for the newcomer.
	/// </summary>
	public override void AddNewPlayer(string username, string shortName, bool isLefty, bool isGuest, Data.User playerUser = null, Color playerColor = default(Color), string eventEmail = null) {
		base.AddNewPlayer(username, shortName, isLefty, isGuest, playerUser, playerColor, eventEmail);
		scoreCard.AddNewPlayer(players [players.Count - 1]);
		_turnController.AddNewPlayer();
		IsNewPlayerAdded = true;
	}

	/// <summary>
	/// The turn controller must be built before the player switch, because the multiplayer path
	/// reads player data that depends on it and later turns index through it. Single player keeps
	/// the base setup, multiplayer converts each ChallengePlayer (a null PlayerUser meaning a
	/// guest), and events only tag the activity.
	/// </summary>
	public override void SetUp() {
		clubPopUpManager.SetClub(Club.UndefinedClubInfo);

		TurnOrderTypes turnOrderType = _challengeOptions.GetTurnOrderType();
		_turnController = new ChallengesTurnController(turnOrderType, _challengeOptions.Players.Count, _challengeOptions.GetNumberOfRounds());

		StartActivity();
		switch (gamePlayersType) {
		case GAME_TYPE.SINGLE_PLAYER:
			// When dealing with a Single Player, use the same 'path' since it works properly with the hot path
			// that was already setup for it.

			base.SetUp();
			break;
		case GAME_TYPE.MULTI_PLAYER:
			// Convert ChallengePlayers to actual Players and add them.
			for (int i = 0; i < _challengeOptions.Players.Count; i++) {
				ChallengePlayer player = _challengeOptions.Players[i];
				AddPlayerToGame(i, player.PlayerName, player.ShortName, player.IsLefty, player.PlayerUser == null, player.PlayerUser, player.PlayerColor, null);
			}
			// Ignore singles setup

			if (activity != null) {
				activity.GameModeFlag = (int)GameModeFlags.MPChallenge;
			}
			break;
		case GAME_TYPE.EVENT:
			// Set Up Event Game.

			if (activity != null) {
				activity.GameModeFlag = (int)GameModeFlags.Event;
				activity.EventName = _challengeOptions.GetEventName();
			}
			break;
		}

		//Allows us to send Scoring Mode and game mode as extra data with the activity.
		if (activity != null) {
			JSONObject activityData = new JSONObject();
			activityData.AddField(ScoringModeKey, _challengeOptions.GetScoringMode().ToString());
			activityData.AddField(GameModeFlagKey, activity.GameModeFlag);
			// Every double quote in the serialized JSON is prefixed with a backslash, so
			// {"ScoringMode":...} is stored as {\"ScoringMode\":...}.
			activity.AdditionalData = activityData.ToString().Replace("\"","\\\"");
			activity.IsDirty = true;
			Data.DatabaseManager.InsertOrUpdate(activity);
		}

		_uiMiniScoreBoard.SetUp(gamePlayersType == GAME_TYPE.SINGLE_PLAYER);
	}

	public override bool PrepareTee() {
		IsNewPlayerAdded = false;

		if (isReplay) {
			CleanUpReplay();
		}

		if (_roundsAndTurnsView == null) {
			_roundsAndTurnsView = RoundsAndTurnsView.Create(_challengeOptions.GetNumberOfRounds());
			_roundsAndTurnsView.Show(false);
		}

		// We need to check before we actually asking for the next, if the game is over or not.
		if (_turnController.Complete) {
			SetGameOver();
			return false;
		}

		// In single player the base setup already handled handedness, so only shared games switch
		// it to the player whose turn it is.
		if (gamePlayersType != GAME_TYPE.SINGLE_PLAYER) {
			gameSettings.UpdateHandnessValue(players [_turnController.CurrentPlayer - 1].IsLHanded);
		}

		if (!_leaderboardMenuView.AreButtonsActive()) {
			_leaderboardMenuView.SetButtonsActive(true);
		}
		if (_leaderboardMenuView.AreDistancePanelsActive()) {
			_leaderboardMenuView.SetDistancePanelsActive(false);
		}

		// The mini scoreboard is shown for single and multiplayer games but not for events.
		_uiMiniScoreBoard.Display(!(gamePlayersType == GAME_TYPE.EVENT));

		CreateNewBall();

		numericDisplays.ForceDistanceDisplayZero(true);
		return true;
	}

	/// <summary>
	/// Drives the "next up" timer while waiting for the shot. Once the simulation reports a launch,
	/// it hides the HUD, leaderboard and club select and returns true; until then it returns false.
	/// </summary>
	public override bool TakeShot() {
		base.TakeShot();

		if (KTWatchNextUp.CurrentState == CKitchenTimer.COUNTER_STATE.NOT_COUNTING) {
			if (gamePlayersType == GAME_TYPE.MULTI_PLAYER) {
				NextPlayerPopUp.instance.SetPlayerFade(LocalizationManager.GetLocalizedString("ChallengesMisc_Round") + " " + _turnController.CurrentRound, players[_turnController.CurrentPlayer-1].Name);
			}

			KTWatchNextUp.UpdateDeltaTime();
		}

		if (KTWatchNextUp.CurrentState == CKitchenTimer.COUNTER_STATE.DONE) {
			if (KTWatchNextUp.isDone) {
				NextPlayerPopUp.instance.TurnOffPopUp();
			}
			KTWatchNextUp.DoOnce();
		}
		KTWatchNextUp.UpdateDeltaTime();

		if (CSimulationManager.instance.ballLaunched) {
			isReplayAvailable = false;
			_challengeLeaderboard.DisplayScreen(false);
			_roundsAndTurnsView.Show(false);
			_uiMiniScoreBoard.Display(false);
			uiDialsHUD.SetActive(false);
			uiPillPanel.gameObject.SetActive(false);
			numericDisplays.ForceDistanceDisplayZero(false);
			uiClubSelect.SetActive(false);
			_leaderboardMenuView.SetAllActive(false);
			tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.ONE);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Replays return before the turn advances, so watching a replay never uses up a turn. For
	/// logged-in event or multiplayer games, the last stored shot and flight are tagged with the
	/// current player's name (and event email when set) before NextTurn moves on.
	/// </summary>
	public override bool PostShot() {
		isReplayAvailable = true;
		panelFade.FadeOut();
		uiPillPanel.gameObject.SetActive(false);
		KTWatchNextUp.Reset();

		if (isReplay) {
			return true;
		}

		if (LoginManager.IsUserLoggedIn) {
			if (GameType == GAME_TYPE.EVENT || GameType == GAME_TYPE.MULTI_PLAYER) {
				Data.Shot mostRecentShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
				if (mostRecentShot != null) {
					PLAYER currentPlayer = players [_turnController.CurrentPlayer - 1];
					mostRecentShot.EventPlayer = currentPlayer.Name;
					if (currentPlayer.EventEmail != null) {
						mostRecentShot.EventPlayerEmail = currentPlayer.EventEmail;
					}
					mostRecentShot.IsDirty = true;
					Data.DatabaseManager.InsertOrUpdate(mostRecentShot);
				}

				TFlightData mostRecentFlight = CFlightDataStorage.instance.GetMostRecentFlight();
				mostRecentFlight.eventPlayer = players [_turnController.CurrentPlayer - 1].Name;
			}
		}

		// Completion is checked right after advancing, so the last shot of the last round ends the
		// game instead of preparing another tee.
		_turnController.NextTurn();
		if (_turnController.Complete) {
			SetGameOver();
			return true;
		}

		base.PostShot();
		return true;
	}

	/// <summary>
	/// The finished ball is kept among the previous balls and may get a best-shot marker before the
	/// scene is reset for the next turn.
	/// </summary>
	public override bool SetNextTurn() {
		if (currentBall != null) {
			AddCurrentBallToPrevBalls();
			ShowBallMarker();
		}

		golfCameraManager.SetCameraBehavior(DefaultCameraBehavior);

		CSimulationManager.instance.ResetScene();
		return true;
	}

	/// <summary>
	/// Returns true when the exit panel asked for a restart or new game, or when a player joined
	/// and the event was reset. Otherwise it shows the end leaderboard once, guarded by neither
	/// panel being active, and returns false.
	/// </summary>
	public override bool GameOver() {
		if (IsPlayAgain || IsNewGame) {
			return true;
		}
		if (IsNewPlayerAdded) {
			ResetEventGameForNewPlayer();
			return true;
		}

		if (!_gameExitPanel.IsActive && !_challengeLeaderboard.IsActive) {
			SlideInAndOutPanel.HideAll();
			// Show End Leaderboard
			_challengeLeaderboard.ShowEndLeaderboard();
		
			Security.SecurityWrapperService.Instance.DisarmBox();
		}
		return false;
	}

	public override void RequestExitGame() {
		// The three callbacks pair with the new, restart and exit button names in the same order:
		// new sets IsNewGame, restart sets IsPlayAgain and exit shuts down.
		_gameExitPanel.Show(NewChallengeGameButtonName, RestartChallengeGameButtonName, ExitChallengeGameButtonName, () => {
			_gameExitPanel.gameObject.SetActive(false);
			IsNewGame = true;
		}, () => {
			_gameExitPanel.gameObject.SetActive(false);
			IsPlayAgain = true;
		}, () => {
			_gameExitPanel.gameObject.SetActive(false);
			ShutDownRequest();
		});

		// The camera option is offered in every game type except events.
		bool isCameraOption = gamePlayersType != GAME_TYPE.EVENT;
		_gameExitPanel.SetButtonsState(true, isCameraOption, true);
	}

	/// <summary>
	/// Clears the three mini scoreboard rows (column 1 name or date, column 2 score), the
	/// leaderboard, turns and best-shot markers. The current club is captured before base.ResetGame
	/// and set again afterwards.
	/// </summary>
	public override void ResetGame() {

		_roundsAndTurnsView.Reset();
		_roundsAndTurnsView.Show(false);

		for (int row = 0; row < 3; row++) {
			_uiMiniScoreBoard.UpdateDataRow(row, 1, string.Empty);
			_uiMiniScoreBoard.UpdateDataRow(row, 2, string.Empty);
		}

		_challengeLeaderboard.DisplayScreen(false);

		scoreCard.ResetLeaderboard();
		_challengeLeaderboard.ResetUI();

		_turnController.Reset();

		bestShotsScore.Clear();

		ClubInfo currentClub = CurrentClub;

		base.ResetGame();

		clubPopUpManager.SetClub(currentClub);
	}

	public override void ShutDownCleanUp() {
		// Clean up event only objects.
		if (_roundsAndTurnsView != null) {
			_roundsAndTurnsView.Destroy();
		}

		base.ShutDownCleanUp();
	}

	public override void ChangeCameraMode(CGolfCamera.CAMERA_BEHAVIOR camMode, bool isIgnoreBallLand) {
		ignoreBallLand = isIgnoreBallLand;
		_cameraBehaviour = camMode;
	}

	/// <summary>
	/// Like ResetGame but keeps scores and turns. It clears the game-over state and timers so a
	/// newly added event player can start, and unsets the club.
	/// </summary>
	void ResetEventGameForNewPlayer() {
		_roundsAndTurnsView.Reset();
		_roundsAndTurnsView.Show(false);

		for (int row = 0; row < 3; row++) {
			_uiMiniScoreBoard.UpdateDataRow(row, 1, string.Empty);
			_uiMiniScoreBoard.UpdateDataRow(row, 2, string.Empty);
		}

		_challengeLeaderboard.DisplayScreen(false);

		ResetGameOver();

		ktWatchBall.Reset();
		ktWatchWinnerScreen.Reset();
		KTWatchNextUp.Reset();

		IsNewGame = false;
		IsPlayAgain = false;

		clubPopUpManager.SetClub(Club.UndefinedClubInfo);
	}

	/// <summary>
	/// Only multiplayer marks balls, using the turn controller's previous player. LongDrive treats
	/// a higher score as better and the other rules a lower one; for example, in ClosestToPin a
	/// best of 5.0 and a last shot of 3.2 hides the old ball's marker and marks the new one. A
	/// player's first shot is always stored and marked.
	/// </summary>
	protected override void ShowBallMarker() {
		if (gamePlayersType == GAME_TYPE.MULTI_PLAYER) {
			int prevPlayerOrder = _turnController.PrevPlayer;
			PLAYER player = players [prevPlayerOrder - 1];

			if (bestShotsScore.ContainsKey(prevPlayerOrder)) {
				float currentPlayerBest = bestShotsScore[prevPlayerOrder].Item1;
				bool isScoreBetter = CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.LongDrive ? lastShotScore > currentPlayerBest : lastShotScore < currentPlayerBest;
				if (isScoreBetter) {
					CBall prevPlayerBallMarker = bestShotsScore [prevPlayerOrder].Item2;
					prevPlayerBallMarker.HideMarker();

					bestShotsScore[prevPlayerOrder] = new Tuple<float, CBall> (lastShotScore, currentBall);

					currentBall.SetupMarker (player.ShortName, player.PlayerColor, player.IsGuest);
					currentBall.ShowMarker ();
				}
			} else {
				bestShotsScore[prevPlayerOrder] = new Tuple<float, CBall>(lastShotScore, currentBall);

				currentBall.SetupMarker(player.ShortName, player.PlayerColor, player.IsGuest);
				currentBall.ShowMarker();
			}
		}
	}

	/// <summary>
	/// Keeps the tee-to-pin direction and converts yards to metres (100 yards gives 91.44 units). Y
	/// is then forced to 0 so the pin sits on the ground plane.
	/// </summary>
	protected void MovePinToDistance(float distanceYards) {
		// Calculate direction from tee to pin.
		Vector3 dirFromTeeToPin = pin.transform.position - tee.transform.position;
		// Make direction unit length.
		dirFromTeeToPin.Normalize();
		// Scale to give distance.
		dirFromTeeToPin *= distanceYards * 0.9144f;
		// Set pinball target transform position to tee position plus pinball dir position.
		pin.transform.position = tee.transform.position + dirFromTeeToPin;
		pin.transform.position = new Vector3(pin.transform.position.x, 0.0f, pin.transform.position.z);
	}

	protected void DoPillPreShot(bool isDistanceToPin) {
		// The tee-to-pin length in metres is converted to yards by 1.09361 before the units
		// converter and rounding.
		uiPillPanel.Display(true, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance((pin.transform.position - tee.transform.position).magnitude * 1.09361f)));
	}

	/// <summary>
	/// Writes the score onto the stored shot found through the most recent flight's shot id; it
	/// does nothing without an activity or a logged-in user.
	/// </summary>
	protected void UpdateChallengeScore(float score) {
		if (activity == null || !LoginManager.IsUserLoggedIn) {
			return;
		}

		Data.Shot currentShot = Data.DataEntry.GetInstance<Data.Shot>(CFlightDataStorage.instance.GetMostRecentFlight().esnShotId);
		currentShot.Score = score;
		Data.DatabaseManager.InsertOrUpdate(currentShot);
	}

	protected override void StartActivity() {
		base.StartActivity();
	}
}
