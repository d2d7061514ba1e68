/*
 * Runs the long-drive challenge on top of ChallengeGameBehaviour. The chosen difficulty sets a
 * fairway width. Each finished shot scores its rounded carry plus roll if the ball stops inside
 * that width, and 0 otherwise, and the score feeds the score card, the challenge score and the
 * leaderboards. PrepareTee rebuilds the mini scoreboard before each shot, WatchShot scores once
 * per shot after the simulation finishes, and PostShot refreshes the leaderboard. The constructor
 * creates a markup view and a bigboards view, and ShutDownCleanUp destroys them.
 */
using System;
using Data.Challenges;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TOUI.Components;
using SwingFramework;
using SwingFramework.Units;
using Object = UnityEngine.Object;

public class LongDriveGameType : ChallengeGameBehaviour
{
	#region member variables

	/// <summary>
	/// Each value is the fairway width used for scoring: SetUp casts it straight to a float, so
	/// EASY gives a field 100 wide and HARD one 50 wide.
	/// </summary>
	public enum LONGDRIVE_DIFFICULTY
	{
		EASY	= 100,
		MEDIUM	= 75,
		HARD	= 50
	};

	float fieldWidthYards;
	/// <summary>
	/// Set once the current shot has been scored and cleared in PrepareTee. WatchShot runs every
	/// frame, and this flag makes it add each shot to the score card only once.
	/// </summary>
	bool _isPillPanelWasShowing = false;

	readonly LongDriveMarkupView _markupView;
	readonly LongDriveBigboardsView _bigboardsView;

	#endregion

	#region Public Functions (called by GameManager)

	/// <summary>
	/// Hides the pin, green, target rings and yard markers, since a long drive has no target, and
	/// overrides the wait times for watching the ball and for the winner screen.
	/// </summary>
	public LongDriveGameType( float watchBallTimeSeconds, float winnerScreenTimeSeconds ) : base()
	{
		ktWatchBall.OverideTimerToWaitValue( watchBallTimeSeconds );
		ktWatchWinnerScreen.OverideTimerToWaitValue( winnerScreenTimeSeconds );

		// set which target meshes are visible
		PinManager pinManager = pin.GetComponent<PinManager>();
		if( pinManager != null )
		{
			pinManager.pinAndFlag.SetActive( false );
			pinManager.theGreen.SetActive( false );
			pinManager.targetRings.SetActive( false );
			pinManager.yardMarkers.SetActive( false );
			//--check to see which mesh to toggle down
			pinManager.SetToggleToPin();
			pinManager.SetToggleToMarkers();
		}

		_bigboardsView = LongDriveBigboardsView.Create();
		_markupView = LongDriveMarkupView.Create();
		
		//the _challengeOptions is not part of the prefab, so have to activate here
		_challengeOptions.gameObject.SetActive( true );
	}

	public override void SetUp()
	{		
		base.SetUp();

		// The same difficulty sets both the scoring width and the markup the markup view shows.
		fieldWidthYards = (float)_challengeOptions.GetDifficultyLongDrive();
		_markupView.SetMarkup(_challengeOptions.GetDifficultyLongDrive());

		// Scores are tracked in yards, with a distance to pin of 0.
		scoreCard.SetUp( _turnController.RoundsCount, players, CGameScoreCard.POINTS_TYPE.YARDS, 0f );
		
		_challengeLeaderboard.SetUp( _challengeOptions.Players.Count, 
		                            _turnController.RoundsCount, 
		                            scoreCard.DistanceToPin, 
		                            CGameManager.GAME_RULES_TYPE.LongDrive, 
		                            scoreCard,
		                            _challengeOptions.GetScoringMode(), 
		                            gamePlayersType,
		                            _challengeOptions.GetEventName(),
		                            _challengeOptions.IsEventEmailRequired());

		uiPillPanel.Setup( CGameManager.GAME_RULES_TYPE.LongDrive );
		
		uiDialsHUD.SetActive( false );
	}

	#endregion

