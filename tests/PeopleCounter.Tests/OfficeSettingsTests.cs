/*
 * Checks OfficeSettings, which hands out one process-wide instance through Create. The test covers
 * defaults on first use and Save writing values that the next Create reads back. It also checks
 * that Dispose closes the instance and that a second Dispose throws yet still lets another
 * thread's Create go ahead.
 */
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    public class OfficeSettingsTests : TestFolder
    {
        [Fact]
        public void GraphicsSettingsAreCreatedWithDefaultsAndKeepWhatIsSaved()
        {
            // The process keeps one instance; one made in an earlier test's program folder goes first.
            OfficeSettings.Create().Dispose();
            OfficeSettings settings = OfficeSettings.Create();
            Assert.Equal(OfficeSettings.DataAccessType.DB, settings.DataAccess);
            Assert.Equal("Arial", settings.Title.Family);

            settings.DataAccess = OfficeSettings.DataAccessType.Cache;
            settings.ReportFolder = "elsewhere";
            settings.Title = new OfficeSettings.Font("Courier", 20, false, true, true);
            Assert.True(settings.Save());
            // Changed after Save, so the next Create has to show the saved folder and not this
            // one.
            settings.ReportFolder = "unsaved";

            settings = OfficeSettings.Create();
            Assert.Equal(OfficeSettings.DataAccessType.Cache, settings.DataAccess);
            Assert.Equal("elsewhere", settings.ReportFolder);
            Assert.Equal(new OfficeSettings.Font("Courier", 20, false, true, true), settings.Title);
            settings.Dispose();
            Assert.Throws<System.ObjectDisposedException>(() => settings.ReportFolder);

            // A second Dispose reports the disposed object and leaves Create free for another thread.
            Assert.Throws<System.ObjectDisposedException>(() => settings.Dispose());
            OfficeSettings created = null;
            // The thread is a background one, so a Create that never returns can't keep the test
            // process alive; the five second Join fails the test in that case.
            System.Threading.Thread other = new System.Threading.Thread(() => created = OfficeSettings.Create()) { IsBackground = true };
            other.Start();
            Assert.True(other.Join(5000));
            Assert.Equal("elsewhere", created.ReportFolder);
            created.Dispose();
        }
    }
}
