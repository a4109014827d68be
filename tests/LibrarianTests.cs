/*
 * Tests draft saving: each test builds its own temporary repository folder, then checks that
 * SaveDraftOperation copies a label under Drafts with the same relative path, and that a missing
 * or locked file fails with no draft written.
 */
using System.IO;
using Seagull.Librarian;
using Xunit;

public class LibrarianTests
{
  /// <summary>
  /// Creates only the labels folder; the label path is returned but not written, so each test
  /// chooses whether the file exists.
  /// </summary>
  private static string NewRepository(out string file)
  {
    string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(Path.Combine(folder, "labels"));
    file = Path.Combine(folder, "labels", "box.btw");
    return folder;
  }

  [Fact]
  public void SaveDraftCopiesTheFileIntoTheDraftSlot()
  {
    string folder = NewRepository(out string file);
    File.WriteAllText(file, "label v2");

    Assert.True(new SaveDraftOperation(new RepositoryClientSupport(new FileRepository(folder)), file).Execute());
    Assert.Equal("label v2", File.ReadAllText(Path.Combine(folder, "Drafts", "labels", "box.btw")));
  }

  [Fact]
  public void SaveDraftFailsWhenLockedElsewhereOrMissing()
  {
    string folder = NewRepository(out string file);
    var repository = new FileRepository(folder);
    var support = new RepositoryClientSupport(repository);
    string draft = repository.GetDraftPath(file);

    // the file is missing
    Assert.False(new SaveDraftOperation(support, file).Execute());
    Assert.False(File.Exists(draft));

    // another client holds the lock, and keeps it
    File.WriteAllText(file, "label");
    // A second FileRepository on the same folder takes the lock and holds it until disposed at the
    // end.
    FileStream otherClientsLock = new FileRepository(folder).TryLock(file);
    Assert.False(new SaveDraftOperation(support, file).Execute());
    Assert.False(File.Exists(draft));
    // Null here shows the other client's lock is still held after the failed save.
    Assert.Null(repository.TryLock(file));
    otherClientsLock.Dispose();
  }
}
