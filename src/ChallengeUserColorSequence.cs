/*
 * Hands out one profile colour per username, taking free palette colours in palette order and
 * putting them back in that order when a user is removed. Once every colour is taken, it cycles
 * through the palette instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using System;
using System.Linq;

public class ChallengeUserColorSequence {
	private readonly ColorSettings _colorSettings;

	private readonly Dictionary<string, Color> _userColorsMap = new Dictionary<string, Color>();
	private readonly List<Color> _availableColors = new List<Color>();

	public ChallengeUserColorSequence(ColorSettings colorSettings) {
		_colorSettings = colorSettings;
		_availableColors = new List<Color>(_colorSettings.ProfileColors);
	}

	public void SetUserWithColor(string username, Color color) {
		// Dictionary.Add throws if the username already has a colour; a colour close to no free
		// palette entry is recorded without removing anything.
		_userColorsMap.Add(username, color);

		int index = _availableColors.FindIndex(c => c.NearEquals(color, 4));
		if (index >= 0) {
			_availableColors.RemoveAt(index);
		}
	}

	public void RemoveUser(string username) {
		// An unknown username throws KeyNotFoundException here.
		Color colorToRelease = _userColorsMap [username];
		_userColorsMap.Remove(username);

		// The palette colour goes back among the free ones in palette order; a colour matching no
		// palette colour was never taken from the free list.
		int index = _colorSettings.ProfileColors.FindIndex(c => c.NearEquals(colorToRelease, 4));
		if (index >= 0) {
			// Inserts after the free colours that come earlier in the palette: with palette
			// [A,B,C,D], free [B,D] and C released (index 2), one free colour precedes it, so the
			// list becomes [B,C,D].
			_availableColors.Insert(_availableColors.Count(c => _colorSettings.ProfileColors.IndexOf(c) < index), _colorSettings.ProfileColors[index]);
		}
	}

	public Color GetUserColor(string username) {
		if (_userColorsMap.ContainsKey(username)) {
			return _userColorsMap[username];
		}

		Color colorToReturn = default;

		if (_availableColors.Count > 0) {
			colorToReturn = _availableColors[0];
			SetUserWithColor(username, colorToReturn);
		} else {
			// With no free colour left, the index comes from the mapped-user count: with 4 palette
			// colours and 4 users mapped it is (4+1) % 4 = 1.
			colorToReturn = _colorSettings.ProfileColors[(_userColorsMap.Count+1) % _colorSettings.ProfileColors.Count];
			SetUserWithColor(username, colorToReturn);
		}

		return colorToReturn;
	}
}
