using UnityEngine;

/// <summary>
/// The golf ball in flight: gravity, air drag and lift from its spin, then bounces and roll until it
/// rests. World units are metres: x to the right, y up, z down the range from the tee.
/// </summary>
public class CBall : MonoBehaviour
{
    private const float Mass = 0.04593f;
    private const float Radius = 0.02134f;
    private const float AirDensity = 1.225f;
    private const float AirViscosity = 1.5e-5f;
    private const float Gravity = 9.81f;
    private const float SpinDecaySeconds = 25f;
    private const float Restitution = 0.35f;
    private const float RollingFriction = 0.15f;
    private const float SuperSoftRestitution = 0.1f;
    private const float SuperSoftKeep = 0.25f;
    private const float SuperSoftRollingFriction = 0.6f;
    private const float YardsPerMetre = 1.0936133f;
    private const float RpmToRadPerSecond = Mathf.PI / 30f;
    private const float StepSeconds = 0.002f;

    private TFlightData _flight;
    private TFlightTrajectory _trajectory = new TFlightTrajectory();
    private Vector3 _tee;
    private Vector3 _velocity;
    private Vector3 _backSpinAxis;
    private float _backSpin;
    private float _sideSpin;
    private float _time;
    private float _carryMetres;
    private bool _rolling;
    private bool _isGroundSuperSoft;
    private BallMarkerUGUI _marker;

    public bool HasLanded { get; private set; }
    public bool IsResting { get; private set; }

    public TFlightTrajectory GetTrajectory()
    {
        return _trajectory;
    }

    /// <summary>
    /// Sets the ball off from the tee with the flight's ball speed, launch and horizontal angles and
    /// spins; the flight's results are written to it as the ball flies. Super-soft ground takes most
    /// of the ball's speed at each bounce and brakes its roll harder.
    /// </summary>
    public void Launch(TFlightData flight, Vector3 tee, bool isGroundSuperSoft)
    {
        _flight = flight;
        _isGroundSuperSoft = isGroundSuperSoft;
        _tee = tee;
        transform.position = tee;
        _trajectory = new TFlightTrajectory();
        flight.trajectory = _trajectory;
        float speed = flight.totalSpeedMPH * 0.44704f;
        Quaternion direction = Quaternion.Euler(-flight.launchAngle, flight.horizontalAngle, 0f);
        _velocity = direction * Vector3.forward * speed;
        Vector3 heading = Quaternion.Euler(0f, flight.horizontalAngle, 0f) * Vector3.forward;
        _backSpinAxis = Vector3.Cross(heading, Vector3.up);
        _backSpin = flight.backSpin * RpmToRadPerSecond;
        _sideSpin = flight.sideSpin * RpmToRadPerSecond;
        _time = 0f;
        _rolling = HasLanded = IsResting = false;
        flight.carry = flight.roll = flight.offline = flight.maxHeight = 0f;
        AddPoint();
    }

    /// <summary>
    /// Moves the ball on by the given time.
    /// </summary>
    public void Fly(float seconds)
    {
        for (float t = 0f; t < seconds && !IsResting; t += StepSeconds)
            Step(Mathf.Min(StepSeconds, seconds - t));
        AddPoint();
        UpdateFlight();
    }

    private void Step(float dt)
    {
        _time += dt;
        Vector3 position = transform.position - _tee;
        if (_rolling)
        {
            float speed = _velocity.magnitude - (_isGroundSuperSoft ? SuperSoftRollingFriction : RollingFriction) * Gravity * dt;
            _velocity = speed > 0f ? _velocity.normalized * speed : Vector3.zero;
            IsResting = speed <= 0f;
        }
        else
        {
            _velocity += Acceleration() * dt;
            _backSpin *= Mathf.Exp(-dt / SpinDecaySeconds);
            _sideSpin *= Mathf.Exp(-dt / SpinDecaySeconds);
        }
        position += _velocity * dt;
        if (position.y <= 0f && _velocity.y < 0f)
        {
            position.y = 0f;
            Bounce(position);
        }
        transform.position = _tee + position;
    }

