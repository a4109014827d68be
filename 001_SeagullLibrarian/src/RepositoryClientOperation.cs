using System.IO;
using System.Threading;

namespace Seagull.Librarian
{
  /// <summary>
  /// An operation on a path of one of the client's repositories. With lockPath, OnLocked runs while
  /// the repository's lock on the path is held; the lock is always released.
  /// </summary>
  internal abstract class RepositoryClientOperation
  {
    protected RepositoryClientSupport _support;
    protected string _path;
    private bool _lockPath;
    private bool _waitForLock;

    protected RepositoryClientOperation(RepositoryClientSupport support, string path, bool lockPath, bool waitForLock)
    {
      _support = support;
      _path = path;
      _lockPath = lockPath;
      _waitForLock = waitForLock;
    }

    protected FileRepository FileRepository
    {
      get { return _support.FindRepository(_path); }
    }

    public bool Execute()
    {
      FileRepository repository = FileRepository;
      if (repository == null)
      {
        return false;
      }

      FileStream pathLock = null;
      // Another client's lock fails the operation at once unless it waits for it.
      while (_lockPath && (pathLock = repository.TryLock(_path)) == null)
      {
        if (!_waitForLock)
        {
          return false;
        }
        Thread.Sleep(100);
      }

      try
      {
        OnLocked();
      }
      finally
      {
        if (pathLock != null)
        {
          repository.Unlock(pathLock);
        }
      }
      return GetSuccess();
    }

    protected virtual void OnLocked()
    {
    }

    protected abstract bool GetSuccess();
  }
}
