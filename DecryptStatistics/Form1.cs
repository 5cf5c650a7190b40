/*
 * Takes the path of an encrypted file, which can be typed, picked in a dialog or dropped on the
 * text box, and decrypts the whole file with Blowfish using the text of the key box. It writes the
 * plain text to a new, non-clashing file in the reports subfolder and opens that file in Notepad.
 * buttonDecrypt_Click does all of that work, while the other handlers only fill in the file path.
 * Each failure ends in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PeopleCounterFunctions;
using Blowfish_NET;
using System.Diagnostics;

namespace DecryptStatistics
{
	/// <summary>
	/// Class for main program form.
	/// </summary>
	public partial class Form1 : Form
	{

		/// <summary>
		/// Form constructor.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

		private void buttonPickStatistics_Click( object sender , EventArgs e )
		{
			OpenFileDialog ofd = new OpenFileDialog();

			if ( ofd.ShowDialog() == DialogResult.OK )
			{
				textFile.Text = ofd.FileName;
			}
		}

		/// <summary>
		/// Each failed check shows a message and returns early. Exceptions that the inner try
		/// blocks do not catch fall through to the two catch blocks at the end.
		/// </summary>
		private void buttonDecrypt_Click( object sender , EventArgs e )
		{
			string fullfilename;
			string key;
			string EncryptedInput = null;
			string DecryptedOutput="";
			
			System.IO.StreamWriter File_Out;
			ProcessStartInfo procinfo;
			
			string filename;
			string replacestring;
			string OutputDirectory;
			string outfile;
			int i;
			BlowfishSimple bf;

			// init
			bf = null;
			outfile = null;
			filename = null;
			replacestring = null;
			OutputDirectory = null;
			procinfo = null;
			
			File_Out = null;

			try
			{
				// get filename
				fullfilename = textFile.Text;

				if ( String.IsNullOrEmpty( fullfilename ) ) // no file name in editbox
				{
					MessageBox.Show( MyResources.GetString( "InputFileNotSet" ) , MyResources.GetString( "UnableToOpenFile" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
					return;
				}

				// check file existence
				if ( !File.Exists( fullfilename ) )
				{
					MessageBox.Show( MyResources.GetString( "InputFileDoesNotExist" ) , MyResources.GetString( "UnableToOpenFile" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
					return;
				}

				// get password
				key = textKey.Text;

				// read file
				try
				{
					// A failed read is only logged, and EncryptedInput stays null, so the empty
					// check below reports it as an empty file.
					EncryptedInput = File.ReadAllText( fullfilename );
				}
				catch ( Exception exRead )
				{
					Log.UpdateDevLog("Error in DecryptStatistics,buttonDecrypt_Click "+ exRead.Message);
				}

				if ( String.IsNullOrEmpty( EncryptedInput ) ) // file is empty or unreadable
				{
					MessageBox.Show( MyResources.GetString( "FileIsEmptyNothingToDecrypt" ) , MyResources.GetString( "FileIsEmpty" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
					return;
				}

				// decrypt

				bf = new BlowfishSimple( key );
				// An empty result is the only sign of a wrong key that this code checks for, and
				// it is reported the same way as an empty file.
				DecryptedOutput = bf.Decrypt( EncryptedInput );

				if ( String.IsNullOrEmpty( DecryptedOutput ) )
				{
					MessageBox.Show( MyResources.GetString( "WrongPasswordOrEmptyFile" ) , ResourcesDepository.GetString( "Error" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
					return;
				}




				// wherever it fell, let's see what filename it has
				i = fullfilename.LastIndexOf( "\\" );
				// This default name is kept when the path has no slash or backslash, or when it
				// ends in one.
				outfile = "report(PeopleCounterStringToReplace).txt";

				if ( i == -1 )
				{
					i = fullfilename.LastIndexOf( "/" );
				}

				// For "C:\data\stats.enc" the marker goes before the last dot, giving
				// "stats(PeopleCounterStringToReplace).enc". A name with no dot gets the marker
				// appended instead.
				if ( i != -1 && i != fullfilename.Length - 1 ) // if filename is found, sets the real filename
				{
					outfile = fullfilename.Substring( i + 1 );
					i = outfile.LastIndexOf( '.' );

					if ( i != -1 )
					{
						outfile = outfile.Insert( i , "(PeopleCounterStringToReplace)" );
					}
					else
					{
						outfile = outfile + "(PeopleCounterStringToReplace)";
					}
				}

				// where to save

				OutputDirectory = ResourcesDepository.GetString( "ReportsSubfolder" );

				try // create folder if not exists
				{
					// CreateDirectory does nothing if the folder already exists, so only real
					// failures reach the catch.
					Directory.CreateDirectory( OutputDirectory ); // creates folder, if doesn't exists
				}
				catch ( Exception exDir )
				{
					Log.UpdateDevLog("Error in DecryptStatistics,buttonDecrypt_Click 2 "+ exDir.Message);

					MessageBox.Show(MyResources.GetString( "UnableToCreateDirectoryCheckSettings" ) ,
									MyResources.GetString("UnableToCreateDirectory") ,
									MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					return;
				}
				
				filename = Path.Combine(OutputDirectory, outfile);
				// The first candidate drops the marker together with its parentheses, so
				// "stats.enc" is tried before any numbered name.
				replacestring = filename.Replace( "(PeopleCounterStringToReplace)" , "" );

				i = 0;

				// When a name is taken, the text inside the parentheses becomes a counter, giving
				// "stats(0).enc", then "stats(1).enc" and so on until the name is free.
				while ( File.Exists( replacestring ) )
				{
					replacestring = filename.Replace( "PeopleCounterStringToReplace" , ( i++ ).ToString() );
				}

				// create file
				File_Out = File.CreateText( replacestring );
				try
				{
					File_Out.Write( DecryptedOutput );
				}
				finally
				{
					// The finally block closes the writer even if Write throws, and the exception
					// then goes on to the outer catch.
					File_Out.Close();
				}

				// notepad shortcut
				procinfo = new ProcessStartInfo( "notepad" , replacestring );

				// try opening notepad
				try
				{
					// The file has already been saved at this point, so a Notepad failure only
					// shows where the output was written.
					Process.Start( procinfo );
				}
				catch ( Exception exNotepad )
				{
					Log.UpdateDevLog("Error in DecryptStatistics,buttonDecrypt_Click 3 "+ exNotepad.Message);

					MessageBox.Show(MyResources.GetString( "MessageWasSavedTo" )
										+ replacestring , MyResources.GetString( "UnableToOpenFile" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
					return; // error
				}

				return; // OK

			}

			// exceptions

			catch ( OutOfMemoryException )
			{
				MessageBox.Show( MyResources.GetString( "OutOfMemoryException" ) ,
					MyResources.GetString( "OperationError" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
			}
			catch ( Exception ex )
			{
				MessageBox.Show(MyResources.GetString( "AdditionalErrorInformation" )
					+ ex.Message ,
					MyResources.GetString( "OperationError" ) , MessageBoxButtons.OK , MessageBoxIcon.Error );
			}
		
		
		}

		private void Form1_FormClosed( object sender , FormClosedEventArgs e )
		{
			// Closing the form kills the whole process at once instead of letting the application
			// shut down normally.
			Process.GetCurrentProcess().Kill();
		}

		private void textFile_DragEnter( object sender , DragEventArgs e )
		{
			// Every drag is offered Copy without checking its format, and DragDrop decides what to
			// use.
			e.Effect = DragDropEffects.Copy;
		}

		private void textFile_DragDrop( object sender , DragEventArgs e )
		{
			string data ;

			data="";

			// Dropped text is preferred over a file list, and only the first of several dropped
			// files is used. If neither format is present, the box is cleared.
			if ( e.Data.GetDataPresent( DataFormats.Text ) )
			{
				data = e.Data.GetData( DataFormats.Text ).ToString();
			}
			else if ( e.Data.GetDataPresent( DataFormats.FileDrop ) )
			{
				data = ( ( string[] ) e.Data.GetData( DataFormats.FileDrop ) )[ 0 ];
			}

			textFile.Text = data;
		}
	}

}
