/*
 * Maps fields between the Shot data entity and TFlightData in both directions. Shot to flight data
 * is a straight field copy. Flight data to Shot gets an instance from DataEntry.GetInstance keyed
 * by esnShotId and overwrites its fields. It also fills fields TFlightData has no value for with
 * fixed values: hole 0, unit "I", not favourite and game start at 0,0. Its total distance comes
 * from the rounded carry and roll. Dexterity is carried as "L" or "R" in Shot and as a bool in
 * TFlightData.
 */
using System;
using Data;

namespace Converters
{
	internal class ShotFlightDataConverter : Converter<Shot, TFlightData>
	{
		public ShotFlightDataConverter()
		{

		}

		public override TFlightData Convert(Shot shot)
		{
			TFlightData flightData = new TFlightData();
			flightData.esnShotId = shot.Id;
			flightData.backSpin = shot.BackSpin;
			flightData.totalSpeedMPH = shot.BallSpeed;
			flightData.launchAngle = shot.VerticalLaunchAngle;
			// Both horizontalAngle and side receive the horizontal launch angle; the reverse
			// conversion reads only side back.
			flightData.horizontalAngle = shot.HorizontalLaunchAngle;
			flightData.side = shot.HorizontalLaunchAngle;
			flightData.descentAngle = shot.DescentAngle;
			flightData.sideSpin = shot.SideSpin;
			flightData.clubSpeed = shot.ClubHeadSpeed;
			flightData.carry = shot.CarryDistance;
			flightData.roll = shot.RollDistance;
			flightData.offline = shot.Offline;
			flightData.maxHeight = shot.Altitude;
			flightData.smashFactor = shot.SmashFactor;
			flightData.attackAngle = shot.AngleOfAttack;
			flightData.dynamicLoft = shot.DynamicLoft;
			flightData.faceAngle = shot.FaceAngle;
			flightData.swingPath = shot.SwingPath;
			flightData.travelTime = shot.FlightTime;
			flightData.ClubInfo = shot.ClubInfo;
			flightData.dateOfHit = shot.ShotDate;
			// Any dexterity other than "L", null included, becomes right-handed.
			flightData.isLefty = shot.Dexterity == "L";
			flightData.carryPosX = shot.CarryPosX;
			flightData.carryPosY = shot.CarryPosY;
			flightData.totalPosX = shot.TotalPosX;
			flightData.totalPosY = shot.TotalPosY;
			flightData.courseConditionId = shot.CourseConditionId;
			flightData.targetDistance = shot.TargetDistance;
			flightData.remoteId3p = shot.RemoteId3p;
			flightData.partnerId3p = shot.PartnerId3p;
			flightData.clubHeadSpeed3p = shot.ClubHeadSpeed3p;
			flightData.attackAngle3p = shot.AttackAngle3p;
			flightData.dynamicLoft3p = shot.DynamicLoft3p;
			flightData.swingPath3p = shot.SwingPath3p;
			// The third-party face angle is stored as face-to-path in flight data, and the reverse
			// conversion maps it back to FaceAngle3p.
			flightData.faceToPath3p = shot.FaceAngle3p;
			flightData.weatherDataJson = shot.WeatherData;
			flightData.swingLength = shot.SwingLength;
			flightData.eventPlayer = shot.EventPlayer;
			flightData.eventPlayerEmail = shot.EventPlayerEmail;
			return flightData;
		}

		public override Shot Convert(TFlightData flightData)
		{
			// DataEntry decides which Shot instance is returned for this id. Every mapped field
			// below is then overwritten, so earlier values of those fields do not survive.
			Shot shot = DataEntry.GetInstance<Shot>(flightData.esnShotId);
			shot.BackSpin = flightData.backSpin;
			shot.BallSpeed = flightData.totalSpeedMPH;
			shot.VerticalLaunchAngle = flightData.launchAngle;
			shot.HorizontalLaunchAngle = flightData.side;
			shot.DescentAngle = flightData.descentAngle;
			shot.SideSpin = flightData.sideSpin;
			shot.HoleNumber = 0;
			shot.UnitOfMeasure = "I";
			shot.ClubHeadSpeed = flightData.clubSpeed;
			shot.CarryDistance = flightData.carry;
			shot.RollDistance = flightData.roll;
			// Carry and roll are rounded separately before summing. For example, carry 150.4 and
			// roll 10.4 give 150 + 10 = 160, while rounding their sum 160.8 would give 161.
			// Mathf.RoundToInt sends halves to the even integer.
			shot.TotalDistance = UnityEngine.Mathf.RoundToInt(flightData.carry) + UnityEngine.Mathf.RoundToInt(flightData.roll);
			shot.Offline = flightData.offline;
			shot.Altitude = flightData.maxHeight;
			shot.SmashFactor = flightData.smashFactor;
			shot.AngleOfAttack = flightData.attackAngle;
			shot.DynamicLoft = flightData.dynamicLoft;
			shot.FaceAngle = flightData.faceAngle;
			shot.SwingPath = flightData.swingPath;
			shot.FlightTime = flightData.travelTime;
			shot.IsFavorite = false;
			shot.ClubInfo = flightData.ClubInfo;
			shot.ShotDate = flightData.dateOfHit;
			// false maps to "R", mirroring the "L" check in the other direction.
			shot.Dexterity = flightData.isLefty ? "L" : "R";
			shot.GameXStart = 0;
			shot.GameYStart = 0;
			shot.CarryPosX = flightData.carryPosX;
			shot.CarryPosY = flightData.carryPosY;
			shot.TotalPosX = flightData.totalPosX;
			shot.TotalPosY = flightData.totalPosY;
			shot.CourseConditionId = flightData.courseConditionId;
			shot.TargetDistance = flightData.targetDistance;
			shot.RemoteId3p = flightData.remoteId3p;
			shot.PartnerId3p = flightData.partnerId3p;
			shot.ClubHeadSpeed3p = flightData.clubHeadSpeed3p;
			shot.AttackAngle3p = flightData.attackAngle3p;
			shot.DynamicLoft3p = flightData.dynamicLoft3p;
			shot.SwingPath3p = flightData.swingPath3p;
			shot.FaceAngle3p = flightData.faceToPath3p;
			shot.WeatherData = flightData.weatherDataJson;
			shot.SwingLength = flightData.swingLength;
			shot.EventPlayer = flightData.eventPlayer;
			shot.EventPlayerEmail = flightData.eventPlayerEmail;
			return shot;
		}
	}
}
