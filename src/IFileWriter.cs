/// <summary>
/// Writes text to a file at a path, or removes that file.
/// </summary>
public interface IFileWriter
{
    void WriteToFile (string path, string text);

    void RemoveFile (string path);
}
