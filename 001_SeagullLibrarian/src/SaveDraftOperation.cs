/*
 * Copies the path to a draft through the support object and reports that copy's result as the
 * operation's success.
 */
namespace Seagull.Librarian
{
  internal class SaveDraftOperation : RepositoryClientOperation
  {
    /// <summary>
    /// Stays false unless OnLocked runs and the copy succeeds.
    /// </summary>
    private bool _saved = false;

    public SaveDraftOperation(RepositoryClientSupport support, string path)
      : base(support, path, true, false)
    {  
    }

    protected override void OnLocked()
    {
      _saved = _support.CopyToDraft(_path, FileRepository);
    }

    protected override bool GetSuccess()
    {
      return _saved;
    }
  }
}
