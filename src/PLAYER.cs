/*
 * Immutable player description whose equality depends only on index, name and handedness.
 */
using UnityEngine;

public struct PLAYER
{
	public PLAYER(int playerIdx, string playerName, string shortName, bool isLeftHanded, bool isGuest, Data.User playerUser = null, Color playerColor = default(Color), string eventEmail = null)
	{
		Index = playerIdx;
		Name = playerName;
		ShortName = shortName;
		IsLHanded = isLeftHanded;
		EventEmail = eventEmail;
		PlayerColor = playerColor;
		IsGuest = isGuest;
		PlayerUser = playerUser;
	}
	
	public int Index { get; }
	public string Name { get; }
	public string ShortName { get; }
	public bool IsLHanded { get; }
	public string EventEmail { get; }
	public Color PlayerColor { get; }
	public bool IsGuest { get; }
	public Data.User PlayerUser { get; }
	
	/// <summary>
	/// Color, guest flag, user, email and ShortName are ignored, so players differing only there
	/// compare equal.
	/// </summary>
	public static bool operator ==(PLAYER first, PLAYER second) => 
		first.Index == second.Index
		&& first.IsLHanded == second.IsLHanded
		&& first.Name == second.Name;
	
	public static bool operator !=(PLAYER first, PLAYER second) => !(first == second);
	
	/// <summary>
	/// Combines the same three fields equality uses so equal players hash alike; a null Name
	/// throws.
	/// </summary>
	public override int GetHashCode()
	{
		return Index.GetHashCode() ^ Name.GetHashCode() ^ IsLHanded.GetHashCode();
	}
	
	/// <summary>
	/// Anything not a PLAYER, including null, is unequal.
	/// </summary>
	public override bool Equals(object obj)
	{
		return obj is PLAYER other && this == other;
	}
}
