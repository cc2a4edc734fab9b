using System;
using System.Globalization;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalreMex.Tests
{
    /// <summary>A fresh folder for each test's data; numbers are written in the invariant culture.</summary>
    public abstract class DataFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "galremex-" + Guid.NewGuid().ToString("N"));

        protected DataFolder()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(Folder);
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
