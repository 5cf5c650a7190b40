/*
 * xUnit tests of the office settings dialog Form1, driven without showing it. FormDriver reaches
 * its private controls and handlers by name. The tests compare what Click returns with MyResources
 * message texts, so it stands for the messages a handler showed, and an empty result means none.
 * Settings go through XmlFunctions and Utilities.GetDecodePasswords, so a test can seed values
 * before loading the form, and can check after Ok what a fresh form loads back.
 */
using System.Linq;
using System.Windows.Forms;
using PeopleCounterConfigureOffice;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    public class ConfigureOfficeTests : TestFolder
    {
        /// <summary>
        /// Messages are compared through the resources, so the tests do not depend on the language
        /// of the texts.
        /// </summary>
        static string Text(string name)
        {
            return MyResources.GetString(name);
        }

        /// <summary>
        /// Runs the Form1_Load handler by hand, so the controls hold the stored settings before a
        /// test reads or changes them.
        /// </summary>
        static Form1 LoadedForm()
        {
            Form1 form = new Form1(false);
            FormDriver.Click(form, "Form1_Load");
            return form;
        }

        /// <summary>
        /// The items as shown. The empty password appears as the EmptyPasswordVisibleString marker,
        /// not as "".
        /// </summary>
        static string[] Passwords(Form1 form)
        {
            return FormDriver.Control<ListBox>(form, "passwordsList").Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        [Fact]
        public void DialogShowsTheStoredSettings()
        {
            // The empty second key is expected back as the marker, in second place.
            SetDecodeKeys("first", "");
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Enabled", "True");
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer", "pop.example");
            // With ManualSetting False, the hour interval must be editable and the manual times
            // box disabled. The interval shows 24 although no hour value is set here.
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting", "False");

            using (Form1 form = LoadedForm())
            {
                Assert.Equal(new[] { "first", Text("EmptyPasswordVisibleString") }, Passwords(form));
                Assert.True(FormDriver.Control<CheckBox>(form, "cbReportsDelivery").Checked);
                Assert.Equal("pop.example", FormDriver.Control<TextBox>(form, "popText").Text);
                Assert.Equal(24, FormDriver.Control<NumericUpDown>(form, "checkHourstUpDown").Value);
                Assert.True(FormDriver.Control<NumericUpDown>(form, "checkHourstUpDown").Enabled);
                Assert.False(FormDriver.Control<TextBox>(form, "manualTimesText").Enabled);
            }
        }

        [Fact]
        public void PasswordsAreAddedReorderedAndRemovedAndTheMarkerAndDuplicatesRefused()
        {
            // Starting from a list that holds only the marker: adding a gives [marker, a], and
            // Return in the text box adds b as [marker, a, b]. The up click moves b up to give
            // [marker, b, a], so the newest entry is the one selected.
            using (Form1 form = LoadedForm())
            {
                TextBox newPassword = FormDriver.Control<TextBox>(form, "passwordForReportText");
                newPassword.Text = "a";
                FormDriver.Click(form, "addButton_Click");
                newPassword.Text = "b";
                FormDriver.Click(form, "passwordForReportText_KeyDown", args: new KeyEventArgs(Keys.Return));
                FormDriver.Click(form, "upButton_Click");
                Assert.Equal(new[] { Text("EmptyPasswordVisibleString"), "b", "a" }, Passwords(form));
                // Up gives [b, marker, a], then the two down clicks give [marker, b, a] and
                // [marker, a, b].
                FormDriver.Click(form, "upButton_Click");
                FormDriver.Click(form, "downButton_Click");
                FormDriver.Click(form, "downButton_Click");
                Assert.Equal(new[] { Text("EmptyPasswordVisibleString"), "a", "b" }, Passwords(form));
                // Removing the marker drops the empty password from the list entirely.
                FormDriver.Control<ListBox>(form, "passwordsList").SelectedIndex = 0;
                FormDriver.Click(form, "removeButton_Click");
                Assert.Equal(new[] { "a", "b" }, Passwords(form));

                // Typing the marker text itself is refused with WrongPasswordEmptyString. Typing
                // an entry already listed is refused with PasswordAlreadyInTheList. The list stays
                // unchanged.
                newPassword.Text = Text("EmptyPasswordVisibleString");
                Assert.Equal(new[] { Text("WrongPasswordEmptyString") }, FormDriver.Click(form, "addButton_Click"));
                newPassword.Text = "a";
                Assert.Equal(new[] { Text("PasswordAlreadyInTheList") }, FormDriver.Click(form, "addButton_Click"));
                Assert.Equal(new[] { "a", "b" }, Passwords(form));
            }
        }

        [Fact]
        public void EncryptShowsThePasswordAsItIsStored()
        {
            using (Form1 form = LoadedForm())
            {
                FormDriver.Control<TextBox>(form, "passwordForReportText").Text = "secret";
                FormDriver.Click(form, "encryptButton_Click");

                string shown = FormDriver.Control<TextBox>(form, "encryptedPasswordText").Text;
                // The shown text must decrypt with a BlowfishSimple keyed by SettingsKey back to
                // the typed password.
                Assert.Equal("secret", new Blowfish_NET.BlowfishSimple(SettingsKey).Decrypt(shown));
            }
        }

        [Fact]
        public void MailboxTestShowsTheNumberOfMailsOrTheFailure()
        {
            // The mailbox is emptied, then gets exactly one mail with a.time attached, so the
            // expected count is 1.
            EmptyMailbox();
            System.IO.File.WriteAllText("a.time", "x");
            DeliverMail("one", "a.time");
            using (Form1 form = LoadedForm())
            {
                FormDriver.Control<TextBox>(form, "popText").Text = "localhost";
                FormDriver.Control<TextBox>(form, "usernameText").Text = "reports";
                FormDriver.Control<TextBox>(form, "passwordText").Text = "secret";
                // On success the message is the NewMails text followed directly by the number of
                // mails.
                Assert.Equal(new[] { Text("NewMails") + "1" }, FormDriver.Click(form, "sendTestButton_Click"));

                FormDriver.Control<TextBox>(form, "passwordText").Text = "wrong";
                // A wrong mailbox password gives CheckMailSettingsAndFirewall rather than an error
                // count.
                Assert.Equal(new[] { Text("CheckMailSettingsAndFirewall") }, FormDriver.Click(form, "sendTestButton_Click"));
            }
        }

        [Fact]
        public void OkSavesEveryFieldAndTheNextStartShowsThem()
        {
            using (Form1 form = LoadedForm())
            {
                // From [marker], adding second and moving it up gives [second, marker]. That is
                // why the stored list is ["second", ""], with the marker saved as an empty string.
                FormDriver.Control<TextBox>(form, "passwordForReportText").Text = "second";
                FormDriver.Click(form, "addButton_Click");
                FormDriver.Click(form, "upButton_Click");
                FormDriver.Control<CheckBox>(form, "cbReportsDelivery").Checked = true;
                FormDriver.Control<CheckBox>(form, "copyReportsToSharedFolderCheckBox").Checked = true;
                FormDriver.Control<TextBox>(form, "popText").Text = "localhost";
                FormDriver.Control<TextBox>(form, "usernameText").Text = "reports";
                FormDriver.Control<TextBox>(form, "passwordText").Text = "secret";
                FormDriver.Control<CheckBox>(form, "secureConnectionCheckBox").Checked = true;
                FormDriver.Control<NumericUpDown>(form, "nattemptsUpDown").Value = 3;
                FormDriver.Control<NumericUpDown>(form, "timeoutUpDown").Value = 30;
                FormDriver.Control<SharedControls.PickupFolder>(form, "pfSharedFolder").SelectedPath = "incoming";
                FormDriver.Control<NumericUpDown>(form, "checkHourstUpDown").Value = 2;
                FormDriver.Control<CheckBox>(form, "setManuallyCheckBox").Checked = false;
                FormDriver.Control<TextBox>(form, "manualTimesText").Text = "06:30, 18:00";

                // No message is expected when Ok is clicked with every field valid.
                Assert.Empty(FormDriver.Click(form, "okButton_Click"));
            }

            Assert.Equal(new[] { "second", "" }, Utilities.GetDecodePasswords());
            using (Form1 form = LoadedForm())
            {
                Assert.Equal(new[] { "second", Text("EmptyPasswordVisibleString") }, Passwords(form));
                Assert.True(FormDriver.Control<CheckBox>(form, "cbReportsDelivery").Checked);
                Assert.True(FormDriver.Control<CheckBox>(form, "copyReportsToSharedFolderCheckBox").Checked);
                Assert.Equal("localhost", FormDriver.Control<TextBox>(form, "popText").Text);
                Assert.Equal("reports", FormDriver.Control<TextBox>(form, "usernameText").Text);
                Assert.Equal("secret", FormDriver.Control<TextBox>(form, "passwordText").Text);
                Assert.True(FormDriver.Control<CheckBox>(form, "secureConnectionCheckBox").Checked);
                Assert.Equal(3, FormDriver.Control<NumericUpDown>(form, "nattemptsUpDown").Value);
                Assert.Equal(30, FormDriver.Control<NumericUpDown>(form, "timeoutUpDown").Value);
                Assert.Equal("incoming", FormDriver.Control<SharedControls.PickupFolder>(form, "pfSharedFolder").SelectedPath);
                Assert.Equal(2, FormDriver.Control<NumericUpDown>(form, "checkHourstUpDown").Value);
                Assert.False(FormDriver.Control<CheckBox>(form, "setManuallyCheckBox").Checked);
                Assert.Equal("06:30, 18:00", FormDriver.Control<TextBox>(form, "manualTimesText").Text);
            }
        }

        [Fact]
        public void OkWithoutPasswordsSaysSoAndKeepsTheDialogOpen()
        {
            using (Form1 form = LoadedForm())
            {
                // Removing the only entry, the marker, leaves the list empty.
                FormDriver.Control<ListBox>(form, "passwordsList").SelectedIndex = 0;
                FormDriver.Click(form, "removeButton_Click");
                Assert.Empty(Passwords(form));

                // Ok with no password shows NoPasswordsGiven, and the form must not be disposed,
                // so the dialog stays open.
                Assert.Equal(new[] { Text("NoPasswordsGiven") }, FormDriver.Click(form, "okButton_Click"));
                Assert.False(form.IsDisposed);
            }
        }

        /// <summary>
        /// Manual times are comma-separated HH:MM values with hours up to 23, and an empty text is
        /// accepted. "24:00", "0800" (no colon) and "8:x" are rejected.
        /// </summary>
        [Theory]
        [InlineData("08:00, 23:59", true)]
        [InlineData("", true)]
        [InlineData("08:00, 24:00", false)]
        [InlineData("0800", false)]
        [InlineData("8:x", false)]
        public void ManualTimesAreAListOfHoursAndMinutes(string times, bool correct)
        {
            // The form is not loaded here. IsManualDataCorrect is called directly with the
            // candidate text.
            using (Form1 form = new Form1(false))
            {
                Assert.Equal(correct, FormDriver.Call<bool>(form, "IsManualDataCorrect", times));

                TextBox manualTimes = FormDriver.Control<TextBox>(form, "manualTimesText");
                // The text held at Enter, "12:00", is what Leave must restore when the new text is
                // wrong; a correct text stays.
                manualTimes.Text = "12:00";
                FormDriver.Click(form, "manualTimesText_Enter");
                manualTimes.Text = times;
                FormDriver.Click(form, "manualTimesText_Leave");
                Assert.Equal(correct ? times : "12:00", manualTimes.Text);
            }
        }
    }
}
