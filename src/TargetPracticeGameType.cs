/*
 * Runs the target-practice challenge. The pin moves to the chosen distance, and a ring target
 * sized by difficulty sits on it. Each shot scores 100, 50, 25 or 0 points depending on how far
 * from the pin it stops. WatchShot scores once, when the simulation completes: it lights the ring
 * that was hit, records the points on the score card and leaderboard, and holds the result until
 * the watch-ball timer runs out, then clears the rings. PrepareTee refreshes the mini scoreboard
 * and restarts a pre-shot timer that TakeShot advances each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using XPOne;
using SwingFramework.Units;

public class TargetPracticeGameType : ChallengeGameBehaviour
{
	#region [[ Target Size Constants ]]
	
	public enum TARGET_DIFFICULTY
	{
		EASY,
		MEDIUM,
		HARD
	};
	//better to go with ints to avoid any float rounding issues
	const int pointsBullseye = 100;
	const int pointsRing1 = 50; 
	const int pointsRing2 = 25; 
	
	// Radius for each target ring
	float bullseyeRadiusYards;
	/// <summary>
	/// Ring radii are fractions of the outer radius. On MEDIUM (15 yards) the bullseye reaches
	/// about 5.06 yards, ring 1 about 10.03 and ring 2 the full 15.
	/// </summary>
	const float bullseyeRadiusScalar = 0.337524f;
	float ring01_RadiusYards;
	const float ring01_RadiusScalar = 0.668431f;
	float ring02_RadiusYards;
	const float ring02_RadiusScalar = 1.0f;
	
	
	//Target Materials
	readonly Material ringsNoGlow;
	readonly Material ringsBullseyeGlow;
	readonly Material ringsRing1Glow;
	readonly Material ringsRing2Glow;
	
	/// <summary>
	/// Outer radius of the target, in yards, for each difficulty.
	/// </summary>
	float radiusEasy = 30.0f;
	float radiusMedium = 15.0f;
	float radiusHard = 7.5f;

	readonly GameObject targetRings;
	#endregion
	
	private enum TARGET_RINGS
	{
		BULLSEYE,
		RING1,
		RING2,
		OB_NOGLOW
	};
	
	/// <summary>
	/// Set when the current shot has been scored and cleared by ResetTargetRings. WatchShot runs
	/// every frame, and this flag makes it score each shot once.
	/// </summary>
	private bool isTargetRingsGlowing = false;
	
	CKitchenTimer ktPreShotTimer;
	/// <summary>
	/// Length of the pre-shot timer that PrepareTee restarts.
	/// </summary>
	float preShotTimeSeconds = 5.0f;
	private bool lateShotCutComplete = false;
	
	public TargetPracticeGameType( float watchBallTimeSeconds, float winnerScreenTimeSeconds ) : base()
	{		
		// set which target meshes are visible
		PinManager pinManager = pin.GetComponent<PinManager>();
		if( pinManager != null )
		{
			pinManager.theGreen.SetActive( false );
			pinManager.yardMarkers.SetActive( false );
			pinManager.pinAndFlag.SetActive( true );
			pinManager.targetRings.SetActive( true );
			pinManager.SetToggleToPin();
		}
		// The four materials differ in which ring glows; TargetRingGlow swaps between them on the
		// target mesh.
		ringsNoGlow = Resources.Load("Targets/TargetEmpty", typeof(Material)) as Material;
		ringsBullseyeGlow = Resources.Load("Targets/TargetBullseye", typeof(Material)) as Material;
		ringsRing1Glow = Resources.Load("Targets/TargetRing01", typeof(Material)) as Material;
		ringsRing2Glow = Resources.Load("Targets/TargetRing02", typeof(Material)) as Material;
		targetRings = pinManager.targetRings;

		ktWatchBall.OverideTimerToWaitValue( watchBallTimeSeconds );
		ktWatchWinnerScreen.OverideTimerToWaitValue( winnerScreenTimeSeconds );
		ktPreShotTimer = new CKitchenTimer( preShotTimeSeconds );

		//the _challengeOptions is not part of the prefab, so have to activate here
		_challengeOptions.gameObject.SetActive( true );
	}

	public override void SetUp()
	{		
		base.SetUp();

		// Unknown difficulty values fall back to the easy radius.
		float radiusYards = ReturnDifficultyRadius( _challengeOptions.GetDifficultyTarget() );
		
		float yardsToPin = _challengeOptions.GetYardsToPin();
		// The pin is moved before the score card is set up, and the score card and the activity
		// record the same yards-to-pin value.
		MovePinToDistance(yardsToPin);

		scoreCard.SetUp( _turnController.RoundsCount, players, CGameScoreCard.POINTS_TYPE.POINTS, yardsToPin );

		_challengeLeaderboard.SetUp( _challengeOptions.Players.Count, 
		                            _turnController.RoundsCount, 
		                            scoreCard.DistanceToPin, 
		                            CGameManager.GAME_RULES_TYPE.Bullseye, 
		                            scoreCard,
		                            _challengeOptions.GetScoringMode(), 
		                            gamePlayersType,
		                            _challengeOptions.GetEventName(),
		                            _challengeOptions.IsEventEmailRequired());
		
		// these two must correspond
		float targetScale = radiusYards * 2.0f * 0.9144f; 
		
		// Resize the target in the word to match the radius of our choosing
		targetRings.transform.localScale = new Vector3( targetScale, targetScale, targetScale );
		
		// clean slate; no target
		ResetTargetRings();
		
		// set the target ring distances
		bullseyeRadiusYards = radiusYards * bullseyeRadiusScalar;
		ring01_RadiusYards = radiusYards * ring01_RadiusScalar;
		ring02_RadiusYards = radiusYards * ring02_RadiusScalar;
		

		uiPillPanel.Setup( CGameManager.GAME_RULES_TYPE.Bullseye );
		
		uiDialsHUD.SetActive( false );
	}

	protected override void StartActivity ()
	{
		base.StartActivity ();

		if (activity != null) {
			// Stores the pin distance on the activity and saves it at once, if an activity exists.
			activity.DistanceToTarget = _challengeOptions.GetYardsToPin();
			activity.IsDirty = true;
			DatabaseManager.InsertOrUpdate (activity);
		}
	}

	public override bool PrepareTee()
	{
		if( ! base.PrepareTee() )
		{
			return false;
		}

		tracerManager.ChangeTracerDisplay( TracerManager.TRACER_AMOUNT.NONE );
		
		if( ! _roundsAndTurnsView.IsActive() )
		{
			_roundsAndTurnsView.Show( true );
			IList<float> rangeRoundScores = scoreCard.GetTrackSheetScores( _turnController.CurrentPlayer - 1 );
			_roundsAndTurnsView.SetRoundsAndScores( players[_turnController.CurrentPlayer-1].Name, rangeRoundScores, _turnController.RoundsCount, CGameScoreCard.POINTS_TYPE.POINTS, (uint)_turnController.CurrentRound);
		}
				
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
				
				// The mini scoreboard always sums points across shots here, whatever scoring mode
				// was chosen. Rows with no name or a negative score are left blank.
				float playerScore = scoreCard.GetHighestScoreByPlayer( sortedPlayers[playerNumber].Index, ChallengeScoringModes.Cumulative );
				string endScoreString = playerScore + " " + LocalizationManager.GetLocalizedString("ChallengesMisc_Pts");
				
				if( !string.IsNullOrEmpty (playerName) && playerScore >= 0 ) {
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, playerName );
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, endScoreString );
				}
				else {
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, string.Empty );
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, string.Empty );
				}
			}
		}
		else
		{
			// Solo play lists the three best leaderboard places, each labelled by its date.
			for( int playerNumber = 0; playerNumber < 3; playerNumber++ )
			{
				string playerDate = scoreCard.GetDateAtLeaderboardPlace( playerNumber + 1 );              
				if( playerDate == CGameScoreCard.invalidEntry )
				{
					// no shots
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, string.Empty );
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, string.Empty );
				}
				else
				{
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 1, playerDate );
					string endScoreString = scoreCard.GetPlayerScoreAtLeaderboardPlace( playerNumber + 1 ) + " " + LocalizationManager.GetLocalizedString("ChallengesMisc_Pts");
					_uiMiniScoreBoard.UpdateDataRow( playerNumber, 2, endScoreString );
				}
			}
		}
		
		DoPillPreShot( true );

		
		ktPreShotTimer.Reset();
		


		uiDialsHUD.SetActive( false );
		uiClubSelect.SetActive( true );			
		
		return true;
	}
	
	public override bool TakeShot()
	{
		if( base.TakeShot() ) {
			return true;
		}

		// The pre-shot timer advances only while the base TakeShot has not finished.
		ktPreShotTimer.UpdateDeltaTime();	

		return false;
	}

	public override bool WatchShot()
	{
		// The base result is ignored; this method decides for itself when to leave the watch
		// phase.
		base.WatchShot();
		
		// new way measures in yards
		Vector2 pinPosition = new Vector2( pin.transform.position.x, pin.transform.position.z );
		Vector2 ballPosition = new Vector2( currentBall.transform.position.x, currentBall.transform.position.z );
		//Distance
		Vector2 dist = pinPosition - ballPosition;
		// Distance is measured flat, on x and z, in metres, then converted to yards. Scoring
		// therefore uses yards in either unit mode, while the pill shows the distance in the
		// current units.
		float distanceYards = dist.magnitude * 1.09361f; //CONVERT METER TO YARD

		if( CSimulationManager.instance.isSimulationComplete )
		{			
			if( ! isTargetRingsGlowing )
			{
				uiPillPanel.Display( false, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(CSimulationManager.instance.CalculateDistanceYards(pin.transform.position, currentBall.transform.position))) );
				
				uiDialsHUD.SetActive( true );
				
				isTargetRingsGlowing = true;
				
				// start the buttons fading into existence
				_leaderboardMenuView.SetDistancePanelsActive( true );
				panelFade.FadeIn();
				
				
				int shotScore = CalculateShotScore( distanceYards );
				
				// In a replay the ring still lights, but no points are added. lastShotScore
				// receives the distance in yards, while the score card receives the points.
				if( ! isReplay )
				{
					lastShotScore = distanceYards;
					scoreCard.AddTrackSheetScore( _turnController.CurrentRound-1, _turnController.CurrentPlayer-1, shotScore );
					UpdateChallengeScore( shotScore );
					_challengeLeaderboard.PopulateLeaderboard( (players.Count * (_turnController.CurrentRound-1)) + _turnController.CurrentPlayer, true, CGameScoreCard.POINTS_TYPE.POINTS );
				}
			}				
			
			// target stuff sticks around a sec to show our work
			ktWatchBall.UpdateDeltaTime();
			// Once the watch-ball timer has run, the target returns to its unlit state and the
			// timer is rewound for the next shot before the method moves on.
			if( ktWatchBall.isDone )
			{
				ResetTargetRings();			
				ktWatchBall.Reset();
				
				// Go to winner screen
				return true;
			}
		}
		
		return false;
	}
	
	public override bool SetNextTurn()
	{
		lateShotCutComplete = false;
		return base.SetNextTurn();
	}
	
	/// <summary>
	/// Rings are checked from the inside out with strict comparisons, so a ball exactly on a
	/// boundary gets the outer ring. On MEDIUM, 5.0 yards scores 100, 7 scores 50, 12 scores 25,
	/// and 15 or more scores 0.
	/// </summary>
	private int CalculateShotScore( float distanceYards )
	{
		// Which shot is closer?
		if( distanceYards < bullseyeRadiusYards )
		{
			TargetRingGlow( TARGET_RINGS.BULLSEYE );
			return pointsBullseye;
		}
		else if( distanceYards < ring01_RadiusYards )
		{
			TargetRingGlow( TARGET_RINGS.RING1 );
			return pointsRing1;
		}
		else if( distanceYards < ring02_RadiusYards )
		{
			TargetRingGlow( TARGET_RINGS.RING2 );
			return pointsRing2;
		}
		
		TargetRingGlow( TARGET_RINGS.OB_NOGLOW );
		return 0;
	}
	
	private float ReturnDifficultyRadius( TARGET_DIFFICULTY difficulty )
	{
		switch( difficulty ) {
		case TARGET_DIFFICULTY.EASY:
			return radiusEasy;
		case TARGET_DIFFICULTY.MEDIUM:
			return radiusMedium;
		case TARGET_DIFFICULTY.HARD:
			return radiusHard;
		default:
			return radiusEasy;
		}
	}
	
	/// <summary>
	/// Shows the unlit material and re-arms scoring for the next shot.
	/// </summary>
	private void ResetTargetRings()
	{
		TargetRingGlow( TARGET_RINGS.OB_NOGLOW );
		isTargetRingsGlowing = false;
	}
	
	/// <summary>
	/// Each call fetches the MeshRenderer on the target rings and replaces its material with the
	/// one for the given ring.
	/// </summary>
	private void TargetRingGlow( TARGET_RINGS whichRing )
	{
		switch( whichRing ) 
		{
		case TARGET_RINGS.OB_NOGLOW:
			targetRings.GetComponent<MeshRenderer>().material = ringsNoGlow;
			break;
		case TARGET_RINGS.BULLSEYE:
			targetRings.GetComponent<MeshRenderer>().material = ringsBullseyeGlow;
			break;
		case TARGET_RINGS.RING1:
			targetRings.GetComponent<MeshRenderer>().material = ringsRing1Glow;
			break;
		case TARGET_RINGS.RING2:
			targetRings.GetComponent<MeshRenderer>().material = ringsRing2Glow;
			break;
		}
	}	
}
