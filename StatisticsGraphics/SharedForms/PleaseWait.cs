/*
 * Gives worker threads a progress window that they drive through IWaitForm. Each setter blocks its
 * caller until the window's thread has applied the change. The Cancel flag is only ever raised,
 * never cleared, so the work stops only when it reads GetIsStopWorking itself.
 */
namespace SharedForms
{
    using System;
    using System.Windows.Forms;
    using PeopleCounterFunctions;
    using StatisticsGraphics;

    /// <summary>
    /// The wait window of a long task: a text, a progress bar and a Cancel button. Worker threads
    /// call it, so each change is passed to the window's own thread; Cancel sets the flag that the
    /// task polls through GetIsStopWorking.
    /// </summary>
    public class PleaseWait : Form, IWaitForm
    {
        private Label textLabel = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private Button cancelButton = new Button();
        /// <summary>
        /// This field is volatile so that a worker's poll sees the click without a lock; no code
        /// here resets it, so one window serves one cancellable task.
        /// </summary>
        private volatile bool isStopWorking = false;

        public PleaseWait()
        {
            this.Text = MyResources.GetString("PleaseWaitTitle");
            this.ClientSize = new System.Drawing.Size(360, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.textLabel.SetBounds(12, 12, 336, 20);
            this.progressBar.SetBounds(12, 38, 336, 20);
            this.cancelButton.SetBounds(273, 72, 75, 26);
            this.cancelButton.Text = MyResources.GetString("CancelText");
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.Controls.AddRange(new Control[] { this.textLabel, this.progressBar, this.cancelButton });
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.isStopWorking = true;
            // Disabling the button makes further clicks do nothing and shows that the request was
            // taken.
            this.cancelButton.Enabled = false;
        }

        private void OnOwnThread(MethodInvoker action)
        {
            // Invoke waits until the window's thread has run the action, so that thread must keep
            // processing messages while a worker calls in, or the worker waits forever.
            if (this.InvokeRequired)
                this.Invoke(action);
            else
                action();
        }

        public void SetPercentage(int percent)
        {
            // The value is clamped to 0–100, the bar's default range, because a Value outside it
            // throws: 150 shows as 100 and -5 as 0.
            this.OnOwnThread(delegate { this.progressBar.Value = Math.Max(0, Math.Min(100, percent)); });
        }

        public void SetLabelText(string text)
        {
            this.OnOwnThread(delegate { this.textLabel.Text = text; });
        }

        public bool GetIsStopWorking()
        {
            return this.isStopWorking;
        }

        public void ShowWaitForm()
        {
            this.OnOwnThread(delegate { this.Show(); });
        }

        public void HideWaitForm()
        {
            this.OnOwnThread(delegate { this.Hide(); });
        }

        public void SetMdiParent(Form _form)
        {
            this.OnOwnThread(delegate { this.MdiParent = _form; });
        }

        public void CloseWaitForm()
        {
            this.OnOwnThread(delegate { this.Close(); });
        }

        public void SetCancelButtonVisible(bool _visible)
        {
            this.OnOwnThread(delegate { this.cancelButton.Visible = _visible; });
        }
    }
}
