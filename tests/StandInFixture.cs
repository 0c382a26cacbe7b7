using System;
using System.IO;
using ReaderStandIn;
using Xunit;

namespace Tests
{
    /// <summary>Starts the stand-in reader once, with the shipped tag file, for every test.</summary>
    public class StandInFixture : IDisposable
    {
        readonly StandIn standIn = StandIn.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sststags.txt"));

        public void Dispose()
        {
            standIn.Stop();
        }
    }

    [CollectionDefinition("reader")]
    public class ReaderCollection : ICollectionFixture<StandInFixture> { }
}
