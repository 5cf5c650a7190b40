using System;
using System.Drawing;
using System.Windows.Forms;
using PeopleCounterFunctions;
using PeopleCounterService;

namespace PeopleCounterClient
{
	/// <summary>
	/// Example client of the counting service: the live counters and video of the chosen
	/// entrance (or the sum of all entrances) at the chosen resolution.
	/// </summary>
	public class ClientForm : Form
	{
		private ComboBox entrances = new ComboBox();
		private ComboBox resolutions = new ComboBox();
		private Label counters = new Label();
		private PictureBox picture = new PictureBox();
		private ReceiverServer receiver;

		public ClientForm()
		{
			Text = "People counter";
			ClientSize = new Size(340, 320);
			entrances.DropDownStyle = resolutions.DropDownStyle = ComboBoxStyle.DropDownList;
			entrances.SetBounds(10, 10, 150, 24);
			resolutions.SetBounds(170, 10, 100, 24);
			resolutions.Items.AddRange(new object[] { "320 x 240", "160 x 120" });
			counters.SetBounds(10, 44, 320, 20);
			picture.SetBounds(10, 70, 320, 240);
			Controls.AddRange(new Control[] { entrances, resolutions, counters, picture });

			receiver = new ReceiverServer(this, new UpdateVideoDelegate(UpdateFrame), new UpdateCounterDelegate(UpdateCounter), 0, null, null, null, null);
			Load += new EventHandler(ClientForm_Load);
			FormClosed += delegate { receiver.Dispose(); };
		}

		private void ClientForm_Load(object sender, EventArgs e)
		{
			if (!receiver.ConnectToStatisticsServer())
			{
				counters.Text = "The service PeopleCounterService does not answer.";
				return;
			}
			entrances.Items.AddRange(receiver.GetEntrancesNames());
			entrances.Items.Add("All entrances");
			// the number of entrances selects all of them
			entrances.SelectedIndexChanged += delegate { receiver.SetCamIndex(entrances.SelectedIndex); };
			resolutions.SelectedIndexChanged += delegate
			{
				int width = resolutions.SelectedIndex == 0 ? 320 : 160;
				receiver.SetDesiredResolution(width, width * 3 / 4);
			};
			// the first choices are sent too: the service keeps those of the previous client
			entrances.SelectedIndex = 0;
			resolutions.SelectedIndex = 0;
		}

		private bool UpdateCounter(int counter, int counterOut)
		{
			counters.Text = "In: " + counter + "    Out: " + counterOut;
			return true;
		}

		private bool UpdateFrame(byte[] pixels, int width, int height)
		{
			Bitmap frame = Utilities.UnpackImage(pixels, width, height, null);
			if (frame == null)
				return true;
			// a copy, as Mono does not draw the 24-bit bitmap itself
			Image previous = picture.Image;
			picture.Image = new Bitmap(frame);
			frame.Dispose();
			if (previous != null)
				previous.Dispose();
			return true;
		}
	}
}
