#pragma warning disable 1591

namespace DecryptStatistics
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.label1 = new System.Windows.Forms.Label();
			this.textFile = new System.Windows.Forms.TextBox();
			this.buttonPickStatistics = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textKey = new System.Windows.Forms.TextBox();
			this.buttonDecrypt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textFile
			// 
			this.textFile.AllowDrop = true;
			resources.ApplyResources(this.textFile, "textFile");
			this.textFile.Name = "textFile";
			this.textFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.textFile_DragDrop);
			this.textFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.textFile_DragEnter);
			// 
			// buttonPickStatistics
			// 
			resources.ApplyResources(this.buttonPickStatistics, "buttonPickStatistics");
			this.buttonPickStatistics.Name = "buttonPickStatistics";
			this.buttonPickStatistics.UseVisualStyleBackColor = true;
			this.buttonPickStatistics.Click += new System.EventHandler(this.buttonPickStatistics_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textKey
			// 
			resources.ApplyResources(this.textKey, "textKey");
			this.textKey.Name = "textKey";
			// 
			// buttonDecrypt
			// 
			resources.ApplyResources(this.buttonDecrypt, "buttonDecrypt");
			this.buttonDecrypt.Name = "buttonDecrypt";
			this.buttonDecrypt.UseVisualStyleBackColor = true;
			this.buttonDecrypt.Click += new System.EventHandler(this.buttonDecrypt_Click);
			// 
			// Form1
			// 
			this.AcceptButton = this.buttonDecrypt;
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonDecrypt);
			this.Controls.Add(this.textKey);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonPickStatistics);
			this.Controls.Add(this.textFile);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textFile;
		private System.Windows.Forms.Button buttonPickStatistics;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textKey;
		private System.Windows.Forms.Button buttonDecrypt;
	}
}

#pragma warning restore 1591
