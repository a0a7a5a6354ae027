using System;
using System.IO;
using Xunit;

// DiskSpaceState and AppSettings.IssueFilePath are shared state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MailExport.Tests
{
    /// <summary>Gives each test a new folder, removed afterwards.</summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "mxt-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
