/*
 * Runs the fairway practice mode. Setup fetches the views from the game manager's UI holder.
 * ApplySettings stores new settings, sends the target size to the 3D field view and the offline
 * view, and turns the centerline off. BallEndedFlight scores each landed ball as a hit or miss and
 * saves the result into the last shot. ShutDown hides everything and restores the centerline.
 * Scoring happens only while _isFairwayTurnedOn is set, that is, after ApplySettings and before
 * ShutDown.
 */
using System;
using Data;
using UnityEngine;
using Platform;

public class FairwaysController
{
    public const string GameModeName = "Practice_Fairways";

    private FairwaysSettingsView _settingsView;
    private FairwaysOfflineView _offlineView;
    private HitMissView _hitMissView;

    private GolfFieldFairwaysView _golfFieldFairways;
	private GreensDetectService _detectService;
    private bool _isFairwayTurnedOn;
    private FairwaysSettings _settings;

    private bool _savedCenterlineSetting;
    private IPracticeAreaController _mainController;

    public PracticeAreaFieldType FieldType => _settings.FieldType;
    public float Distance => _settings.Distance;

    public void Setup(IPracticeAreaController mainController)
    {
        _mainController = mainController;
        _offlineView = CGameManager.instance.UiHolder.FairwaysOfflineView;
        
        _hitMissView = CGameManager.instance.UiHolder.HitMissView;
        _golfFieldFairways = CGameManager.instance.UiHolder.FairwaysFieldView;
        _settingsView = CGameManager.instance.UiHolder.FairwaysSettingsView;
        _settingsView.Setup(mainController);
        _isFairwayTurnedOn = false;
    }

    public void BallEndedFlight(Transform ballTrans)
    {
        if (_isFairwayTurnedOn)
        {
            // The GreensDetectService is found in the scene on the first landed ball and then
            // cached. If none exists, nothing is shown or saved, and the search is tried again on
            // the next ball.
            if (_detectService == null)
            {
                _detectService = UnityEngine.Object.FindObjectOfType(typeof(GreensDetectService)) as GreensDetectService;
            }

            if (_detectService != null)
            {
                var isHit = _detectService.CheckIsHit(ballTrans.position);
                if (isHit) { _hitMissView.ShowHit(); }
                else { _hitMissView.ShowMiss(); }

                // Replays still show hit or miss but leave the stored shot unchanged. A live shot
                // gets 1 for a hit and 0 for a miss, is marked dirty, and is written through both
                // the controller and the database.
                if (!CGameManager.instance.IsReplay)
                {
                    var shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                    shot.ChallengeScoreDetail = isHit ? 1 : 0;
                    shot.IsDirty = true;
                    _mainController.SaveShotData(shot);
                    DatabaseManager.Update(shot);
                }
            }
        }
    }

    public bool IsTurnedOn => _isFairwayTurnedOn;

    public void ShutDown()
    {
        _isFairwayTurnedOn = false;

        _golfFieldFairways.ShowFairways(false);
        _offlineView.Show(false);
        _hitMissView.HideAll();
        // Resetting to default means the next ApplySettings with non-default settings is treated
        // as a change.
        _settings = default(FairwaysSettings);
        CGameManager.instance.UiHolder.GameSettings.EnableCenterline(true, _savedCenterlineSetting);
    }

    public bool ApplySettings(FairwaysSettings settings)
    {
        AppLog.Log($"Fairway, applied settings, field: {settings.FieldType} distance: {settings.Distance}");

        // Settings equal to the current ones return false and rebuild nothing.
        if (_settings == settings)
        {
            return false;
        }

        // Captured before forcing the centerline off, and only while no fairway target is on, so a
        // second target never overwrites the original state with off; ShutDown puts it back.
        if (!_isFairwayTurnedOn)
        {
            _savedCenterlineSetting = CGameManager.instance.UiHolder.GameSettings.IsCenterlineEnabled;
        }

        _isFairwayTurnedOn = true;

        _settings = settings;

        _hitMissView.HideAll();
        _mainController.UpdateTargetInfo(_settings.FieldType, _settings.Distance);
        // 0.9144 turns yards into metres for the 3D view. Example: a 50-yard width becomes 45.72
        // m.
        _golfFieldFairways.SetDogTargetParams(settings.Width * 0.9144f, settings.Distance * 0.9144f, _settings.Angle);
        // The offline view gets the values through UnitsConverter.GetDistance, not the fixed metre
        // factor.
        _offlineView.SetDogTargetParams(UnitsConverter.Instance.GetDistance(settings.Width), UnitsConverter.Instance.GetDistance(settings.Distance), _settings.Angle);
        _golfFieldFairways.ShowFairways(true);
        _offlineView.Show(true);

        // The centerline stays off for as long as a fairway target is shown.
        CGameManager.instance.UiHolder.GameSettings.EnableCenterline(false, false);
        return true;
    }
}
