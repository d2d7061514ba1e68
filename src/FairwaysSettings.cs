/*
 * Describes a practice fairway by field type and distance, deriving its width and angle from the
 * type; equality checks the type exactly and the distance approximately.
 */
using UnityEngine;

public struct FairwaysSettings
{
	public PracticeAreaFieldType FieldType;

	public float Distance;

	public float Width
	{
		get
		{
			switch (FieldType)
			{
			default:
				// Any type not matched below, such as an Easy one, gets the widest fairway, 65.
				return 65f;
			case PracticeAreaFieldType.Med1:
			case PracticeAreaFieldType.Med2:
			case PracticeAreaFieldType.Med3:
				return 40f;
			case PracticeAreaFieldType.Hard1:
			case PracticeAreaFieldType.Hard2:
			case PracticeAreaFieldType.Hard3:
				return 20f;
			}
		}
	}

	public static float GetAngle(PracticeAreaFieldType field)
	{
		switch (field)
		{
		default:
			// Types ending in 2, and any unlisted type, stay straight; those ending in 1 turn to
			// -30 and those ending in 3 to 30.
			return 0f;
		case PracticeAreaFieldType.Easy1:
		case PracticeAreaFieldType.Med1:
		case PracticeAreaFieldType.Hard1:
			return -30f;
		case PracticeAreaFieldType.Easy3:
		case PracticeAreaFieldType.Med3:
		case PracticeAreaFieldType.Hard3:
			return 30f;
		}
	}

	public float Angle => GetAngle(FieldType);

	public static bool operator ==(FairwaysSettings left, FairwaysSettings right)
	{
		// Distance goes through NearEquals with argument 4, so tiny float drift doesn't make two
		// settings unequal.
		return left.FieldType == right.FieldType && left.Distance.NearEquals(right.Distance, 4);
	}

	public static bool operator !=(FairwaysSettings left, FairwaysSettings right)
	{
		return !(left == right);
	}
}
