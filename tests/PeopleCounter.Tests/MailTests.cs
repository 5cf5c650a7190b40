/*
 * Checks EmailWorker and MailboxParameters against the local POP3 mailbox.
 * ConnectToEmailSaveAllAttachments reads the server, user, password and target folder from the XML
 * settings that SetMailbox writes. It saves every attachment of every mail into that folder and
 * deletes the mails. The constructor empties the mailbox, so each test counts only its own
 * deliveries.
 */
using System.IO;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// Needs the local POP3 server (tests/pop3/start.sh).
    /// </summary>
    public class MailTests : TestFolder
    {
        public MailTests()
        {
            EmptyMailbox();
        }

        void SetMailbox(string password)
        {
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer", "localhost");
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Username", "reports");
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Password", password);
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Shared/Folder", Path.Combine(Folder, "incoming"));
        }

        [Fact]
        public void AttachmentsOfAllMailsAreSavedAndTheMailsDeleted()
        {
            File.WriteAllText("Shop-1__20090101_100000__20090101_110000.dat.count", "5\r\n3\r\n");
            File.WriteAllText("Shop_20090101_110000.time", "20090101110000");
            // Five of the six mails carry the same count file name, and the saved file still holds
            // its two lines afterwards, so repeated names don't spoil the download.
            for (int i = 0; i < 6; i++)
                DeliverMail("report " + i, i == 0 ? "Shop_20090101_110000.time" : "Shop-1__20090101_100000__20090101_110000.dat.count");
            SetMailbox("secret");

            EmailWorker.ConnectToEmailSaveAllAttachments();

            Assert.Equal(0, MailsInMailbox());
            Assert.Equal("5\r\n3\r\n", File.ReadAllText(Path.Combine("incoming", "Shop-1__20090101_100000__20090101_110000.dat.count")));
            Assert.Equal("20090101110000", File.ReadAllText(Path.Combine("incoming", "Shop_20090101_110000.time")));
        }

        [Fact]
        public void QEncodedAttachmentNameIsDecoded()
        {
            File.WriteAllText("Shop_20090101_110000.time", "20090101110000");
            DeliverMail("encoded", "Shop_20090101_110000.time");
            // The delivered mail is a single file in the mailbox's "new" folder. Its quoted
            // attachment name is swapped for a MIME Q-encoded word, which the download has to
            // decode into the name asserted below.
            string mail = Directory.GetFiles(Path.Combine(MailboxFolder, "new"))[0];
            File.WriteAllText(mail, File.ReadAllText(mail).Replace("\"Shop_20090101_110000.time\"", "\"=?utf-8?Q?Caf=C3=A9=5F20090101=5F110000.time?=\""));
            SetMailbox("secret");

            EmailWorker.ConnectToEmailSaveAllAttachments();

            Assert.Equal("20090101110000", File.ReadAllText(Path.Combine("incoming", "Caf\u00e9_20090101_110000.time")));
        }

        [Fact]
        public void MailboxTestCountsMailsOrFails()
        {
            File.WriteAllText("a.time", "x");
            DeliverMail("one", "a.time");
            DeliverMail("two", "a.time");

            Assert.Equal(2, new MailboxParameters("localhost", "reports", "secret", false).GetNumberOfMails());
            // A wrong password gives -1 instead of an exception, and counting leaves both mails in
            // the mailbox.
            Assert.Equal(-1, new MailboxParameters("localhost", "reports", "wrong", false).GetNumberOfMails());
            Assert.Equal(2, MailsInMailbox());
        }
    }
}
