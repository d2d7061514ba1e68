using UnityEngine;

/// <summary>
/// A countdown driven by the frame time: counting starts at the first UpdateDeltaTime and ends
/// once the wait has passed. isDone holds from then until DoOnce or Reset.
/// </summary>
public class CKitchenTimer
{
    public enum COUNTER_STATE { NOT_COUNTING, COUNTING, DONE }

    private float _waitSeconds;
    private float _elapsed;
    private bool _doneHandled;

    public CKitchenTimer(float waitSeconds)
    {
        _waitSeconds = waitSeconds;
    }

    public COUNTER_STATE CurrentState { get; private set; }

    public bool isDone
    {
        get { return CurrentState == COUNTER_STATE.DONE && !_doneHandled; }
    }

    public void OverideTimerToWaitValue(float waitSeconds)
    {
        _waitSeconds = waitSeconds;
    }

    public void UpdateDeltaTime()
    {
        if (CurrentState == COUNTER_STATE.DONE)
            return;
        CurrentState = COUNTER_STATE.COUNTING;
        _elapsed += Time.deltaTime;
        if (_elapsed >= _waitSeconds)
            CurrentState = COUNTER_STATE.DONE;
    }

    public void DoOnce()
    {
        _doneHandled = true;
    }

    public void Reset()
    {
        CurrentState = COUNTER_STATE.NOT_COUNTING;
        _elapsed = 0f;
        _doneHandled = false;
    }
}
