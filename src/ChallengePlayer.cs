/*
 * Data for one challenge entrant; a null PlayerUser makes a guest player.
 */
using UnityEngine;

public class ChallengePlayer
{
	public string         PlayerName;
	public string         ShortName;
	public Color          PlayerColor;
	public Data.User      PlayerUser;
	public bool           IsLefty;
}
