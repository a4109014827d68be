using System;
using System.IO;

namespace Seagull.Librarian
{
  /// <summary>
  /// A repository kept in a folder. A file's draft lives under the folder's Drafts subfolder at the
  /// same relative path. A path is locked by creating its lock file under Locks exclusively, so
  /// clients in other processes are kept out too.
  /// </summary>
  internal class FileRepository
  {
    private readonly string _folder;

    public FileRepository(string folder)
    {
      _folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }

    public bool Contains(string path)
    {
      return Path.GetFullPath(path).StartsWith(_folder, StringComparison.Ordinal);
    }

    public string GetDraftPath(string path)
    {
      return Path.Combine(_folder, "Drafts", GetRelativePath(path));
    }

    /// <summary>
    /// Returns the held lock, or null when another client holds it.
    /// </summary>
    public FileStream TryLock(string path)
    {
      string lockPath = Path.Combine(_folder, "Locks", GetRelativePath(path) + ".lock");
      Directory.CreateDirectory(Path.GetDirectoryName(lockPath));
      try
      {
        return new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write);
      }
      catch (IOException)
      {
        return null;
      }
    }

    public void Unlock(FileStream pathLock)
    {
      pathLock.Dispose();
      File.Delete(pathLock.Name);
    }

    private string GetRelativePath(string path)
    {
      return Path.GetFullPath(path).Substring(_folder.Length);
    }
  }
}