	public override bool PrepareTee ()
	{
		if( ! base.PrepareTee() )
		{
			return false;
		}

		_isPillPanelWasShowing = false;
		tracerManager.ChangeTracerDisplay( TracerManager.TRACER_AMOUNT.NONE );
		
		if( ! _roundsAndTurnsView.IsActive() )
		{
			_roundsAndTurnsView.Show( true );
			IList<float> rangeRoundScores = scoreCard.GetTrackSheetScores( _turnController.CurrentPlayer - 1 );
			_roundsAndTurnsView.SetRoundsAndScores( players[_turnController.CurrentPlayer-1].Name, rangeRoundScores, _challengeOptions.GetNumberOfRounds(), CGameScoreCard.POINTS_TYPE.YARDS, (uint)_turnController.CurrentRound );
		}

		// Multiplayer lists up to the three best-ranked players. A score of exactly 0 comes from
		// an out-of-bounds drive and is shown as OB.
		if( gamePlayersType == GAME_TYPE.MULTI_PLAYER )
		{
			int rowsToUpdate = players.Count;
			if( players.Count > 3 ) {
				rowsToUpdate = 3;
			}
			
			IList<PLAYER> sortedPlayers = scoreCard.RankedPlayers;
			for( int playerNumber = 0; playerNumber < rowsToUpdate; playerNumber++ )
			{
				string playerName = scoreCard.GetPlayerNameByWinningRank( playerNumber + 1 );
				float playerScore = scoreCard.GetHighestScoreByPlayer( sortedPlayers[playerNumber].Index, _challengeOptions.GetScoringMode() );
				
				if( playerScore < 0 )
				{
					// no shots
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, string.Empty );
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, string.Empty );
					continue;
				}
				
				string playerScoreString = !playerScore.NearEquals(0.0f, 4) ? string.Format ("{0} {1}", playerScore, UnitsConverter.CurrentDistanceUnitsShort ) : "OB";
				
				_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, playerName );
				_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, playerScoreString );
			}
		}
		else
		{
			// Solo play lists the three best leaderboard places, each labelled with its rank and
			// date instead of a name.
			for( int playerNumber = 0; playerNumber < 3; playerNumber++ )
			{
				string playerDate = scoreCard.GetDateAtLeaderboardPlace( playerNumber + 1 );
				
				
				if( playerDate == CGameScoreCard.invalidEntry )
				{
					// no shots
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, string.Empty );
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, string.Empty );
					continue;
				}
				
				_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, (playerNumber + 1) + ". " + playerDate );
				
				float score = scoreCard.GetPlayerScoreAtLeaderboardPlace( playerNumber + 1 );
				string playerScoreString = !score.NearEquals(0.0f, 4) ? string.Format ("{0} {1}", score, UnitsConverter.CurrentDistanceUnitsShort ) : "OB";
				_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, playerScoreString );
			}
		}

		uiDialsHUD.SetActive( false );
		uiClubSelect.SetActive( true );

		return true;
	}
	
	public override bool WatchShot()
	{
		// A true result from base.WatchShot is passed straight on, and no scoring happens in that
		// frame.
		if( base.WatchShot() )
		{
			return true;
		}

		// Code here relies on a full simulation animation.
		if( CSimulationManager.instance.isSimulationComplete
			&& !_isPillPanelWasShowing )
		{
			TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();

			float carry = UnitsConverter.Instance.GetDistance(flightData.carry);
			float roll = UnitsConverter.Instance.GetDistance(flightData.roll);

			// Carry and roll are rounded separately before they are added: 230.6 and 12.4 give 231
			// + 12 = 243.
			float distanceYards = Mathf.RoundToInt(carry) + Mathf.RoundToInt(roll);

			Vector3 ballPos = currentBall.gameObject.transform.position;
			// The ball must stop within half the field width on either side of the pin's x. In
			// imperial mode the width is converted from yards to metres with 0.9144; in metric
			// mode it is used as metres, which matches the markup's scaling. MEDIUM in imperial
			// allows 75 × 0.9144 × 0.5 = 34.29 on each side.
			if( ballPos.x < pin.transform.position.x + fieldWidthYards * (UnitsConverter.Instance.IsMetricsEnabled ? 1.0f : 0.9144f) * 0.5f &&
			    ballPos.x > pin.transform.position.x - fieldWidthYards * (UnitsConverter.Instance.IsMetricsEnabled ? 1.0f : 0.9144f) * 0.5f )
			{
				// A replay shows the distance again but never adds a second score.
				if( ! isReplay )
				{
					scoreCard.AddTrackSheetScore( _turnController.CurrentRound-1, _turnController.CurrentPlayer-1, distanceYards );
				}
				uiPillPanel.Display( false, Mathf.RoundToInt(carry) + Mathf.RoundToInt(roll) );
			}
			else // ball went outside fairway
			{
				if( ! isReplay )
				{
					distanceYards = 0;
					scoreCard.AddTrackSheetScore( _turnController.CurrentRound-1, _turnController.CurrentPlayer-1, 0 );
				}
				uiPillPanel.Display( false, 0 );
			}

			if( ! isReplay )
			{
				lastShotScore = distanceYards;
				UpdateChallengeScore( distanceYards );
			}

			uiDialsHUD.SetActive( true );
			_isPillPanelWasShowing = true;
		}

		return false;
	}

	public override bool PostShot()
	{
		// The index is the 1-based count of turns taken: with 3 players, round 2 and player 2, it
		// is 3 × 1 + 2 = 5.
		_challengeLeaderboard.PopulateLeaderboard( (players.Count * (_turnController.CurrentRound-1)) + _turnController.CurrentPlayer, true, CGameScoreCard.POINTS_TYPE.YARDS );
		
		return base.PostShot();
	}

	protected override bool ProcessWatchShot_IsSimulationComplete()
	{
		// start the buttons fading into existence
		_leaderboardMenuView.SetDistancePanelsActive( true );
		return base.ProcessWatchShot_IsSimulationComplete();
	}

	public override void ShutDownCleanUp ()
	{		
		// Both views are created separately from this object, so they are destroyed here, before
		// the base cleanup.
		if (_bigboardsView != null) {
			_bigboardsView.DestroyView ();
		}

		if (_markupView != null) {
			_markupView.DestroyView ();
		}

		base.ShutDownCleanUp ();
	}
}
