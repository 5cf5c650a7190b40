/*
 * A reusable folder field with a header label above a path text box, and a "..." button that opens
 * a folder browser. SelectedPath is just the text box contents, so a typed path and a browsed path
 * are the same value. The browser opens at the current path and writes back only when the user
 * confirms.
 */
namespace SharedControls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A folder field: the header above, the path in a text box and a button that browses for it.
    /// </summary>
    public class PickupFolder : UserControl
    {
        private Label headerLabel = new Label();
        private TextBox pathText = new TextBox();
        private Button browseButton = new Button();

        public PickupFolder()
        {
            // Fixed layout in a 300 by 40 control. The text box ends at x 268 and the button
            // starts at 272, which leaves a 4-pixel gap.
            this.Size = new Size(300, 40);
            this.headerLabel.SetBounds(0, 0, 300, 16);
            this.pathText.SetBounds(0, 18, 268, 20);
            this.browseButton.SetBounds(272, 17, 28, 22);
            // With Left and Right anchors, the label and text box stretch when the control is
            // resized, while the button stays pinned to the right edge.
            this.headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pathText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.browseButton.Text = "...";
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            this.Controls.AddRange(new Control[] { this.headerLabel, this.pathText, this.browseButton });
        }

        public string Header
        {
            get { return this.headerLabel.Text; }
            set { this.headerLabel.Text = value; }
        }

        /// <summary>
        /// The text is not checked, so a typed path that does not exist is returned as it is.
        /// </summary>
        public string SelectedPath
        {
            get { return this.pathText.Text; }
            set { this.pathText.Text = value; }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog starts at whatever path is currently shown.
                dialog.SelectedPath = this.SelectedPath;
                // If the user cancels, the existing path stays unchanged.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.SelectedPath = dialog.SelectedPath;
            }
        }
    }
}