    /// <summary>
    /// Drag against the motion and lift across it (ω × v), with coefficients from the spin ratio
    /// and the Reynolds number, plus gravity.
    /// </summary>
    private Vector3 Acceleration()
    {
        float speed = _velocity.magnitude;
        if (speed < 0.001f)
            return Vector3.down * Gravity;
        Vector3 spin = _backSpinAxis * _backSpin + Vector3.up * _sideSpin;
        float spinRatio = Radius * spin.magnitude / speed;
        float reynolds = speed * 2f * Radius / AirViscosity;
        float drag = 0.2f + 0.2f * spinRatio + (reynolds < 1.3e5f ? 0.15f * (1f - reynolds / 1.3e5f) : 0f);
        float lift = 0.46f * Mathf.Pow(spinRatio, 0.4f);
        float pressure = 0.5f * AirDensity * Mathf.PI * Radius * Radius * speed * speed / Mass;
        Vector3 liftDirection = Vector3.Cross(spin, _velocity).normalized;
        return -_velocity.normalized * pressure * drag + liftDirection * pressure * lift + Vector3.down * Gravity;
    }

    /// <summary>
    /// The first touch ends the carry. Each bounce keeps part of the upward speed; the ground takes
    /// more of the forward speed the more back spin is left. A weak bounce starts the roll.
    /// </summary>
    private void Bounce(Vector3 position)
    {
        if (!HasLanded)
        {
            HasLanded = true;
            Vector3 horizontal = new Vector3(_velocity.x, 0f, _velocity.z);
            _flight.descentAngle = Mathf.Atan2(-_velocity.y, horizontal.magnitude) * Mathf.Rad2Deg;
            _flight.travelTime = _time;
            _carryMetres = new Vector2(position.x, position.z).magnitude;
            _flight.carry = _carryMetres * YardsPerMetre;
            _flight.carryPosX = position.x * YardsPerMetre;
            _flight.carryPosY = position.z * YardsPerMetre;
            AddPoint();
            _trajectory.CarryTrajectory.AddRange(_trajectory.TotalTrajectory);
        }
        float backSpinRpm = _backSpin / RpmToRadPerSecond;
        float keep = Mathf.Max(0f, 0.6f - 0.00006f * backSpinRpm) * (_isGroundSuperSoft ? SuperSoftKeep : 1f);
        _velocity = new Vector3(_velocity.x * keep, -_velocity.y * (_isGroundSuperSoft ? SuperSoftRestitution : Restitution), _velocity.z * keep);
        _backSpin *= 0.5f;
        _sideSpin = 0f;
        if (_velocity.y < 1f)
        {
            _rolling = true;
            _velocity.y = 0f;
        }
    }

    private void AddPoint()
    {
        _trajectory.TotalTrajectory.Add(new TFlightPoint(transform.position, _time));
    }

    private void UpdateFlight()
    {
        Vector3 position = transform.position - _tee;
        float distance = new Vector2(position.x, position.z).magnitude;
        _flight.maxHeight = Mathf.Max(_flight.maxHeight, position.y * YardsPerMetre);
        _flight.offline = position.x * YardsPerMetre;
        if (HasLanded)
            _flight.roll = (distance - _carryMetres) * YardsPerMetre;
        else
            _flight.carry = distance * YardsPerMetre;
        if (IsResting)
        {
            _flight.totalPosX = position.x * YardsPerMetre;
            _flight.totalPosY = position.z * YardsPerMetre;
        }
    }

    /// <summary>
    /// The marker over the ball naming its player, on the main canvas.
    /// </summary>
    public void SetupMarker(string playerShortName, Color playerColor, bool isGuest)
    {
        if (_marker == null)
            _marker = Instantiate(Resources.Load<BallMarkerUGUI>("Prefabs/Challenge/BallMarker"), GameObject.FindGameObjectWithTag("MainCanvas").transform);
        _marker.SetUp(transform, playerShortName, playerColor, isGuest);
    }

    public void ShowMarker()
    {
        _marker.gameObject.SetActive(true);
    }

    public void HideMarker()
    {
        _marker.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (_marker != null)
            Destroy(_marker.gameObject);
    }
}
