namespace PeopleCounterConfigureOffice
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// "/restart" offers to restart the mail downloader service after saving.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args.Length > 0 && args[0] == "/restart"));
        }
    }
}
