using System;

namespace Seagull.Librarian
{
  // Does the host's part: usage: example REPOSITORY_FOLDER FILE
  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length != 2)
      {
        Console.Error.WriteLine("usage: example REPOSITORY_FOLDER FILE");
        return 2;
      }
      var repository = new FileRepository(args[0]);
      if (new SaveDraftOperation(new RepositoryClientSupport(repository), args[1]).Execute())
      {
        Console.WriteLine("Draft saved: " + repository.GetDraftPath(args[1]));
        return 0;
      }
      Console.WriteLine("No draft saved for " + args[1]);
      return 1;
    }
  }
}
