/*
 * Plays closest-to-the-pin: the pin is moved to the option distance, and each shot scores its
 * distance from the pin, stored in the score card as yards and shown in inches. The constructor
 * sets up the pin, distance line and rough field. SetUp sets super-soft green ground, which
 * ShutDownCleanUp reverts to the saved setting. Each turn PrepareTee fills the mini scoreboard and
 * round view, WatchShot records the score once the ball settles, and PostShot refreshes the
 * leaderboard before the base class advances the turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ClosestToPinGameType : ChallengeGameBehaviour {
	private readonly DistanceLineManager distanceLine;
	private readonly GolfFieldFairwaysView _golfFieldFairways;

	private GrassManager.GrassType _savedGroundConditionSetting;

	public ClosestToPinGameType(float watchBallTimeSeconds, float winnerScreenTimeSeconds) {
		// Overrides how long the settled ball and the winner screen stay up.
		ktWatchBall.OverideTimerToWaitValue(watchBallTimeSeconds);
		ktWatchWinnerScreen.OverideTimerToWaitValue(winnerScreenTimeSeconds);

		PinManager pinManager = pin.GetComponent<PinManager>();
		if (pinManager != null) {
			// Shows the flag and green but hides the target rings and yard markers.
			pinManager.targetRings.SetActive(false);
			pinManager.yardMarkers.SetActive(false);
			pinManager.pinAndFlag.SetActive(true);
			pinManager.theGreen.SetActive(true);
			pinManager.SetToggleToPin();
		}

		distanceLine = GameObject.FindGameObjectWithTag("DistanceLine").GetComponent<DistanceLineManager>();
		distanceLine.gameObject.SetActive(false);
		distanceLine.SetUp();

		_golfFieldFairways = CGameManager.instance.UiHolder.FairwaysFieldView;
		_golfFieldFairways.ShowRoughGameField(true);

		_challengeOptions.gameObject.SetActive(true);
	}

	public override void SetUp() {
		// Runs the base setup first so the players and turn controller exist before the score card
		// and leaderboard are sized from them.
		base.SetUp();

		float yardsToPin = _challengeOptions.GetYardsToPin();
		MovePinToDistance(yardsToPin);

		scoreCard.SetUp(_challengeOptions.GetNumberOfRounds(), players, CGameScoreCard.POINTS_TYPE.INCHES, yardsToPin);

		_challengeLeaderboard.SetUp(_challengeOptions.Players.Count, _challengeOptions.GetNumberOfRounds(), scoreCard.DistanceToPin, CGameManager.GAME_RULES_TYPE.ClosestToPin,
			scoreCard, _challengeOptions.GetScoringMode(), gamePlayersType, _challengeOptions.GetEventName(), _challengeOptions.IsEventEmailRequired());
		uiPillPanel.Setup(CGameManager.GAME_RULES_TYPE.ClosestToPin);

		// The ground setting is saved before being changed so ShutDownCleanUp can put it back.
		_savedGroundConditionSetting = GrassManager.instance.CurrentGrassType;
		CGameManager.instance.UiHolder.GameSettings.SetGroundConditionSuperSoft(true, GrassManager.GrassType.GRASS_TYPE_GREEN);

		uiDialsHUD.SetActive(false);
	}

    protected override void StartActivity() {
        base.StartActivity();

		if (activity != null) {
			// Records the target distance on the activity when it starts.
			activity.DistanceToTarget = _challengeOptions.GetYardsToPin();
			activity.IsDirty = true;
			Data.DatabaseManager.InsertOrUpdate(activity);
        }
    }

	public override bool PrepareTee() {
		// The base returns false once the turns are complete and game over has been set.
		if (!base.PrepareTee()) {
			return false;
		}

		tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.NONE);

		if (!distanceLine.gameObject.activeInHierarchy) {
			distanceLine.SoftAttach(currentBall.gameObject, Vector3.zero);
			distanceLine.Present();
		}

		if (gamePlayersType == GAME_TYPE.MULTI_PLAYER) {
			// At most three players are displayed.

			int rowToUpdate = players.Count;
			if (players.Count > 3) {
				rowToUpdate = 3;
			}

			IList<PLAYER> rankedPlayers = scoreCard.RankedPlayers;

			for (int row = 0; row < rowToUpdate; row++) {
				string playerName = scoreCard.GetPlayerNameByWinningRank(row + 1);
				float score = scoreCard.GetHighestScoreByPlayer(rankedPlayers [row].Index, _challengeOptions.GetScoringMode());
				if (score <= 0.0f) {
					_uiMiniScoreBoard.UpdateDataRow(row, 1, string.Empty);
					_uiMiniScoreBoard.UpdateDataRow(row, 2, string.Empty);
				} else {
					string formattedScore = CGameScoreCard.GetFormattedScoreWithUnits(score, CGameScoreCard.POINTS_TYPE.INCHES);
					_uiMiniScoreBoard.UpdateDataRow(row, 1, playerName);
					_uiMiniScoreBoard.UpdateDataRow(row, 2, formattedScore);
				}
			}
		} else {
			// Single player fills the rows from leaderboard places 1 to 3, showing the entry date
			// and score, and blanks a place with no entry.
			for (int row = 0; row < 3; ++row) {
				string playerDate = scoreCard.GetDateAtLeaderboardPlace(row + 1);
				if (playerDate == CGameScoreCard.invalidEntry) {
					_uiMiniScoreBoard.UpdateDataRow(row, 1, string.Empty);
					_uiMiniScoreBoard.UpdateDataRow(row, 2, string.Empty);
					continue;
				} else {
					_uiMiniScoreBoard.UpdateDataRow(row, 1, playerDate);
				}
				float winnerScore = scoreCard.GetPlayerScoreAtLeaderboardPlace(row + 1);
				string score = CGameScoreCard.GetFormattedScoreWithUnits(winnerScore, CGameScoreCard.POINTS_TYPE.INCHES);
				_uiMiniScoreBoard.UpdateDataRow(row, 2, score);
			}
		}

		// The round view is filled only while it is hidden, so it shows the scores of whoever's
		// turn it is.
		if (!_roundsAndTurnsView.IsActive()) {
			_roundsAndTurnsView.Show(true);
			IList<float> scores = new List<float>(scoreCard.GetTrackSheetScores (_turnController.CurrentPlayer - 1));
			_roundsAndTurnsView.SetRoundsAndScores (players [_turnController.CurrentPlayer - 1].Name, scores,
				_turnController.RoundsCount, CGameScoreCard.POINTS_TYPE.INCHES, (uint)_turnController.CurrentRound);
		}

		DoPillPreShot(true);

		uiDialsHUD.SetActive(false);
		uiClubSelect.SetActive(true);

		return true;
	}

	public override bool TakeShot() {
		if (base.TakeShot()) {
			distanceLine.Hide();
			return true;
		}
		return false;
	}

	public override bool WatchShot() {
		if (base.WatchShot()) {
			if (!isReplay) {
				// Replays are not scored. The distance is stored at [round-1, player-1] of the
				// track sheet and saved on the stored shot.
				float distanceYardsFromPin = CSimulationManager.instance.CalculateDistanceYards(pin.transform.position, currentBall.transform.position);
				lastShotScore = distanceYardsFromPin;
				scoreCard.AddTrackSheetScore (_turnController.CurrentRound - 1, _turnController.CurrentPlayer - 1, distanceYardsFromPin);
				UpdateChallengeScore(distanceYardsFromPin);
			}
			return true;
		}

		if (CSimulationManager.instance.isSimulationComplete) {
			// Before the settled ball is done being watched, the pill shows the distance in
			// inches, yards × 36.
			uiPillPanel.Display(false, (int)(CSimulationManager.instance.CalculateDistanceYards(pin.transform.position, currentBall.transform.position) * 36f));
			uiDialsHUD.SetActive(true);
		}
		return false;
	}

	/// <summary>
	/// Shows the distance panels and line and waits for the watch-ball timer; it returns true only
	/// once that timer is done, after resetting it.
	/// </summary>
	protected override bool ProcessWatchShot_IsSimulationComplete() {
		_leaderboardMenuView.SetDistancePanelsActive(true);
		panelFade.FadeIn ();
		if (!distanceLine.gameObject.activeInHierarchy) {
			distanceLine.ReAttach();
			distanceLine.Present();
		}

		ktWatchBall.UpdateDeltaTime();
		if (ktWatchBall.isDone) {
			ktWatchBall.Reset();
			distanceLine.Hide();
			return true;
		}

		return false;
	}

	protected override void ProcessWatchShot_BallIsMidFlight() {
		if (_cameraBehaviour == CGolfCamera.CAMERA_BEHAVIOR.CAMERA_LAND_DYNAMIC) {
			// The dynamic landing camera is swapped for a static cut behind the ball's predicted
			// resting spot.
			golfCameraManager.SetBehaviorStaticCutBehindBall(false, currentBall.GetTrajectory().GetRestingPosition());
		} else {
			base.ProcessWatchShot_BallIsMidFlight();
		}
	}

	public override bool PostShot() {
		// The shot number runs across the whole game: with 3 players, round 2 and player 1 it is 3
		// × 1 + 1 = 4. It is computed before base.PostShot advances the turn.
		_challengeLeaderboard.PopulateLeaderboard(players.Count * (_turnController.CurrentRound - 1) + _turnController.CurrentPlayer, false, CGameScoreCard.POINTS_TYPE.INCHES);
		return base.PostShot();
	}

	public override void ResetGame() {
		base.ResetGame();
		distanceLine.Hide();
	}

	public override void ShutDownCleanUp() {
		base.ShutDownCleanUp();

		_golfFieldFairways.ShowRoughGameField(false);
		CGameManager.instance.UiHolder.GameSettings.SetGroundConditionSuperSoft(false, _savedGroundConditionSetting);
	}
}
