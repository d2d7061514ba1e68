using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The rules the challenges rest on: whose turn, and how a score card ranks.</summary>
public class ChallengeRulesTests
{
    /// <summary>
    /// Lists every turn as "player.round", both counted from 1, until the controller reports
    /// Complete.
    /// </summary>
    private static string Turns(ChallengesTurnController turns)
    {
        var played = new List<string>();
        for (; !turns.Complete; turns.NextTurn())
            played.Add($"{turns.CurrentPlayer}.{turns.CurrentRound}");
        return string.Join(" ", played);
    }

    [Fact]
    public void TurnsGoPlayerByPlayerOrRoundByRoundAndAPlayerAddedLaterPlaysOn()
    {
        // CONSECUTIVE lets each player finish all rounds before the next player starts;
        // ROUND_ROBIN plays one round of every player at a time.
        Assert.Equal("1.1 1.2 1.3 2.1 2.2 2.3", Turns(new ChallengesTurnController(TurnOrderTypes.CONSECUTIVE, 2, 3)));
        Assert.Equal("1.1 2.1 3.1 1.2 2.2 3.2", Turns(new ChallengesTurnController(TurnOrderTypes.ROUND_ROBIN, 3, 2)));

        // With zero players the controller is complete at once, and each AddNewPlayer then plays
        // only that player's rounds.
        var kiosk = new ChallengesTurnController(TurnOrderTypes.CONSECUTIVE, 0, 2);
        Assert.True(kiosk.Complete);
        kiosk.AddNewPlayer();
        Assert.Equal("1.1 1.2", Turns(kiosk));
        kiosk.AddNewPlayer();
        Assert.Equal("2.1 2.2", Turns(kiosk));
        Assert.Equal(2, kiosk.PrevPlayer);
    }

    /// <summary>A card of two rounds: A's and B's scores; C has not played.</summary>
    private static CGameScoreCard Card(CGameScoreCard.POINTS_TYPE pointsType, float a1, float a2, float b1, float b2)
    {
        var card = new CGameScoreCard();
        card.SetUp(2, new[] { "A", "B", "C" }.Select((n, i) => new PLAYER(i, n, n, false, true)).ToList(), pointsType, 0f);
        // The first index is the round and the second the player, so A is player 0 and B player 1.
        card.AddTrackSheetScore(0, 0, a1);
        card.AddTrackSheetScore(1, 0, a2);
        card.AddTrackSheetScore(0, 1, b1);
        card.AddTrackSheetScore(1, 1, b2);
        return card;
    }

    [Fact]
    public void TheBestShotOrTheTotalRanksThePlayersAndOneWhoHasNotPlayedIsLast()
    {
        // Long drive: A drives 250 then out of bounds, B 200 and 210.
        var card = Card(CGameScoreCard.POINTS_TYPE.YARDS, 250f, 0f, 200f, 210f);
        // TopScore keeps each player's best shot, A 250 against B 210; Cumulative adds them, A 250
        // + 0 against B 410.
        card.CreateFinalResultsByScore(true, CGameScoreCard.POINTS_TYPE.YARDS, ChallengeScoringModes.TopScore);
        Assert.Equal("ABC", string.Concat(card.RankedPlayers.Select(p => p.Name)));
        Assert.Equal(250f, card.GetHighestScoreByPlayer(0, ChallengeScoringModes.TopScore));

        card.CreateFinalResultsByScore(true, CGameScoreCard.POINTS_TYPE.YARDS, ChallengeScoringModes.Cumulative);
        Assert.Equal("BAC", string.Concat(card.RankedPlayers.Select(p => p.Name)));
        // C has no shots, so C scores -1 and ranks below every real score.
        Assert.Equal(-1f, card.GetHighestScoreByPlayer(2, ChallengeScoringModes.Cumulative));

        // Closest to the pin ranks the least distance first, the player without a shot still last.
        card = Card(CGameScoreCard.POINTS_TYPE.INCHES, 5f, 8f, 9f, 2f);
        // Passing false ranks the lowest score first, B's 2 ahead of A's 5.
        card.CreateFinalResultsByScore(false, CGameScoreCard.POINTS_TYPE.INCHES, ChallengeScoringModes.TopScore);
        Assert.Equal("BAC", string.Concat(card.RankedPlayers.Select(p => p.Name)));
        // The value is in yards: 2.45 yd is 88.2 in, so 7 ft 4 in.
        Assert.Equal("7'4\"", CGameScoreCard.GetFormattedScore(2.45f, CGameScoreCard.POINTS_TYPE.INCHES));
    }
}
