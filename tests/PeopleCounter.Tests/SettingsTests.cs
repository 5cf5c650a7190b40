/*
 * Checks how XmlFunctions and Utilities handle settings.xml inside the fresh folder that
 * TestFolder provides. The tests cover creating the file from the template on the first write,
 * reading the decode passwords in order, the hour:minute time list and the reading of numbers.
 */
using System.IO;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    public class SettingsTests : TestFolder
    {
        [Fact]
        public void MissingSettingsFileIsCreatedFromTheTemplateAndKeepsWrittenValues()
        {
            // No settings.xml exists yet, so this first write must create it from the template.
            Assert.True(XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Enabled", "True"));

            Assert.True(File.Exists("settings.xml"));
            // The saved file must not show the XML element names as plain text.
            Assert.DoesNotContain("CounterParameters", File.ReadAllText("settings.xml"));
            Assert.True(ReportWorker.DoNeed2RevieveReports);
            Assert.Equal("24", XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/IntervalHours"));
            Assert.Equal(1, Utilities.GetNumberOfEntrances());
        }

        [Fact]
        public void DefaultSettingsResourceHoldsTheTemplate()
        {
            Assert.Equal(XmlFunctions.CreateXMLTemplate(), XmlFunctions.GetSettingsXmlContent());
        }

        [Fact]
        public void DecodePasswordsWrittenByConfigureAreReadInOrder()
        {
            SetDecodeKeys("first", "second");

            Assert.Equal(new[] { "first", "second" }, Utilities.GetDecodePasswords());
        }

        [Fact]
        public void TimeListIsWrittenAndReadAsHourMinutePairs()
        {
            // "8:05" is stored padded as "08:05". "24:00" is refused, and the stored list stays as
            // it was.
            Assert.True(XmlFunctions.SetXMLParameter("TimeList", "8:05, 23:00"));

            Assert.Equal("08:05, 23:00", XmlFunctions.GetXMLParameter("TimeList"));
            Assert.False(XmlFunctions.SetXMLParameter("TimeList", "24:00"));
            Assert.Equal("08:05, 23:00", XmlFunctions.GetXMLParameter("TimeList"));
        }

        [Fact]
        public void NumbersOfTheSettingsUseTheDecimalComma()
        {
            // As the test name says, the template's numbers use a decimal comma; ConvertToDouble
            // must read both that form and a point, as in "0.25".
            Assert.Equal(124.8769, Utilities.ConvertToDouble(XmlFunctions.GetXMLParameter("/CounterParameters/Defaults/Sigma1", new System.Xml.XmlDocument() { InnerXml = XmlFunctions.CreateXMLTemplate() })));
            Assert.Equal(0.25, Utilities.ConvertToDouble("0.25"));
        }
    }
}
