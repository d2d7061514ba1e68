/*
 * Booleans are stored in PlayerPrefs as the ints 1 and 0.
 */
using UnityEngine;

public class PlayerPrefsX
{
	public static void SetBool(string name, bool booleanValue)
	{
		PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
	}

	public static bool GetBool(string name)
	{
		return GetBool(name, false);
	}

	public static bool GetBool(string name, bool defaultValue)
	{
		if (PlayerPrefs.HasKey(name))
		{
			// Only a stored 1 reads as true; a missing key gives the default, false in the
			// one-argument overload.
			return PlayerPrefs.GetInt(name) == 1;
		}
		return defaultValue;
	}
}
