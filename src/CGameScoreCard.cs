/*
 * Records each player's score for each round of a game and turns those scores into a sorted
 * leaderboard and a final player ranking. SetUp stores the round count, players and points type,
 * then ResetLeaderboard builds one flat entry list, so round r of player p sits at p *
 * roundsToPlay + r. AddTrackSheetScore writes into that slot, and GetTrackSheetScores and
 * GetHighestScoreByPlayer read a player's block of slots. CreateFinalResultsByScore copies and
 * sorts the entries and reorders _rankedPlayers, which the place lookups and player1_Name then
 * read. SetUp must run before scores are added, because the flat list is null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Class that keeps track of game scores.
public class CGameScoreCard
{
	/// <summary>
	/// Flat per-round entries grouped by player in setup order, then by round.
	/// </summary>
	List<CLeaderboardEntry> _playerScores = null;
	/// <summary>
	/// Sorted copy made by CreateFinalResultsByScore; reset to null, so the place lookups return
	/// their fallback values until results exist.
	/// </summary>
	List<CLeaderboardEntry> _sortedPlayerScores = null;

	public enum POINTS_TYPE
	{
		YARDS,
		POINTS,
		INCHES,
		STROKES
	}

	public enum SORT_DIRECTION
	{
		ASCENDING,
		DESCENDING
	}


	// Sort the scores based on points in order of greatest to least? :
	SORT_DIRECTION sortDirection = SORT_DIRECTION.DESCENDING;

	/// <summary>
	/// Before results are created this is the first player given to SetUp, and afterwards the
	/// winner.
	/// </summary>
	public string player1_Name
	{
		get
		{
			if (_rankedPlayers != null && _rankedPlayers.Count > 0)
			{
				return _rankedPlayers[0].Name;
			}
			else
			{
				return string.Empty;
			}
		}
	}

	// RankedPlayers

	public IList<PLAYER> RankedPlayers
	{
		get { return _rankedPlayers.AsReadOnly(); }
	}

	private const string dateFormat = "MM/dd/yyyy";

	public POINTS_TYPE pointsType { get; private set; }

	public float DistanceToPin { get; private set; }

	public static string GetFormattedScoreWithUnits(float score, POINTS_TYPE scoreType)
	{
		switch (scoreType)
		{
		case POINTS_TYPE.YARDS:
			// Yards take the short unit text from UnitsConverter, points take a localized suffix,
			// and STROKES falls to the default case and gives an empty string.
			return string.Format("{0} {1}", GetFormattedScore(score, scoreType), UnitsConverter.CurrentDistanceUnitsShort);
		case POINTS_TYPE.POINTS:
			return string.Format("{0} {1}", GetFormattedScore(score, scoreType), LocalizationManager.GetLocalizedString("ChallengesMisc_Pts"));
		case POINTS_TYPE.INCHES:
			return GetFormattedScore(score, scoreType);
		default:
			break;
		}

		return string.Empty;
	}

	public static string GetFormattedScore(float score, POINTS_TYPE scoreType)
	{
		switch (scoreType)
		{
		case POINTS_TYPE.YARDS:
			// F0 rounds to a whole number with no decimals.
			return string.Format("{0:F0}", score);
		case POINTS_TYPE.POINTS:
			return string.Format("{0}", score);
		case POINTS_TYPE.INCHES:
			// The score is read as yards: 1.5 becomes 54 inches, which is 4 feet and 6 inches,
			// giving 4'6". The int casts truncate any fraction.
			score *= 36f;
			int feet = (int)score / 12;
			int insAfterFeet = (int)score - feet * 12;
			return feet.ToString() + "\'" + insAfterFeet.ToString() + "\"";
		default:
			break;
		}

		return string.Empty;
	}

	public string GetPlayerNameAtLeaderboardPlace(int place)
	{
		// Places are 1-based, so place 1 reads index 0.
		if (place == 0)
			return "value of 0 OutOfBounds";

		if (_sortedPlayerScores != null)
		{
			if (place > _sortedPlayerScores.Count)
			{ return "OutOfBounds"; }

			return _sortedPlayerScores[place - 1].playerName;
		}

		return null;
	}

	public string GetPlayerNameByWinningRank(int place)
	{
		if (place == 0)
			return "value of 0 OutOfBounds";

		if (_sortedPlayerScores != null)
		{
			// Reads the final player ranking rather than the per-round entries, and gives an empty
			// string when results have not been created.
			if (place > _rankedPlayers.Count)
			{ return "OutOfBounds"; }

			return _rankedPlayers[place - 1].Name;

		}

		return string.Empty;
	}

	public float GetPlayerScoreAtLeaderboardPlace(int place)
	{
		// -1 is also the score that an unplayed entry starts with.
		if (place == 0)
			return -1f;

		if (_sortedPlayerScores != null)
		{
			if (place > _sortedPlayerScores.Count)
			{ return -1f; }

			return _sortedPlayerScores[place - 1].score;
		}
		return -1f;
	}

	public string GetDateAtLeaderboardPlace(int place)
	{
		// invalidEntry is also the date that an unscored entry starts with.
		string returnString = invalidEntry;

		if (place == 0)
			return returnString;

		if (_sortedPlayerScores != null)
		{
			if (place > _sortedPlayerScores.Count)
			{ return returnString; }

			returnString = _sortedPlayerScores[place - 1].dateTime;
		}

		return returnString;

	}

	public DateTime CurrentDate { get; private set; }

	public void ResetLeaderboard()
	{
		// Restores the setup order and discards any ranking from earlier results.
		_rankedPlayers = new List<PLAYER>(_originPlayerList);
		// For example, 3 players and 4 rounds give 12 entries.
		int numberOfScoreEntries = _rankedPlayers.Count * roundsToPlay;

		_playerScores = new List<CLeaderboardEntry>(numberOfScoreEntries);

		for (int i = 0; i < _rankedPlayers.Count; ++i)
		{
			for (int k = 0; k < roundsToPlay; ++k)
			{
				// Each entry starts with a score of -1 and the date invalidEntry.
				_playerScores.Add(new CLeaderboardEntry { playerName = _rankedPlayers[i].Name });
			}
		}

		_sortedPlayerScores = null;
		CurrentDate = DateTime.Now;
	}

	public void SetUp(int rounds, List<PLAYER> players, POINTS_TYPE pointsType, float distanceToPin)
	{
		DistanceToPin = distanceToPin;

		roundsToPlay = rounds;
		_originPlayerList = new List<PLAYER>(players);
		this.pointsType = pointsType;

		ResetLeaderboard();
	}

	// This function presumes in this case that the players are sorted in the same order as the _rankedPlayers are.
	public void AddNewPlayer(PLAYER player)
	{
		// The new entries are appended, so the new player's index is the old player count; this
		// matches only while _rankedPlayers is still in setup order.
		_rankedPlayers.Add(player);

		for (int i = 0; i < roundsToPlay; ++i)
		{
			_playerScores.Add(new CLeaderboardEntry { playerName = player.Name });
		}
	}

	// Whenever any of these values are < 0, ignore them in the calculations.

	public IList<float> GetTrackSheetScores(int playerIdx)
	{
		List<float> scores = new List<float>();

		for (int i = 0; i < roundsToPlay; ++i)
		{
			// Negative scores, such as the default -1, mark unplayed rounds and are skipped.
			float score = _playerScores[playerIdx * roundsToPlay + i].score;
			if (score >= 0)
				scores.Add(score);
		}

		return scores.AsReadOnly();
	}

	public float GetHighestScoreByPlayer(int playerIdx, ChallengeScoringModes scoringMode)
	{
		var sortedList = _playerScores.GetRange(playerIdx * roundsToPlay, roundsToPlay);
		// Points or cumulative mode gives the sum of the non-negative scores, or -1 if there are
		// none. Otherwise the result is the best positive score: the minimum when ascending, the
		// maximum when descending, and 0 if there is none. sortDirection comes from the last
		// CreateFinalResultsByScore call and is DESCENDING before that.
		if (pointsType == POINTS_TYPE.POINTS || scoringMode == ChallengeScoringModes.Cumulative)
		{
			var finalList = sortedList.Where(entry => entry.score >= 0).ToList();
			return finalList.Count > 0 ? finalList.Sum(entry => entry.score) : -1f;
		}
		else
		{
			if (sortDirection == SORT_DIRECTION.ASCENDING)
			{
				var finalList = sortedList.Where(entry => entry.score > 0).ToList();
				return finalList.Count > 0 ? finalList.Min(entry => entry.score) : 0f;
			}
			else if (sortDirection == SORT_DIRECTION.DESCENDING)
			{
				var finalList = sortedList.Where(entry => entry.score > 0).ToList();
				return finalList.Count > 0 ? finalList.Max(entry => entry.score) : 0f;
			}
		}
		return 0f;
	}

	public void AddTrackSheetScore(int round, int playerIndex, float score)
	{
		_playerScores[playerIndex * roundsToPlay + round].score = score;
		// The date is stamped at the moment of the write, in MM/dd/yyyy form.
		_playerScores[playerIndex * roundsToPlay + round].dateTime = DateTime.Now.ToString(dateFormat);
	}

	int roundsToPlay = 0;
	List<PLAYER> _originPlayerList = new List<PLAYER>();

	// Keep a list of players, who are ranked according to their score, one the game has been completed.
	List<PLAYER> _rankedPlayers = new List<PLAYER>();

	// Resolve final positions which are determined based on score.
	// Also resolve total for cumulative scoring scenario.

	public void CreateFinalResultsByScore(bool isDescending, POINTS_TYPE pointsType, ChallengeScoringModes scoringMode)
	{
		sortDirection = isDescending ? SORT_DIRECTION.DESCENDING : SORT_DIRECTION.ASCENDING;

		_sortedPlayerScores = new List<CLeaderboardEntry>(_playerScores);

		if (sortDirection == SORT_DIRECTION.ASCENDING)
		{
			// Ascending order puts lower scores first and sends negative (unplayed) scores to the
			// end. In descending order -1 already sorts last.
			CReverseComparer crc = new CReverseComparer();
			_sortedPlayerScores.Sort(crc);
		}
		else
		{
			_sortedPlayerScores = _sortedPlayerScores.OrderByDescending(a => a.score).ToList();
		}

		List<PLAYER> newRankedPlayers = new List<PLAYER>();

		if (scoringMode == ChallengeScoringModes.Cumulative || pointsType == POINTS_TYPE.POINTS)
		{
			// Each player's total is the sum of their non-negative entries, or -1 if there are
			// none, and the totals are sorted in the same direction as the entries.
			var sortedPlayerTotals = _rankedPlayers.Select(player =>
			{
				var playerScoreList = _sortedPlayerScores.Where(entry => entry.playerName.Equals(player.Name) && entry.score >= 0).ToList();
				var totalScoreForPlayer = playerScoreList.Count > 0 ? playerScoreList.Sum(entry => entry.score) : -1f;
				return new CLeaderboardEntry { playerName = player.Name, score = totalScoreForPlayer };
			}).ToList();

			if (sortDirection == SORT_DIRECTION.ASCENDING)
			{
				CReverseComparer crc = new CReverseComparer();
				sortedPlayerTotals.Sort(crc);
			}
			else
			{
				sortedPlayerTotals = sortedPlayerTotals.OrderByDescending(entry => entry.score).ToList();
			}

			foreach (var entry in sortedPlayerTotals)
			{
				// Moving a matched player out of _rankedPlayers means each player is placed once.
				// The break leaves the inner loop right after the Remove.
				foreach (var player in _rankedPlayers)
				{
					if (player.Name.Equals(entry.playerName))
					{
						newRankedPlayers.Add(player);
						_rankedPlayers.Remove(player);
						break;
					}
				}
			}
		}
		else
		{
			// A player appears in many entries, so their first entry in the sorted order, which is
			// their best round, decides their place.
			foreach (var entry in _sortedPlayerScores)
			{
				foreach (var player in _rankedPlayers)
				{
					if (player.Name.Equals(entry.playerName))
					{
						newRankedPlayers.Add(player);
						_rankedPlayers.Remove(player);
						break;
					}
				}
			}
		}

		_rankedPlayers = newRankedPlayers;
	}

	public const string invalidEntry = "InvalidEntry";

	// Nested Class for leaderboard entry
	private class CLeaderboardEntry : IComparable<CLeaderboardEntry>
	{
		public string playerName;
		public float score;

		string dateAndTime;

		public CLeaderboardEntry()
		{
			playerName = "NoName"; score = -1; dateTime = invalidEntry;
		}

		public string dateTime { get; set; }

		/// <summary>
		/// Scores that NearEquals treats as equal compare as 0. Otherwise the higher score sorts
		/// first.
		/// </summary>
		public int CompareTo(CLeaderboardEntry other)
		{
			if (other == null)
				return 1;

			if (score.NearEquals(other.score, 4))
				return 0;

			if (score > other.score)
				return -1;
			else
				return 1;
		}
	}

	// Nested Class
	private class CReverseComparer : IComparer<CLeaderboardEntry>
	{
		/// <summary>
		/// A null A sorts first. For scores 3, -1 and 2 the result is 2, 3, -1, because negative
		/// scores go last and the rest ascend.
		/// </summary>
		public int Compare(CLeaderboardEntry A, CLeaderboardEntry B)
		{
			if (A == null)
				return -1;

			if (B == null)
				return 1;

			if (A.score.NearEquals(B.score, 4))
				return (int)SORT.SAME_LEVEL;

			if (A.score < 0)
				return 1;

			if (B.score < 0)
				return -1;

			if (A.score < B.score)
				return -1;
			else
				return 1;
		}
	}

	/// <summary>
	/// The values follow the comparer convention of positive, zero and negative return values.
	/// </summary>
	enum SORT
	{
		PRECEEDS = 1,
		SAME_LEVEL = 0,
		FOLLOWS = -1
	}
}
