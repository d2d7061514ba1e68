/// <summary>
/// Anything with a parameterless Update step for its owner to call.
/// </summary>
public interface IUpdatable
{
    void Update();
}
