using System.IO;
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

            Assert.Empty(ImportedReports.Import(Path.Combine(Folder, "none")));
            Assert.Empty(new Repository<Service>().GetEntities());

            Assert.Single(ImportedReports.Import());
            Assert.Contains("IndexOutOfRangeException", File.ReadAllText("developer.log"));
        }
    }
}
