/*
 * Drives the DecryptStatistics form through its file and key text boxes and its decrypt handler.
 * An encrypted report is decrypted into the Reports folder, and decrypting it again picks a free
 * name. A wrong key or an empty path shows a message and writes nothing.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PeopleCounter.Tests
{
    public class DecryptStatisticsTests : TestFolder
    {
        [Fact]
        public void FileDecryptedWithItsKeyIsSavedUnderAFreeNameInTheReportsFolder()
        {
            File.WriteAllText("Entrance1__2009-01-01.dat", Encrypt("k3y", "2009-01-01:10-00-00 5\r\n"));
            using (DecryptStatistics.Form1 form = new DecryptStatistics.Form1())
            {
                FormDriver.Control<TextBox>(form, "textFile").Text = Path.Combine(Folder, "Entrance1__2009-01-01.dat");
                FormDriver.Control<TextBox>(form, "textKey").Text = "k3y";

                FormDriver.Click(form, "buttonDecrypt_Click");
                Assert.Equal("2009-01-01:10-00-00 5\r\n", File.ReadAllText(Path.Combine("Reports", "Entrance1__2009-01-01.dat")));
                // The first copy already holds the name, so the second copy is saved with "(0)"
                // before the extension.
                FormDriver.Click(form, "buttonDecrypt_Click");
                Assert.True(File.Exists(Path.Combine("Reports", "Entrance1__2009-01-01(0).dat")));

                FormDriver.Control<TextBox>(form, "textKey").Text = "wrong";
                Assert.Equal(new[] { DecryptStatistics.MyResources.GetString("WrongPasswordOrEmptyFile") }, FormDriver.Click(form, "buttonDecrypt_Click"));
                FormDriver.Control<TextBox>(form, "textFile").Text = "";
                Assert.Equal(new[] { DecryptStatistics.MyResources.GetString("InputFileNotSet") }, FormDriver.Click(form, "buttonDecrypt_Click"));
                // Only the two good decryptions wrote files; the failed attempts added none.
                Assert.Equal(2, Directory.GetFiles("Reports").Length);
            }
        }
    }
}
