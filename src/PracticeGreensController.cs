/*
 * Runs the practice-greens mode. It places a green target at a distance drawn from the applied
 * settings, reports whether each shot lands on it, and records the result on the shot. Setup must
 * come first, because it fetches the views from the UI holder. ApplySettings then turns the mode
 * on, builds the first target and switches the ground to green. The ball lifecycle calls then
 * follow: BallReadyToHit, BallStartedFlight and BallEndedFlight. The target reports back through
 * ITargetHitResultReceiver.SetBallHitResult, which stores the result and the distance. ShutDown
 * removes the targets and restores the earlier ground condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Data;

public class PracticeGreensController : ITargetHitResultReceiver
{
    public const string GameModeName = "Practice_PracticeGreens";

    private PracticeGreensSettingsView _settingsView;
    private OfflinePanelTargetView _offlinePanelTargetView;
    private GreenTargetView _greenTargetView;
    private HitMissView _hitMissView;
    private DistanceToTargetView _distanceToTargetView;
    private GolfFieldFairwaysView _golfFieldFairways;

    private PracticeGreenSettings _settings;
    /// <summary>
    /// The grass type in use before green was forced, restored by ShutDown.
    /// </summary>
    private GrassManager.GrassType _savedGroundConditionSetting;
	private IPracticeAreaController _mainController;
    /// <summary>
    /// Set while a replayed flight has moved the target, so the next BallReadyToHit rebuilds the
    /// target at the live Distance instead of drawing a new one.
    /// </summary>
    private bool _isReplay = false;

    public PracticeAreaFieldType FieldType { get { return _settings.FieldType; } }
    public float Distance { get; private set; }
    public float MinDistance { get { return _settings.MinDistance; } }
    public float MaxDistance { get { return _settings.MaxDistance; } }

    public void Setup(IPracticeAreaController mainController)
    {
        _mainController = mainController;

        _greenTargetView = CGameManager.instance.UiHolder.GreenTargetView;
        _offlinePanelTargetView = CGameManager.instance.UiHolder.OfflinePanelTargetView;
        _hitMissView = CGameManager.instance.UiHolder.HitMissView;
        _distanceToTargetView = CGameManager.instance.UiHolder.DistanceToTargetView;
        _golfFieldFairways = CGameManager.instance.UiHolder.FairwaysFieldView;
        _settingsView = CGameManager.instance.UiHolder.PracticeGreensSettingsView;
        _settingsView.Setup(mainController);

        IsTurnedOn = false;
    }

    public void BallReadyToHit()
    {
        if(_isReplay)
        {
            // The replay changed only the target, not Distance, so this restores the target the
            // player was aiming at.
            SetupTargetDistance(Distance);
            _isReplay = false;
        }
        else
        {
            SetupNextTargetDistance();
        }

        _hitMissView.HideAll();
        // The distance is shown only when minimum and maximum differ, that is, when it was
        // randomized.
        _distanceToTargetView.Show(MinDistance != MaxDistance, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(Distance)));
    }

    public void BallStartedFlight()
    {
        if(CGameManager.instance.IsReplay)
        {
            List<TFlightData> flights = CFlightDataStorage.instance.GetFlights();
            // SelectedShot is 1-based, hence the -1.
            TFlightData flight = flights[CGameManager.instance.UiHolder.NumericDisplays.SelectedShot - 1];
            SetupTargetDistance(flight.targetDistance);
            _isReplay = true;
        }

        _distanceToTargetView.Show(false, 0);
    }

    public void BallEndedFlight(Transform ballTrans)
    {
        if (IsTurnedOn)
        {
            // This can call back into SetBallHitResult through the receiver handed to the target.
            _greenTargetView.CheckBall(ballTrans);
        }
    }

    public bool IsTurnedOn { get; private set; }

    public void ShutDown()
    {
        IsTurnedOn = false;
        // Resetting to the default makes a later ApplySettings with the same settings count as a
        // change instead of returning false.
        _settings = default (PracticeGreenSettings);
        _greenTargetView.RemoveTarget();
        _offlinePanelTargetView.RemoveTarget();
        _golfFieldFairways.ShowRoughGameField(false);
        CGameManager.instance.UiHolder.GameSettings.SetGroundConditionSuperSoft(false, _savedGroundConditionSetting);
        _distanceToTargetView.Show(false, 0);
    }

    public bool ApplySettings(PracticeGreenSettings settings)
    {
        AppLog.Log("Target practice, applied settings, field: " + settings.FieldType + " distance: " + settings.MinDistance);

        // Settings equal to the current ones change nothing, and the method returns false.
        if (_settings == settings)
        {
            return false;
        }

        IsTurnedOn = true;
        _settings = settings;

        _hitMissView.HideAll();
        SetupNextTargetDistance();

        _golfFieldFairways.ShowRoughGameField(true);
        _distanceToTargetView.Show(MinDistance != MaxDistance, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(Distance)));

        // The current grass type is saved only when it is not already green. Repeated applies
        // therefore keep the original type for ShutDown instead of overwriting it with green.
        if (GrassManager.instance.CurrentGrassType != GrassManager.GrassType.GRASS_TYPE_GREEN)
        {
            _savedGroundConditionSetting = GrassManager.instance.CurrentGrassType;
        }
        CGameManager.instance.UiHolder.GameSettings.SetGroundConditionSuperSoft(true, GrassManager.GrassType.GRASS_TYPE_GREEN); 

        return true;
    }

    void ITargetHitResultReceiver.SetBallHitResult(bool shotResult)
    {
        AppLog.Log(string.Format("Target practice shot result: {0}", shotResult));
        if (shotResult)
        {
            _hitMissView.ShowHit();
        }
        else
        {
            _hitMissView.ShowMiss();
        }

        // Replayed shots only show hit or miss, and stored flights and shots stay unchanged.
        if (!CGameManager.instance.IsReplay)
        {
            var flightData = CFlightDataStorage.instance.GetMostRecentFlight();
            // Stored here so a later replay of this flight can rebuild the same target in
            // BallStartedFlight.
            flightData.targetDistance = Distance;

            var lastShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
            lastShot.ChallengeScoreDetail = shotResult ? 1 : 0;
            lastShot.TargetDistance = Distance;
            lastShot.IsDirty = true;
				
			// Saved through the main controller first, then written to the database.
			_mainController.SaveShotData(lastShot);

            DatabaseManager.Update(lastShot);
        }
    }

    public static Vector3 GetFieldSize(PracticeAreaFieldType greenField)
    {
        // Diameters per field type go through UnitsConverter. Any unlisted type gets a unit scale.
        switch (greenField)
        {
            case PracticeAreaFieldType.Easy1: return new Vector3(UnitsConverter.Instance.GetDistance(50), UnitsConverter.Instance.GetDistance(50), 1f);
            case PracticeAreaFieldType.Easy2: return new Vector3(UnitsConverter.Instance.GetDistance(60), UnitsConverter.Instance.GetDistance(60), 1f);
            case PracticeAreaFieldType.Easy3: return new Vector3(UnitsConverter.Instance.GetDistance(70), UnitsConverter.Instance.GetDistance(70), 1f);
            case PracticeAreaFieldType.Med1:  return new Vector3(UnitsConverter.Instance.GetDistance(35), UnitsConverter.Instance.GetDistance(35), 1f);
            case PracticeAreaFieldType.Med2:  return new Vector3(UnitsConverter.Instance.GetDistance(45), UnitsConverter.Instance.GetDistance(45), 1f);
            case PracticeAreaFieldType.Med3:  return new Vector3(UnitsConverter.Instance.GetDistance(35), UnitsConverter.Instance.GetDistance(35), 1f);
            case PracticeAreaFieldType.Hard1: return new Vector3(UnitsConverter.Instance.GetDistance(20), UnitsConverter.Instance.GetDistance(20), 1f);
            case PracticeAreaFieldType.Hard2: return new Vector3(UnitsConverter.Instance.GetDistance(20), UnitsConverter.Instance.GetDistance(20), 1f);
            case PracticeAreaFieldType.Hard3: return new Vector3(UnitsConverter.Instance.GetDistance(15), UnitsConverter.Instance.GetDistance(15), 1f);
        }
        
        return Vector3.one;
    }

    private void SetupNextTargetDistance()
    {
        Distance = GetRandomTargetDistance();
        SetupTargetDistance(Distance);
    }

    private void SetupTargetDistance(float distance)
    {
        // Each view removes its old target before creating a new one, because GreenTargetView
        // keeps only the latest target.
        _greenTargetView.RemoveTarget();
        _greenTargetView.CreateTarget(_settings.FieldType, distance, this);

        _offlinePanelTargetView.RemoveTarget();
        _offlinePanelTargetView.CreateTarget(_settings.FieldType, distance);

        _mainController.UpdateTargetInfo(_settings.FieldType, distance);
    }

    private float GetRandomTargetDistance()
    {
        // Float Range includes both ends, so equal minimum and maximum always give that exact
        // distance.
        return UnityEngine.Random.Range(_settings.MinDistance, _settings.MaxDistance);
    }
}
