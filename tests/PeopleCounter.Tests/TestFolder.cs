/*
 * Gives each test its own temporary working folder and helpers that store encrypted decode
 * passwords, encrypt report text and fill or empty a local Maildir mailbox. Parallel test runs are
 * turned off because each test changes the process-wide current directory.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeopleCounter.Tests
{
    /// <summary>
    /// Each test runs in a fresh program folder (the working directory the programs read their
    /// settings, logs and caches from).
    /// </summary>
    public abstract class TestFolder : IDisposable
    {
        /// <summary>
        /// Encrypts each decode password before it is stored in the settings.
        /// </summary>
        public const string SettingsKey = "BLOWFISH_KEY_PLACEHOLDER";
        protected readonly string Folder;
        /// <summary>
        /// Working directory to restore on Dispose.
        /// </summary>
        readonly string previous;

        protected TestFolder()
        {
            previous = Environment.CurrentDirectory;
            // A GUID name gives each test instance a folder of its own.
            Folder = Path.Combine(Path.GetTempPath(), "pctest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Relative paths used by the tests, such as "shared" and "import", now resolve inside
            // the test folder.
            Environment.CurrentDirectory = Folder;
        }

        public virtual void Dispose()
        {
            // Restored before deleting, so the folder is no longer the working directory when it
            // is removed.
            Environment.CurrentDirectory = previous;
            // An IOException (e.g. a file still open) is ignored so cleanup never fails the test;
            // the folder may then be left behind.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Writes a file into a subfolder of the test folder and returns that subfolder.
        /// </summary>
        protected string Report(string folder, string name, string content)
        {
            string path = Path.Combine(Folder, folder);
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, name), content);
            return path;
        }

        /// <summary>
        /// The decode-password list as the configuration program stores it.
        /// </summary>
        protected static void SetDecodeKeys(params string[] passwords)
        {
            Blowfish_NET.BlowfishSimple simple = new Blowfish_NET.BlowfishSimple(SettingsKey);
            // Each password is encrypted on its own, and the results are stored joined by ';'.
            string[] items = Array.ConvertAll(passwords, p => simple.Encrypt(p));
            // The test fails at once if the setting could not be written.
            Assert.True(PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/DecodeKeys", string.Join(";", items)));
        }

        protected static string Encrypt(string key, string text)
        {
            return new Blowfish_NET.BlowfishSimple(key).Encrypt(text);
        }

        /// <summary>
        /// A mail with the files as base64 attachments, dropped into the local POP3 mailbox.
        /// </summary>
        protected static void DeliverMail(string subject, params string[] files)
        {
            // A GUID keeps the boundary from appearing in the mail body or the attachments.
            string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            StringBuilder mail = new StringBuilder();
            mail.Append("From: counter@localhost\r\nTo: reports@localhost\r\nSubject: " + subject + "\r\nMIME-Version: 1.0\r\n");
            mail.Append("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n");
            mail.Append("--" + boundary + "\r\nContent-Type: text/plain\r\n\r\nPlease see the attachment.\r\n");
            foreach (string file in files)
            {
                mail.Append("--" + boundary + "\r\nContent-Type: application/octet-stream; name=\"" + Path.GetFileName(file) + "\"\r\n");
                mail.Append("Content-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=\"" + Path.GetFileName(file) + "\"\r\n\r\n");
                // InsertLineBreaks wraps the base64 text every 76 characters, as MIME expects.
                mail.Append(Convert.ToBase64String(File.ReadAllBytes(file), Base64FormattingOptions.InsertLineBreaks) + "\r\n");
            }
            mail.Append("--" + boundary + "--\r\n");
            // A mail dropped into "new" under a unique name counts as newly delivered.
            File.WriteAllText(Path.Combine(MailboxFolder, "new", Guid.NewGuid().ToString("N")), mail.ToString());
        }

        /// <summary>
        /// An absolute path outside the test folder, so mails persist between tests until
        /// EmptyMailbox removes them.
        /// </summary>
        protected const string MailboxFolder = "/tmp/pc-pop3/reports/Maildir";

        protected static void EmptyMailbox()
        {
            // Both unread ("new") and already-seen ("cur") mails are removed.
            foreach (string sub in new[] { "new", "cur" })
                foreach (string file in Directory.GetFiles(Path.Combine(MailboxFolder, sub)))
                    File.Delete(file);
        }

        protected static int MailsInMailbox()
        {
            return Directory.GetFiles(Path.Combine(MailboxFolder, "new")).Length + Directory.GetFiles(Path.Combine(MailboxFolder, "cur")).Length;
        }
    }
}
