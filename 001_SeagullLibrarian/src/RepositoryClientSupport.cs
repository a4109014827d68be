using System;
using System.IO;
using System.Linq;

namespace Seagull.Librarian
{
  /// <summary>
  /// Knows the client's repositories and does the file work of its operations.
  /// </summary>
  internal class RepositoryClientSupport
  {
    private readonly FileRepository[] _repositories;

    public RepositoryClientSupport(params FileRepository[] repositories)
    {
      _repositories = repositories;
    }

    public FileRepository FindRepository(string path)
    {
      return _repositories.FirstOrDefault(repository => repository.Contains(path));
    }

    /// <summary>
    /// Copies the file into its draft slot; false when it can't be read or written.
    /// </summary>
    public bool CopyToDraft(string path, FileRepository repository)
    {
      try
      {
        string draftPath = repository.GetDraftPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(draftPath));
        File.Copy(path, draftPath, true);
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
