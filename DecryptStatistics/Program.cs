/*
 * Runs Form1 as the main window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace DecryptStatistics
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run( new Form1() );
		}
	}
}
