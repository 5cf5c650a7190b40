/*
 * Runs the StatisticsGraphicsInfrastructure report import through ImportedReports on a cleared
 * database. It covers a missing folder or argument, shop renames chained through .ch files, and a
 * count file that fails once and loads on a later run. Import's result is empty when a run
 * succeeds and holds one entry when it fails.
 */
using System;
using System.IO;
using System.Linq;
using StatisticsGraphicsInfrastructure;
using StatisticsGraphicsInfrastructure.Mappings;
using Xunit;

namespace PeopleCounter.Tests
{
    public class LoaderTests : TestFolder
    {
        [Fact]
        public void MissingFolderDoesNothingAndMissingArgumentIsReported()
        {
            ImportedReports.ClearDatabase();

            // A folder that does not exist is not an error and imports nothing. The time-range
            // query then finds no statistics and leaves both dates as given.
            Assert.Empty(ImportedReports.Import(Path.Combine(Folder, "none")));
            Assert.Empty(new Repository<Service>().GetEntities());
            DateTime start = new DateTime(2000, 1, 1), finish = start;
            Assert.False(new DBAccess().GetTimeRangeOfStatistics(ref start, ref finish));
            Assert.Equal(new[] { new DateTime(2000, 1, 1), new DateTime(2000, 1, 1) }, new[] { start, finish });

            // Without the folder argument the run fails, and the exception is written to the
            // developer log.
            Assert.Single(ImportedReports.Import());
            Assert.Contains("IndexOutOfRangeException", File.ReadAllText("developer.log"));
        }

        [Fact]
        public void ARenameOfARenamedShopCarriesItsCountFilesToTheLastName()
        {
            ImportedReports.ClearDatabase();
            string folder = Report("reports", "ShopX-1__20090104_090000__20090104_100000.dat.count", "2\r\n1\r\n");
            // 1.ch renames ShopX to ShopY and 2.ch renames ShopY to ShopZ, so ShopX's count file
            // ends up under ShopZ with its 2 incoming.
            Report("reports", "1.ch", "ShopX*ShopY");
            Report("reports", "2.ch", "ShopY*ShopZ");

            Assert.Empty(ImportedReports.Import(folder));
            Assert.Equal(new[] { 2 }, ImportedReports.Passages("ShopZ", 1).Select(p => p.Incoming));
        }

        [Fact]
        public void AFailedLoadLeavesItsCountFilesForTheNextRun()
        {
            ImportedReports.ClearDatabase();
            string folder = Report("reports", "ShopX-1__20090104_090000__20090104_100000.dat.count", "2\r\n");
            string report = Path.Combine(folder, "ShopX-1__20090104_090000__20090104_100000.dat.count");

            // A count file with only one line fails to load and stays in the folder; once it holds
            // both lines, the next run loads it.
            Assert.Single(ImportedReports.Import(folder));
            Assert.True(File.Exists(report));
            File.WriteAllText(report, "2\r\n1\r\n");
            Assert.Empty(ImportedReports.Import(folder));
            Assert.Equal(new[] { 2 }, ImportedReports.Passages("ShopX", 1).Select(p => p.Incoming));
        }
    }
}
