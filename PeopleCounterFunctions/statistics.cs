/*
 * Keeps people-counting statistics for each entrance and builds reports from them. It encrypts and
 * saves the current day's ingoing and outgoing records, loads today's records back, and decrypts
 * report files by trying a list of password keys in turn. Reports are built from per-entrance day
 * arrays supplied through SetDaysStatisticsArray and limited to a start–end period. They are
 * passed in chunks to callbacks registered with SetReportGenerationCallbacks, followed by
 * completion notices. Most instance methods lock the instance with Monitor, and since that lock is
 * reentrant, GenerateReport keeps holding it while every callback runs. Static helpers list
 * entrance numbers from file names, find the file covering a date and pull start and finish stamps
 * out of a report file.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using Blowfish_NET;
using System.Text.RegularExpressions;
using System.Threading;

namespace PeopleCounterFunctions
{
	public class UnmanagedQuery
	{
	   public UnmanagedQuery()
	   {
	   }
	}

	
	public partial class StatisticsThread
	{
		/// <summary>
		/// Each helper that invokes one of these callbacks clears all four if that invocation
		/// throws, so one failing receiver silences every later notification.
		/// </summary>
		UpdateReportProgressDelegate updateReportProgress = null;
		ReportCompleteDelegate reportComplete = null;
		SetReportDelegateMulticam setReport = null;
		ReportSendingCompleteDelegate reportSendingComplete = null;
		/// <summary>
		/// Date that names the files SaveStatisticsMethod writes; when it is null the current time
		/// is used.
		/// </summary>
		public ValueType dateStatistics;
		/// <summary>
		/// Inclusive bounds of the report period; GenerateReportMethod fills them when startDate is
		/// null.
		/// </summary>
		private ValueType startDate, endDate;
		/// <summary>
		/// Entrance selection for GenerateReport: every entrance when isAll is set, otherwise only
		/// the zero-based index.
		/// </summary>
		private bool isAll;
		private uint index;
		private string reportContent;
		/// <summary>
		/// Largest chunk passed to the setReport callback, 10,485,760 characters; a
		/// 25,000,000-character report goes out as 10,485,760 + 10,485,760 + 4,028,480.
		/// </summary>
		private int sendBufferSize = 1024*1024*10;
		private int nCountIn;
		private int nCountOut;
		private bool dataAccurate;
		/// <summary>
		/// Checked between chunks in GenerateReport; set by StopGenerateReport or when
		/// Utilities.stopWorking is seen.
		/// </summary>
		private bool stopReportGenerating;
		private bool m_considerIngoing, m_considerOutgoing;
		/// <summary>
		/// Current day's records for entrance m_camIndex, encrypted by SaveStatisticsMethod and
		/// filled by LoadStatisticsMethod.
		/// </summary>
		string dayStatisticsIn;
		string dayStatisticsOut;
		public int m_camIndex;
		/// <summary>
		/// Shared by all instances: once the user picks Ignore in HandleUnsuccessfulOpening, later
		/// files that no key opens return null without asking.
		/// </summary>
		public static bool ignoreUnsuccessfulOpening;

		// following data should be shared by both multicam and single cam counters
		string[] m_dayReportIn, m_dayReportOut;

		public StatisticsThread(): base()
		{
			dayStatisticsIn = "";
			dayStatisticsOut = "";
			dateStatistics = null;
			startDate = endDate = null;
			reportContent = "";
			nCountIn = 0;
			dataAccurate = true;
			updateReportProgress = null;
			reportComplete = null;
			setReport = null;
			reportSendingComplete = null;
			stopReportGenerating = false;
			m_dayReportIn = null;
			m_dayReportOut = null;
			isAll = false;
		    index = 0;
		    m_considerIngoing = true;
		    m_considerOutgoing = true;
		}

		//multicam-specific function
		public void SetSelectedCamIndex(bool _isAll, uint _index)
		{
			isAll = _isAll;
			index = _index;
		}

		//multicam-specific function
		static public ArrayList GetObjectsNumbers(string folder)
		{
			DirectoryInfo dr = null;
			FileInfo[] fi = null;
			ArrayList al = null;
			int i;
			int iobjects;
			string name = null;

			try
			{
				// Collects the distinct numbers that start the *.dat file names, up to the first
				// '_', so files 12_a.dat and 12_b.dat give the single entry 12.
				dr = new DirectoryInfo(folder);
				fi = dr.GetFiles("*.dat");
				iobjects = fi.Length;
				al = new ArrayList();
				if (iobjects>0)
				{
					for (i=0; i<iobjects; ++i)
					{
						name = fi[i].Name;
						// A name without '_' makes IndexOf return -1 and Substring throw, as a
						// non-numeric prefix does in Convert.ToInt32; the catch logs it and the
						// list keeps only the ids found before that file.
						name = name.Substring(0,name.IndexOf('_'));
						int id = Convert.ToInt32(name);
						bool bFound = false;
						// Linear duplicate check; ids keep the order in which they first appear.
						for (int j=0; j<al.Count; ++j)
						{
							if (id == (int)al[j])
								bFound = true;
						}
						if (!bFound)
						{
							al.Add(id);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::GetObjectsNumbers " + e.Message);
			}
			// Null only when DirectoryInfo or GetFiles throws, such as for a missing folder.
			return al;
		}

		//multicam-specific function
		static public int GetLatestReportIndex(ArrayList _files, DateTime _date, string _tag)
		{
			// Only the first FileStruct whose tag matches is searched. Inside it, the last entry
			// whose start..finish range contains _date (both ends inclusive) wins, so overlapping
			// ranges yield the higher index. The result is -1 when the tag is absent or no range
			// covers the date.
			int idx = -1;
			for (int i = 0; i < _files.Count; ++i)
			{
				FileStruct f = null;
				f = (FileStruct)_files[i];
				if( f.m_tag == _tag )
				{
					for( int j=0; j<f.m_files.Count; ++j )
					{
						if (((FileParameters)f.m_files[j]).m_startDate.CompareTo(_date) <= 0 && ((FileParameters)f.m_files[j]).m_finishDate.CompareTo(_date) >= 0)
						{
							idx = j;
						}
					}
					break;
				}
			}
			return idx;
		}

		//multicam-specific fn
		static public bool GetDatesArraysFromFile( FileParameters _file, ArrayList _start, ArrayList _finish)
		{
			string content = null;
			int offset;
			string line = null;
			int next;

			try
			{
				// Only the decode passwords are tried; a missing, unreadable, empty or
				// undecryptable file gives null and so false.
				content = GetFileContent(_file.m_name, false);
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::GetDatesArraysFromFile " + e.Message);
				return false;
			}
			if (content == null)
			{
				return false;
			}
			// The trailing "\r\n" makes sure the last line ends in '\n', so the loop below reaches
			// it.
			if(!string.IsNullOrEmpty(content) && content.LastIndexOf( "\r\n" ) != content.Length - 2 )
			{
				content += "\r\n";
			}
			// A first line of 30 or more characters is treated as a header and skipped; a shorter
			// one is parsed as a record starting at offset 0.
			offset = content.IndexOf("\n");
			if (offset < 30)
			{
				offset = 0;
			}
			while(true)
			{
				next = content.IndexOf("\n", offset+1);
				if (next == -1)
				{
					break;
				}
				// At offset 0 there is no preceding '\n' to skip, so the substring starts at 0
				// and runs to the '\n', like the other lines.
				if (offset == 0)
				{
					line = content.Substring(0, next-offset);
				}
				else
				{
					line = content.Substring(offset+1,next-offset-1);
				}
				// Lines still carry their '\r', so 20 characters means a bare 19-character stamp,
				// which is a start. A longer line is a stamp followed by more data, and its first
				// 19 characters are a finish.
				if (line.Length == 20)
				{
					_start.Add(DateStringConverter.GetDateTime(line));
				}
				else if (line.Length>20)
				{
					_finish.Add(DateStringConverter.GetDateTime(line.Substring(0,19)));
				}
				offset = next;
			}
			return true;
		}

		/// <summary>
		/// reads file to stirng
		/// </summary>
		static public string GetFileContent(string filename, bool useEncodePassword)
		{
			string decoded;
			string[] passwords;
			int i;
			BlowfishSimple[] enc;
			string content = null;

			passwords = null;
			enc = null;
			decoded = null;
			content = null;

			try
			{
				// A missing file returns null without logging; a read error logs and returns null.
				if (File.Exists(filename))
				{
					content = File.ReadAllText(filename);
				}
				else
				{
					//not necessarily error
					return null;
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::GetFileContent " + e.Message);
				return null;
			}

			// Keys are tried in this order: the decode passwords, then the reports encode password
			// when useEncodePassword is set.
			passwords = Utilities.GetDecodePasswords();
			if (useEncodePassword)
			{
				Array.Resize(ref passwords, passwords.Length + 1);
				passwords[passwords.Length - 1] = Utilities.GetEncodePassword(Utilities.PasswordType.REPORTS_PASSWORD);
			}
			if (passwords == null || passwords.Length == 0)
			{
				throw new ApplicationException(ResourcesDepository.GetString("NoPassword"));
			}

			enc=new BlowfishSimple[passwords.Length];
			for (i = 0; i < enc.Length; ++i)
			{
				enc[i] = new BlowfishSimple(passwords[i]);
			}

			// The first key whose decryption contains a report time stamp is used; an empty file
			// gives null without trying any key.
			if(!string.IsNullOrEmpty( content ))
			{
				decoded = null;
				for( i = 0; i < enc.Length; ++i )
				{
					decoded = enc[i].Decrypt(content);
					if (IsReportContentValid(decoded))
					{
						break;
					}
				}
				// i equals enc.Length only when the loop ran out without a break, meaning no key
				// produced valid content.
				if( i == enc.Length )
				{
					// Depending on the ignore flag or the user's choice, this returns null or
					// throws.
					return HandleUnsuccessfulOpening(filename);
				}
				else
				{
					if(!string.IsNullOrEmpty( decoded ) && decoded.LastIndexOf( "\r\n" ) != decoded.Length - 2 )
					{
						decoded += "\r\n";
					}
					return decoded;
				}
			}
			return null;
		}

		public string GetDayStatistics()
		{
			// Ingoing records only; GetDayStatisticsOut returns the outgoing ones.
			return dayStatisticsIn;
		}

		public void SetDaysStatisticsArray(string[] _dayReportIn, string[] _dayReportOut)
		{
			// Both copies are sized by the ingoing array, so _dayReportOut must be at least as
			// long; index i is the zero-based entrance.
			m_dayReportIn = new string[_dayReportIn.Length];
			m_dayReportOut = new string[_dayReportIn.Length];
			for (int i = 0; i < _dayReportIn.Length; ++i)
			{
				if (_dayReportIn[i] != null)
				{
					m_dayReportIn[i] = (string) _dayReportIn[i].Clone ();
				}
				else
				{
					m_dayReportIn[i] = null;
				}
				if (_dayReportOut[i] != null)
				{
					m_dayReportOut[i] = (string) _dayReportOut[i].Clone ();
				}
				else
				{
					m_dayReportOut[i] = null;
				}
			}
		}

		public string GetDayStatisticsOut()
		{
			return dayStatisticsOut;
		}

		public string GetPeriodStatistics()
		{
			string content = null;

			// Waits while GenerateReport holds the lock; after a run this returns null, because
			// GenerateReport clears reportContent when it finishes.
			Monitor.Enter (this);
			content = reportContent;
			Monitor.Exit (this);

			return content;
		}

		public void SetPeriodStatistics(string stats)
		{
			Monitor.Enter (this);
			reportContent = stats;
			Monitor.Exit (this);
		}

		public void SetReportGenerationCallbacks(UpdateReportProgressDelegate _updateReportProgress, ReportCompleteDelegate _reportComplete, SetReportDelegateMulticam _setReport, ReportSendingCompleteDelegate _reportSendingComplete)
		{
			Monitor.Enter (this);
			updateReportProgress = _updateReportProgress;
			reportComplete = _reportComplete;
			setReport = _setReport;
			reportSendingComplete = _reportSendingComplete;
			Monitor.Exit (this);
		}

		public int GetNumberOfPeopleOverPeriod()
		{
			// Zero once GenerateReport returns, because it resets the totals after passing them to
			// reportComplete.
			return nCountIn;
		}

		public int GetNumberOfPeopleOverPeriodOut()
		{
			return nCountOut;
		}

		public void SetNumberOfPeopleOverPeriod(int numberOfPeople)
		{
			nCountIn = numberOfPeople;
		}

		public void SetNumberOfPeopleOverPeriodOut(int numberOfPeople)
		{
			nCountOut = numberOfPeople;
		}

		public bool IsDataAccurate()
		{
			return dataAccurate;
		}

		public void SaveStatistics()
		{
			// The success result of SaveStatisticsMethod is discarded here.
			SaveStatisticsMethod();
		}

		public bool SaveStatisticsMethod()
		{
			string passphrase = null;
			ValueType datestamp = DateTime.Now;
			string filename = null, filenameOut = null;
			StreamWriter file = null, fileOut = null;
			BlowfishSimple encoder=null;


			// Each early return below calls Monitor.Exit itself; once both files are open, a
			// finally block releases the lock.
			Monitor.Enter (this);

			passphrase = Utilities.GetEncodePassword(Utilities.PasswordType.DATA_PASSWORD);
			if (string.IsNullOrEmpty(passphrase))
			{
				Monitor.Exit (this);
				return false;
			}

			// dateStatistics picks which day's files are written.
			if (dateStatistics != null)
			{
				datestamp = dateStatistics;
			}
			// The ingoing file is Entrance{n}__{date}.dat and the outgoing one
			// Entrance{n}__-{date}.dat, with n = m_camIndex + 1; LoadStatisticsMethod builds the
			// same names.
			filename = ResourcesDepository.GetString ("DataFolder") + "Entrance" + (m_camIndex+1) + "__" + DateStringConverter.GetCurrentFormattedDate(datestamp) + ".dat";
			filenameOut = ResourcesDepository.GetString ("DataFolder") + "Entrance" + (m_camIndex+1) + "__-" + DateStringConverter.GetCurrentFormattedDate(datestamp) + ".dat";

			try
			{
				Directory.CreateDirectory(ResourcesDepository.GetString("DataFolder"));
				// CreateDirectory does nothing if the folder exists; only the ingoing file is
				// deleted, and File.CreateText below overwrites an existing file anyway.
				File.Delete(filename);
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::SaveStatisticsMethod " + e.Message);
				Monitor.Exit (this);
				return false;
			}
			
			file=null;
			fileOut=null;
			try
			{
				file = File.CreateText (filename);
				fileOut = File.CreateText (filenameOut);
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::SaveStatisticsMethod 2 " + e.Message);
				// If the second CreateText fails, the first writer is closed, leaving the newly
				// created ingoing file empty.
				if (file != null)
					file.Close ();
				Monitor.Exit (this);
				return false;
			}

			try
			{
				// Both directions use the DATA_PASSWORD key, the same key LoadStatisticsMethod
				// decrypts with.
				encoder=new BlowfishSimple(passphrase);
				file.Write(encoder.Encrypt(dayStatisticsIn));
				file.Close ();				

				fileOut.Write(encoder.Encrypt(dayStatisticsOut));
				fileOut.Close ();
			}
			finally
			{
				// Reached also when encrypting or writing throws: both files are closed (closing a
				// closed writer does nothing; a close failing again leaves the first error to be
				// thrown) and the lock is released.
				try { file.Close (); } catch (IOException) { }
				try { fileOut.Close (); } catch (IOException) { }
				Monitor.Exit (this);
			}
			return true;
		}

		public void LoadStatistics(int camIdx)
		{
			LoadStatisticsMethod(camIdx);
		}

		public bool LoadStatisticsMethod(int camIdx)
		{
			string filename = null, filenameOut = null;
			string file = null, fileOut = null;
			string passphrase=null;
			BlowfishSimple decoder=null;
			ValueType Day = null;

			Monitor.Enter(this);

			// Always today's files, whatever dateStatistics holds, and for camIdx rather than
			// m_camIndex.
			Day=DateTime.Now.Date;
			filename = ResourcesDepository.GetString ("DataFolder") + "Entrance" + (camIdx+1) + "__" + DateStringConverter.GetCurrentFormattedDate(Day) + ".dat";
			filenameOut = ResourcesDepository.GetString ("DataFolder") + "Entrance" + (camIdx+1) + "__-" + DateStringConverter.GetCurrentFormattedDate(Day) + ".dat";
			file = null;
			fileOut = null;

			bool inputFileExists = File.Exists(filename);
			bool outputFileExists = File.Exists(filenameOut);
			// When neither file exists, the statistics are cleared and the load counts as a
			// success.
			if(!inputFileExists && !outputFileExists){
				dayStatisticsIn = "";
				dayStatisticsOut = "";
				Monitor.Exit (this);
				return true;
			}

			try
			{
				// A missing file leaves that direction's statistics as they were.
				if (inputFileExists)
				{
					file = File.ReadAllText(filename);
				}
				if (outputFileExists)
				{
					fileOut = File.ReadAllText(filenameOut);
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::LoadStatisticsMethod " + e.Message);
				Monitor.Exit (this);
				return false;
			}

			if (string.IsNullOrEmpty(file) && string.IsNullOrEmpty(fileOut))
			{
				dayStatisticsIn = "";
				dayStatisticsOut = "";
				Monitor.Exit(this);
				return true;
			}
			// The passphrase is fetched only when there is something to decrypt.
			passphrase = Utilities.GetEncodePassword(Utilities.PasswordType.DATA_PASSWORD);
			if (string.IsNullOrEmpty(passphrase))
			{
				Monitor.Exit (this);
				return false;
			}

			decoder=new BlowfishSimple(passphrase);
			if (!string.IsNullOrEmpty(file))
			{
				dayStatisticsIn = decoder.Decrypt(file);
				if(!string.IsNullOrEmpty(dayStatisticsIn) && dayStatisticsIn.LastIndexOf( "\r\n" ) != dayStatisticsIn.Length - 2 )
				{
					dayStatisticsIn += "\r\n";
				}
			}
			if (!string.IsNullOrEmpty(fileOut))
			{
				dayStatisticsOut = decoder.Decrypt(fileOut);
				if(!string.IsNullOrEmpty(dayStatisticsOut) && dayStatisticsOut.LastIndexOf( "\r\n" ) != dayStatisticsOut.Length - 2 )
				{
					dayStatisticsOut += "\r\n";
				}
			}
			Monitor.Exit (this);			
			return true;
		}

		public void GenerateReport()
		{
			int stringLength, i;
			bool keepGoing;
			int sendChunkSize;
			int numPeopleSum= 0;
			int numPeopleSumOut = 0;
			int numEntrances;

			// Held for the whole run. Because Monitor is reentrant, the callback helpers enter it
			// again, and other threads using the locked getters and setters wait until every
			// selected entrance has been reported.
			Monitor.Enter (this);
			numEntrances = Utilities.GetNumberOfEntrances();
			for (int j = 0; j < numEntrances; ++j)
			{
				if (!isAll && j != (int) index)
				{
					continue;
				}
				// set report for all cams separately
				//indices of o/p stored will be aray index + 1
				GenerateReportMethod(false, ( j + 1 ).ToString());
				// Totals are added up here, before the next pass of GenerateReportMethod
				// overwrites them.
				numPeopleSum += GetNumberOfPeopleOverPeriod();
				numPeopleSumOut += GetNumberOfPeopleOverPeriodOut();

				if (!stopReportGenerating)
				{
					stringLength = reportContent.Length;
					i = 0;
					keepGoing = true;
					while (!stopReportGenerating)
					{
						if (i >= stringLength || keepGoing == false)
						{
							break;
						}
						// On a stop request, zero totals and an empty report for entrance j are
						// sent, and sending stops. Any remaining selected entrances are still
						// built but not sent.
						if (Utilities.stopWorking)//attempt to close the whole counter
						{
							SetNumberOfPeopleOverPeriod(0);
							SetNumberOfPeopleOverPeriodOut(0);
							SendReportComplete();
							SetReport ("", 0, j);
							stopReportGenerating = true;
							break;
						}
						// Full buffer-sized chunks, then the remainder; an empty report sends
						// nothing.
						if( i + sendBufferSize <= stringLength )
						{
							sendChunkSize = sendBufferSize;
						}
						else
						{	
							sendChunkSize = stringLength - i;
						}
						// set the chuck of the report to display in the form
						// send the report to web
						keepGoing = SetReport(reportContent.Substring(i,sendChunkSize),stringLength, j);
						// i moves by a full buffer, so after the shorter last chunk it is at least
						// stringLength and the loop ends.
						i += sendBufferSize;
					}
				}
				// Without isAll the loop stops after the selected entrance; an index at or beyond
				// numEntrances generates nothing and reports zeros.
				if (!isAll)
				{
					break;
				}
			}
			// The totals of all generated entrances are reported once, then the report and totals
			// are reset.
			SetNumberOfPeopleOverPeriod(numPeopleSum);
			SetNumberOfPeopleOverPeriodOut(numPeopleSumOut);
			SendReportComplete();
			SendReportSendingComplete();
			reportContent = null;
			SetNumberOfPeopleOverPeriod(0);
			SetNumberOfPeopleOverPeriodOut(0);
			Monitor.Exit (this);
		}

		/// <summary>
		/// Builds the report of one entrance (numbered from 1) for startDate..endDate (today when no
		/// period is set): the interval header, then one "time-stamp in out" line per record of the
		/// day statistics, start stamps as they are; nCountIn and nCountOut get the totals.
		/// </summary>
		void GenerateReportMethod(bool flag, string entranceNo)
		{
			// entranceNo is one-based text, so "3" selects index 2 of the day arrays.
			int entranceIdx = Convert.ToInt32(entranceNo) - 1;
			StringBuilder report = new StringBuilder();

			// Once set here, the period stays in place for later runs.
			if (startDate == null)
			{
				startDate = DateTime.Now.Date;
				endDate = DateTime.Now;
			}
			report.Append(GetIntervalInfo(entranceIdx, startDate, endDate) + "\r\n");
			nCountIn = AppendReportLines(report, m_dayReportIn, entranceIdx, false);
			// Progress goes to 50 after the ingoing pass and 100 after the outgoing one; a
			// throwing progress callback clears the callbacks, but the report is still built.
			UpdateReportPercent(50);
			nCountOut = AppendReportLines(report, m_dayReportOut, entranceIdx, true);
			UpdateReportPercent(100);
			reportContent = report.ToString();
		}

		/// <summary>
		/// Day statistics lines are a 19-character time stamp, optionally followed by a space and the
		/// number of people counted then. Returns the number of people in the period.
		/// </summary>
		int AppendReportLines(StringBuilder report, string[] dayReport, int entranceIdx, bool outgoing)
		{
			int count = 0;
			// A missing array, an out-of-range entrance or a null entry adds nothing and counts 0.
			if (dayReport == null || entranceIdx >= dayReport.Length || dayReport[entranceIdx] == null)
				return 0;
			// RemoveEmptyEntries stops the '\r' '\n' pairs from producing empty lines.
			foreach (string line in dayReport[entranceIdx].Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				DateTime time = DateStringConverter.GetDateTime(line.Substring(0, 19));
				// Both period bounds are inclusive.
				if (time < (DateTime)startDate || time > (DateTime)endDate)
					continue;
				if (line.Length == 19)
				{
					report.Append(line + "\r\n");
					continue;
				}
				// For the line "{stamp} 3", the count is 3 and the output is "{stamp} 3 0" when
				// ingoing or "{stamp} 0 3" when outgoing.
				int people = Convert.ToInt32(line.Substring(20));
				count += people;
				report.Append(line.Substring(0, 19) + (outgoing ? " 0 " + people : " " + people + " 0") + "\r\n");
			}
			return count;
		}

		public void StopGenerateReport()
		{
			stopReportGenerating = true;
		}

		/// <summary>
		/// True when the text contains, anywhere, a stamp shaped dddd-dd-dd:dd-dd-dd;
		/// GetFileContent uses this to accept a key's decryption.
		/// </summary>
		static public bool IsReportContentValid(string fileContent)
		{
			Regex reportLinePattern= null;
			Match reportLine=null;

			if (fileContent == null)
			{
				return false;
			}
			try
			{
				reportLinePattern=new Regex(@"\d{4,4}-\d{2,2}-\d{2,2}:\d{2,2}-\d{2,2}-\d{2,2}");
				reportLine = reportLinePattern.Match(fileContent);
				return reportLine.Success;
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::IsReportContentValid " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Shared pattern of the four callback helpers: a null callback counts as success, while a
		/// throwing one is logged, all four callbacks are dropped and false is returned.
		/// </summary>
		bool UpdateReportPercent(int percent)
		{
			Monitor.Enter (this);
			try
			{
				if (updateReportProgress != null)
				{
					updateReportProgress(percent);
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::UpdateReportPercent " + e.Message);
				updateReportProgress = null;
				reportComplete = null;
				setReport = null;
				reportSendingComplete = null;
				Monitor.Exit (this);
				return false;
			}
			Monitor.Exit (this);
			return true;
		}

		bool SendReportComplete()
		{
			Monitor.Enter (this);
			try
			{
				if (reportComplete != null)
				{
					// Passes the totals held at the moment of the call.
					reportComplete(nCountIn, nCountOut);
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::SendReportComplete " + e.Message);
				updateReportProgress = null;
				reportComplete = null;
				setReport = null;
				reportSendingComplete = null;
				Monitor.Exit (this);
				return false;
			}
			Monitor.Exit (this);
			return true;
		}

		bool SetReport(string report, int totalSize, int index)
		{
			Monitor.Enter (this);
			try
			{
				if (setReport != null)
				{
					// index is the zero-based entrance passed by GenerateReport.
					setReport(report, totalSize, index);
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::SetReport " + e.Message);
				updateReportProgress = null;
				reportComplete = null;
				setReport = null;
				reportSendingComplete = null;
				Monitor.Exit (this);
				return false;
			}
			Monitor.Exit (this);
			return true;
		}

		bool SendReportSendingComplete()
		{
			Monitor.Enter (this);
			try
			{
				if (reportSendingComplete != null)
				{
					reportSendingComplete();
				}
			}
			catch (Exception e)
			{
				Log.UpdateDevLog("Error in StatisticsThread::SendReportSendingComplete " + e.Message);
				updateReportProgress = null;
				reportComplete = null;
				setReport = null;
				reportSendingComplete = null;
				Monitor.Exit (this);
				return false;
			}
			Monitor.Exit (this);
			return true;
		}

		/// <summary>
		/// Abort throws. Retry returns null and leaves the flag unset, so the next failed file asks
		/// again. Ignore returns null and sets the shared flag.
		/// </summary>
		static string HandleUnsuccessfulOpening(string filename)
		{
			if (ignoreUnsuccessfulOpening)
			{
				return null;
			}
			string content = null;

			DialogResult userInput = MessageBox.Show(ResourcesDepository.GetString("NoApplicablePasswordsFound") + " " + filename + "\n" + ResourcesDepository.GetString("DoYouWantToContinue") + "\n\n" + ResourcesDepository.GetString("AbortDescription") + "\n" + ResourcesDepository.GetString("RetryDescription") + "\n" + ResourcesDepository.GetString("IgnoreDescription"), ResourcesDepository.GetString("Error"), MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand);
			if (userInput == DialogResult.Abort)
			{
				throw new ApplicationException(ResourcesDepository.GetString("NoApplicablePasswordsFound"));
			}
			else if (userInput == DialogResult.Retry)
			{
				content = null;
			}
			else
			{
				ignoreUnsuccessfulOpening = true;
			}
			return content;
		}

		string GetIntervalInfo(int entranceIdx, ValueType startDate, ValueType endDate)
		{
			string interval = null;

			// For entrance index 2 this gives {ShopID}-3_{start}_{end}, with ShopID read from the
			// counter parameters XML on every call.
			interval = XmlFunctions.GetXMLParameter("/CounterParameters/ShopID") + "-" + (entranceIdx+1).ToString() + "_" + DateStringConverter.GetCurrentFormattedTime(startDate) + "_" + DateStringConverter.GetCurrentFormattedTime(endDate);
			return interval;
		}
	}
	/// <summary>
	/// Groups FileParameters entries under a tag; GetLatestReportIndex searches m_files of the
	/// first group whose tag matches.
	/// </summary>
	public class FileStruct
	{
		public string m_tag;
		public ArrayList m_files;
	}
}
