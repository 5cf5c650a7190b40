/*
 * Enables visual styles, then runs ClientForm as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace PeopleCounterClient
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new ClientForm());
		}
	}
}
