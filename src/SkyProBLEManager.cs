/*
 * Static bridge between BLEInterface and the game for a swing sensor. StartService initialises the
 * interface and subscribes to its ready-status and swing events; StopService reverses that and
 * reports not-ready. A detected swing with a newer timestamp triggers a value read, and the read
 * handler logs each value by GUID, fills a SkyProClubData from three of them and raises
 * OnSkyProDataReady. Outgoing events are enqueued on UnityMainThreadDispatcher rather than invoked
 * directly inside the interface callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class SkyProBLEManager
{
	/// <summary>
	/// BleValuesReadHandler compares these keys with each value's guid upper-cased, so they must
	/// stay in upper case to match.
	/// </summary>
	private const string ClubheadSpeed = "79DF503E-4D36-4B26-A70B-6CDF51B50816";
	private const string HandSpeed = "218F9D45-0750-4FD4-84AD-1E0AB728F374";
	private const string SwingTempo = "E6FCE1AE-6EF3-40E6-B397-0FB654A8E7ED";
	private const string TimeToImpact = "88942203-949E-41EA-BE8B-483B1BF2FFE4";
	private const string ShaftLeanAddress = "9D3A3EE1-5846-4F23-B659-BD641D9D23B0";
	private const string ShaftLeanImpact = "8D65C1B0-9FD1-4937-A606-F7B890293A75";
	private const string ShaftAngleAddress = "BB220E48-5CFE-476D-878E-E0B002ED69F2";
	private const string ShaftAngleImpact = "229C6F32-E897-479A-8DF4-52EF9B9F0AE9";
	private const string BackwingLength = "34A2D576-AD54-4AFC-9D19-2D1B7592E6CB";
	private const string FaceAngleTop = "39E223AF-F327-4BB8-91EB-A6C310F7ABA0";
	private const string ShaftDirectionTop = "F29EB446-712B-4299-9A26-479FF44DB948";
	private const string FaceAngleHalfBack = "C8647978-EEC5-4947-AE43-5B6E1BFBFEC0";
	private const string FaceAngleHalfDown = "B2697CA0-8F8A-4320-A19E-03922E437B74";
	private const string InsidePlaneAngleHalfBack = "5C3D96B2-30EE-4E71-B044-42465E7D63CD";
	private const string InsidePlaneAngleHalfDown = "DD7D76CC-EE59-413E-8A92-54E2AA21D206";
	private const string FaceAngleImpact = "019FEAD5-C5C7-45D6-BB1B-B6E009C3ADC3";
	private const string AttackAngleImpact = "609A13A2-86BC-4F0D-8ED2-A152C2B73ACB";
	private const string PathDirectionImpact = "E1D428D1-7BE4-4B8E-8733-A996C184B2D2";
	private const string DynamicLoftImpact = "725E1740-FC83-11E7-8450-FEA9AA178066";
	private const string GlobalIdMS = "23E8619C-4FCC-48D1-AB0C-BE108F234751";
	private const string GlobalIdLS = "C4476C7F-0110-4F15-B302-972BBB027AB2";

	/// <summary>
	/// True from a detected swing until its values are read, the swing is dropped as stale, the
	/// sensor reports not ready or the service stops.
	/// </summary>
	public static bool IsReadInProgress { get; private set; }
	/// <summary>
	/// Timestamp of the last swing whose values were requested; a later swing is read only if its
	/// time is strictly greater.
	/// </summary>
	private static long _lastSwingTime;

	#region Events

    public static event Action<bool> OnStatusChanged;
	public static event Action OnSwingStarted;
	public static event Action<SkyProClubData> OnSkyProDataReady;

    #endregion
    #region Properties

    public static bool IsReady { get; private set; }
	public static bool IsRunning { get; private set; }
    #endregion
    static SkyProBLEManager()
	{
		IsReadInProgress = false;
	}

	#region Start/Stop

	/// <summary>
	/// Init runs before subscribing, so if it throws, the error is logged, no handlers are attached
	/// and IsRunning is not set; the handlers are added again on every call.
	/// </summary>
	public static void StartService()
	{
		try 
		{
			BLEInterface.Init ();
			BLEInterface.OnReadyStatus += OnReadyStatusChanged;
			BLEInterface.OnSwingDetected += OnSwingDetected;
			IsRunning = true;
			AppLog.Log ("SkyPro Service Started");
		} catch(Exception){AppLog.LogError ("SkyPro service was not inited!");}
	}

	public static void StopService()
	{
		try 
		{
			// Any exception here is swallowed; if Deinit throws, the handlers stay attached and
			// the flags keep their values.
			BLEInterface.Deinit ();
			BLEInterface.OnReadyStatus -= OnReadyStatusChanged;
			BLEInterface.OnSwingDetected -= OnSwingDetected;

			IsRunning = false;
			IsReady = false;
			IsReadInProgress = false;

			// The outer check skips the dispatcher when nobody listens; the inner ?. covers a
			// listener that unsubscribes before the queued action runs.
			if (OnStatusChanged != null) 
			{
				UnityMainThreadDispatcher.Instance().Enqueue(()=>
					OnStatusChanged?.Invoke(false));
			}

			AppLog.Log ("SkyPro Service Stopped");
		} catch{}
	}

	#endregion

	#region Events Handlers

	private static void OnSwingDetected(long time)
	{
		AppLog.Log ("SkyPro Swing detected. Time: "+time);
		// The flag is set before the staleness check, so it is briefly true even for a swing that
		// is then ignored.
		IsReadInProgress = true;

		if (OnSwingStarted != null) 
		{
			UnityMainThreadDispatcher.Instance().Enqueue(OnSwingStarted);
		}

		// Example: after a swing at 1000 has been read, another report at 1000 is skipped and
		// clears the flag.
		if(time > _lastSwingTime)
		{
			_lastSwingTime = time;

			AppLog.Log("SkyPro Read Values:");


			BLEInterface.ReadValues(BleValuesReadHandler);
		}
		else
		{
			IsReadInProgress = false;
		}
	}

	private static void OnReadyStatusChanged(bool result, string error)
	{
		AppLog.Log ("SkyPro Ready status: " + result+", error = "+error);
		// The status event fires only on an actual change; repeated reports of the same status are
		// only logged.
		bool changed = result != IsReady;
		IsReady = result;

		if (changed && OnStatusChanged != null) 
		{
			UnityMainThreadDispatcher.Instance().Enqueue(()=>
				OnStatusChanged?.Invoke(result));
		}

		// Losing readiness resets the last time to 0, so the next swing with any positive
		// timestamp is read.
		if (!result) 
		{
			_lastSwingTime = 0;
			IsReadInProgress = false;
		}
	}

	private static void BleValuesReadHandler(List<BLEValue> values)
	{
		StringBuilder strBuilder = new StringBuilder ("SKYPRO VALUES: [");
		StringBuilder rawDataStrBuilder = new StringBuilder ("RAW SKYPRO VALUES: [");

		// Only AngleOfAttack, ClubSpeed and DynamicLoft are set; the other known GUIDs only go
		// into the named log, and unknown ones only into the raw log.
		var clubData = new SkyProClubData ();

		for (int i = 0; i < values.Count; i++) 
		{
			rawDataStrBuilder.AppendFormat ("{0} : {1}", values[i].guid, values[i].val);

			switch(values[i].guid.ToUpper())
			{
				case AttackAngleImpact:
					// 57.29578 is 180/π, the radians-to-degrees factor; the log shows the unscaled
					// value.
					clubData.AngleOfAttack = values[i].val * 57.29578f;
					strBuilder.Append ("AngleOfAttack = " + values [i].val.ToString("F2"));
					break;

				case ClubheadSpeed:
					// The speed is scaled by 2.2369 for the club data, while the log keeps the raw
					// reading.
					clubData.ClubSpeed = values[i].val * 2.2369f;
					strBuilder.Append ("ClubheadSpeed = "+values[i].val.ToString("F2"));
					break;

				case DynamicLoftImpact:
					clubData.DynamicLoft = values[i].val * 57.29578f;
					strBuilder.Append ("DynamicLoftImpact = " + values [i].val.ToString("F2"));
					break;

				case HandSpeed:
					strBuilder.Append ("HandSpeed = "+values[i].val.ToString("F2"));
					break;

				case SwingTempo:
					strBuilder.Append ("SwingTempo = "+values[i].val.ToString("F2"));
					break;

				case TimeToImpact:
					strBuilder.Append ("TimeToImpact = "+values[i].val.ToString("F2"));
					break;

				case ShaftLeanAddress:
					strBuilder.Append ("ShaftLeanAddress = "+values[i].val.ToString("F2"));
					break;

				case ShaftLeanImpact:
					strBuilder.Append ("ShaftLeanImpact = "+values[i].val.ToString("F2"));
					break;

				case ShaftAngleAddress:
					strBuilder.Append ("ShaftAngleAddress = "+values[i].val.ToString("F2"));
					break;

				case ShaftAngleImpact:
					strBuilder.Append ("ShaftAngleImpact = "+values[i].val.ToString("F2"));
					break;

				case BackwingLength:
					strBuilder.Append ("BackwingLength = "+values[i].val.ToString("F2"));
					break;

				case FaceAngleTop:
					strBuilder.Append ("FaceAngleTop = "+values[i].val.ToString("F2"));
					break;

				case ShaftDirectionTop:
					strBuilder.Append ("ShaftDirectionTop = "+values[i].val.ToString("F2"));
					break;

				case FaceAngleHalfBack:
					strBuilder.Append ("FaceAngleHalfBack = "+values[i].val.ToString("F2"));
					break;

				case FaceAngleHalfDown:
					strBuilder.Append ("FaceAngleHalfDown = "+values[i].val.ToString("F2"));
					break;

				case InsidePlaneAngleHalfBack:
					strBuilder.Append ("InsidePlaneAngleHalfBack = "+values[i].val.ToString("F2"));
					break;

				case InsidePlaneAngleHalfDown:
					strBuilder.Append ("InsidePlaneAngleHalfDown = "+values[i].val.ToString("F2"));
					break;

				case FaceAngleImpact:
					strBuilder.Append ("FaceAngleImpact = "+values[i].val.ToString("F2"));
					break;

				case PathDirectionImpact:
					strBuilder.Append ("PathDirectionImpact = "+values[i].val.ToString("F2"));
					break;
			}
			// Separators go between entries, not after the last one.
			if(i != values.Count-1)
			{
				strBuilder.Append (", ");
				rawDataStrBuilder.Append (", ");
			}
		}

		strBuilder.Append ("]");
		rawDataStrBuilder.Append ("]");

		AppLog.Log (rawDataStrBuilder.ToString ());
		AppLog.Log (strBuilder.ToString ());

		// Cleared before the event is queued, so listeners never see a read in progress for data
		// they have just received.
		IsReadInProgress = false;

		if (OnSkyProDataReady != null) 
		{
			// A fresh clubData is built for each read and captured by the queued closure.
			UnityMainThreadDispatcher.Instance().Enqueue(()=>
				OnSkyProDataReady?.Invoke(clubData));
		}
	}

    #endregion
}
