/*
 * Extension helpers with no state of their own: tolerance comparisons, picking the element with
 * the largest or smallest key, array slicing, wind direction to angle, attaching localization to
 * UI texts, and comparing times to within a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionsMethods
{
	public static bool NearEquals(this float a, float b, int decimalPlaces = 4)
	{
		// Tolerance is 10 to the minus decimalPlaces, e.g. 0.0001 for the default 4; a difference
		// exactly that large is not near.
		var tolerance = 1f / Mathf.Pow(10, decimalPlaces);
		return Math.Abs(a - b) < tolerance;
	}

	public static bool NearEquals(this Color a, Color b, int decimalPlaces = 4)
	{
		var tolerance = 1f / Mathf.Pow(10, decimalPlaces);

		// All four channels, alpha included, must each fall within the tolerance.
		return Math.Abs(a.r - b.r) < tolerance &&
			Math.Abs(a.g - b.g) < tolerance &&
			Math.Abs(a.b - b.b) < tolerance &&
			Math.Abs(a.a - b.a) < tolerance;
	}

	public static T MaxBy<T>(this IEnumerable<T> collection,
		Func<T, float> selector)
	{
		// Ties keep the first item; an empty collection or keys never above float.MinValue give
		// default(T).
		var currentMax = float.MinValue;
		T max = default(T);
		foreach (var item in collection)
		{
			var value = selector(item);
			if (value > currentMax)
			{
				currentMax = value;
				max = item;
			}
		}
		return max;
	}

	public static T MinBy<T>(this IEnumerable<T> collection,
		Func<T, float> selector)
	{
		// As in MaxBy, empty input gives default(T).
		var currentMin = float.MaxValue;
		T min = default(T);
		foreach (var item in collection)
		{
			var value = selector(item);
			if (value < currentMin)
			{
				currentMin = value;
				min = item;
			}
		}
		return min;
	}

	public static T[] SubArray<T>(this T[] data, int index, int length)
	{
		var result = new T[length];
		Array.Copy(data, index, result, 0, length);
		return result;
	}

	public static int GetDegrees(this WeatherManager.WindDirection direction)
	{
		switch (direction)
		{
			// Angles count counterclockwise from east as 0; NONE and unlisted values share SOUTH's
			// 270.
			case WeatherManager.WindDirection.NONE:
			default:
				return 270;
			case WeatherManager.WindDirection.RANDOM:
				// Random.Range with int bounds excludes 8, giving one of 0, 45, ..., 315.
				return 45 * UnityEngine.Random.Range(0, 8);

			case WeatherManager.WindDirection.NORTH:
				return 90;
			case WeatherManager.WindDirection.NORTH_EAST:
				return 45;
			case WeatherManager.WindDirection.EAST:
				return 0;
			case WeatherManager.WindDirection.SOUTH_EAST:
				return 315;
			case WeatherManager.WindDirection.SOUTH:
				return 270;
			case WeatherManager.WindDirection.SOUTH_WEST:
				return 225;
			case WeatherManager.WindDirection.WEST:
				return 180;
			case WeatherManager.WindDirection.NORTH_WEST:
				return 135;
		}
	}

	public static void SetLocalizedText(this Text text, string locKey = null)
	{
		var localizedText = text.GetComponent<LocalizedText>();

		if (localizedText == null)
		{
			localizedText = text.gameObject.AddComponent<LocalizedText>();
		}
		localizedText.UpdateLocalization(locKey);
	}

	public static void SetLocalizedTextFormat(this Text text, string locKey = null, params object[] args)
	{
		var localizedText = text.GetComponent<LocalizedText>();

		if (localizedText == null)
		{
			localizedText = text.gameObject.AddComponent<LocalizedText>();
		}
		localizedText.UpdateLocalizationFormat(locKey, args);
	}

	public static void ResetLocalization(this Text text)
	{
		LocalizedText locTextComponent = text.GetComponent<LocalizedText>();

		// Unlike the setters, this adds no component when none is present.
		if (locTextComponent != null)
		{
			locTextComponent.ResetLocalization();
		}
	}

	public static bool IsEqualUpToSeconds(this DateTime date, DateTime other)
	{
		// Truncation means any gap under one second matches: 0.9 s apart is equal, exactly 1 s is
		// not.
		return (int)(date - other).TotalSeconds == 0;
	}
}
