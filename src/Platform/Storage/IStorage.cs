using System.Collections.Generic;

/// <summary>
/// Read-only files by relative name.
/// </summary>
public interface IStorage
{
    byte[] readFile(string fileName);
    string readText(string fileName);
    bool fileExists(string fileName);
}

/// <summary>
/// Files under the platform's persistent folder (WritableStorage).
/// </summary>
public interface IWritableStorage : IStorage
{
    string baseDirectory { get; }
    string writablePath { get; }

    void createDirectory(string path);
    bool writeFile(string fileName, byte[] data);
    bool writeText(string fileName, string text);
    void removeFile(string fileName);
    void removeDirectory(string directoryPath);
    long fileSize(string filePath);
    long directorySize(string directoryPath);
    List<string> getFiles(string relativePath);
    List<string> getDirectories(string relativePath);

    /// <summary>
    /// Writes on a pool thread; the instruction is ready when the write has ended.
    /// </summary>
    ICoroutineInstruction writeFileAsync(string fileName, byte[] data)
    {
        return new AsyncTask(() => writeFile(fileName, data)).run();
    }
}

namespace Platform.Storage
{
    /// <summary>
    /// Files shipped with the application (streaming assets).
    /// </summary>
    public interface IStreamingAssetsStorage : IStorage
    {
    }

    public interface ISimpleDiskStorage : ISimpleStorage
    {
    }

    public interface ISimpleResourcesStorage : ISimpleStorage
    {
    }
}

namespace Game
{
    public interface ISimpleResourcesLibrary<T> : ISimpleLibrary<T> where T : class
    {
    }
}
