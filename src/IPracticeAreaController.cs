/*
 * Practice-area controller contract: set up, follow each ball from ready to hit through to the end
 * of flight, store shots, switch target field and distance, apply green and fairway settings,
 * report performance and shut down. Events signal when a sub-activity starts and finishes.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;

public interface IPracticeAreaController
{
    event System.Action OnNewSubActivityStartedEvent;
    event System.Action OnSubActivityFinishedEvent;

    PracticeAreaFieldType FieldType { get; }
    float Distance { get; }

    void Setup();

    bool IsTurnedOn { get; }

    bool IsPracticeGreensTurnedOn { get; }

    bool IsFairwaysTurnedOn { get; }

    void BallReadyToHit();

    void BallStartedFlight();

    void BallEndedFlight(Transform ballTrans);

    void SaveShotData(Shot shotdata);

    void UpdateTargetInfo(PracticeAreaFieldType fieldType, float distance);

    void OnHideSettings();

    void ApplyPracticeGreensSettings(PracticeGreenSettings settings);

    void ApplyFairwaysSettings(FairwaysSettings settings);

    List<PerformanceData> GetPerfomanceList();

    void ShutDown();
}
