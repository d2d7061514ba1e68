using UnityEngine;

/// <summary>
/// Flies each measured shot frame by frame. A new shot is stored in CFlightDataStorage as it is
/// launched, and its carry, roll, offline and height grow in it as the ball flies; a replay flies a
/// stored shot again without changing it.
/// </summary>
public class CSimulationManager : MonoBehaviour
{
    public static CSimulationManager instance;

    [SerializeField] private CBall _ball;
    [SerializeField] private Vector3 _teePosition;

    private bool _ballTracerHasColor;

    public bool ballLaunched { get; private set; }
    public bool ballHasLanded { get; private set; }
    /// <summary>
    /// False from a launch until the ball rests.
    /// </summary>
    public bool isSimulationComplete { get; private set; } = true;
    /// <summary>
    /// Balls launched while this is on land on super-soft ground (a green's): little bounce and roll.
    /// </summary>
    public bool isGroundSuperSoft { get; set; }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ignored while a ball is in play (launched and not yet reset).
    /// </summary>
    public void LaunchBall(TFlightData flight)
    {
        if (ballLaunched)
            return;
        CFlightDataStorage.instance.AddFlight(flight);
        Launch(flight);
    }

    public void ReplayFlight(TFlightData flight)
    {
        if (ballLaunched)
            return;
        Launch(new TFlightData
        {
            totalSpeedMPH = flight.totalSpeedMPH, launchAngle = flight.launchAngle,
            horizontalAngle = flight.horizontalAngle, backSpin = flight.backSpin, sideSpin = flight.sideSpin
        });
    }

    private void Launch(TFlightData flight)
    {
        ballLaunched = true;
        ballHasLanded = false;
        isSimulationComplete = false;
        _ball.Launch(flight, _teePosition, isGroundSuperSoft);
    }

    private void Update()
    {
        if (isSimulationComplete)
            return;
        _ball.Fly(Time.deltaTime);
        ballHasLanded = _ball.HasLanded;
        isSimulationComplete = _ball.IsResting;
    }

    /// <summary>
    /// Puts the ball back on the tee for the next shot.
    /// </summary>
    public void ResetScene()
    {
        ballLaunched = false;
        ballHasLanded = false;
        _ball.transform.position = _teePosition;
    }

    public void SetBallTracerHasColor(bool hasColor)
    {
        _ballTracerHasColor = hasColor;
    }

    /// <summary>
    /// Distance over the ground between two world positions, in yards.
    /// </summary>
    public float CalculateDistanceYards(Vector3 from, Vector3 to)
    {
        return new Vector2(to.x - from.x, to.z - from.z).magnitude * 1.0936133f;
    }
}
