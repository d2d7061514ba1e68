/// <summary>
/// A setup preset identified by its name.
/// </summary>
public interface ISetupPreset
{
    string PresetName { get; }
}
