/*
 * Talks to a POP3 server through a NetworkTalker stream: it logs on, lists messages, fetches whole
 * messages or headers as PopMail, deletes messages and quits. Every request follows one pattern.
 * BeginWait starts a thread blocked on tLock, the command is written, an asynchronous read
 * callback gathers the reply in the shared AsyncState and pulses tLock once the reply is complete,
 * and WaitToEnd polls until that thread ends or the timeout runs out. Writes use the same scheme
 * with wLock. GetList must fill MailList before any get or delete call.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections;

namespace PopEngine
{
	/// <summary>
	/// Read state passed as the async-state object to every BeginRead and BeginWrite. Data holds
	/// the text of a reply, MailStream gathers the raw bytes of multi-line replies, and
	/// RemainingBytes counts down a size, although reading stops on the terminator rather than on
	/// this count.
	/// </summary>
	internal class AsyncState
	{
		public Stream Stream;
		public NetworkTalker Client;
		public byte[] Buffer;
		public string Data = "";
		public int RemainingBytes;
		public MemoryStream MailStream;

		public AsyncState()
		{
			Buffer = new byte[1000];
		}
	}

	public class PopHandler
	{
		private NetworkTalker Talker;
		private Thread WaitThread;
		private Thread wWaitThread;
		private AsyncState State;
		private ArrayList MailList;
		private DateTime LastHeartBeat;
		private bool repeatRead;
		
		/// <summary>
		/// Seconds of silence allowed since LastHeartBeat before WaitToEnd gives up; every read or
		/// write callback refreshes LastHeartBeat.
		/// </summary>
		private int timeout;
		/// <summary>
		/// Kept so that WaitToEnd can reissue BeginRead when repeatRead is set; only the
		/// parameterless StartEndMailRead assigns it.
		/// </summary>
		private AsyncCallback ReadToEndMailCallback;

		public PopHandler(string Servername, int Port, string UserName, string Password, int _timeuot):this(Servername, Port, UserName, Password, false, _timeuot)
		{
			
		}

		/// <summary>
		/// Reads the greeting line that ends in CRLF. A reply starting with "+" leads on to USER
		/// and PASS; any other reply throws with the greeting text attached.
		/// </summary>
		private void initialize(string UserName, string Password)
		{
			repeatRead = false;
			State = new AsyncState();
			State.Client = Talker;
			State.Stream = Talker.GetStream();

			// The waiter has to be blocked in Monitor.Wait before a callback pulses, so BeginWait
			// runs first and then sleeps 100 ms before the read starts.
			BeginWait();
			StartLFRead();
			WaitToEnd();

			if(State.Data.StartsWith("+"))
			{
				State.Data = "";
				LogOn(UserName, Password);
			}
			else
			{
				Exception ex = new Exception("Error! Connect to Server Failed!" + State.Data);
				State.Data = "";
				throw(ex);
			}
		}

		public PopHandler(string Servername, int Port, string UserName, string Password, bool useSecurity, int _timeuot)
		{
			Talker = new NetworkTalker(Servername, Port, useSecurity);
			timeout = _timeuot;
			initialize(UserName, Password);
		}

		/// <summary>
		/// Polls every 100 ms until the waiter thread ends. Once more than timeout seconds have
		/// passed since LastHeartBeat, it pulses tLock itself, or aborts the waiter if the lock
		/// can't be taken within 100 ms, and throws "Timeout on Server" after the thread ends.
		/// Example: with timeout 30 and the last data 31 s ago, the exception follows.
		/// </summary>
		private void WaitToEnd()
		{
			bool OK = true;
			do
			{
				if(DateTime.Now.Subtract(LastHeartBeat).TotalSeconds > timeout)
				{
					
					if(Monitor.TryEnter(tLock, 100))
					{
						Monitor.Pulse(tLock);
						Monitor.Exit(tLock);
					}
					else
					{
						WaitThread.Abort();
					}

					OK = false;
				}
				if(repeatRead)
				{
					repeatRead = false;
					State.Stream.BeginRead(State.Buffer, 0, State.Buffer.Length, ReadToEndMailCallback, State);
				}
			}
			while(!WaitThread.Join(100));

			if(!OK)
			{
				Exception ex = new Exception("Timeout on Server");
				throw(ex);
			}
		}

		public void DeleteAllMails()
		{
			if(MailList != null)
			{
				// Deletes from the end so that RemoveAt in DeleteMail does not shift the indexes
				// still to be visited.
				for(int i=MailList.Count - 1;i>-1;i--)
					DeleteMail(i);
			}
			else
			{
				InvalidOperationException ex = new InvalidOperationException("Get Maillist first!");
				throw(ex);
			}

		}

		public void DeleteMail(int Index)
		{
			if(MailList != null)
			{
				if(MailList.Count > Index & Index > -1)
				{
					// Each entry is a LIST line split on spaces, so [0] is the server's message
					// number and [1] its size. Example: "3 1420" sends DELE 3.
					string[] listEntry = (string[])MailList[Index];
					ExecuteCommand(string.Format("DELE {0}", listEntry[0]));
					// Later entries move down one index, so callers' indexes change after a
					// delete.
					MailList.RemoveAt(Index);
				}
				else
				{
					IndexOutOfRangeException ex = new IndexOutOfRangeException("Error! Mailindex out of range");
					throw(ex);
				}
			}
			else
			{
				InvalidOperationException ex = new InvalidOperationException("Get List of Mails first!");
				throw(ex);
			}
		}

		public PopMail GetMail(int Index)
		{
			PopMail result;
			if(MailList != null)
			{
				if(MailList.Count > Index & Index > -1)
				{
					string[] listEntry = (string[])MailList[Index];
					// RETR is written directly rather than through ExecuteCommand, so the +OK line
					// lands in the same buffer as the message and is cut off below by skipping
					// past the first CRLF.
					WriteServer(string.Format("Retr {0}", listEntry[0]));
					State.MailStream = new MemoryStream();
					BeginWait();
					StartEndMailRead(int.Parse(listEntry[1]));

					WaitToEnd();
					// Data still ends with the ".\r\n" terminator line, and PopMail's parser never
					// visits its last two lines.
					result = new PopMail(State.Data.Substring(State.Data.IndexOf("\r\n")+2));
					State.Data = "";
				}
				else
				{
					IndexOutOfRangeException ex = new IndexOutOfRangeException("Mailindex invalid");
					throw(ex);
				}
			}
			else
			{
				InvalidOperationException ex = new InvalidOperationException("Get Maillist first!");
				throw(ex);
			}

			return result;
		}

		public PopMail GetMailHeader(int Index)
		{
			PopMail result;
			if(MailList != null)
			{
				if(MailList.Count > Index & Index > -1)
				{
					string[] listEntry = (string[])MailList[Index];
					// TOP n 0 requests the headers with no body lines; the reply is read and
					// parsed exactly like a full message.
					WriteServer(string.Format("Top {0} 0", listEntry[0]));
					State.MailStream = new MemoryStream();
					BeginWait();
					StartEndMailRead(int.Parse(listEntry[1]));

					WaitToEnd();
					result = new PopMail(State.Data.Substring(State.Data.IndexOf("\r\n")+2));
					State.Data = "";
				}
				else
				{
					IndexOutOfRangeException ex = new IndexOutOfRangeException("Mailindex invalid");
					throw(ex);
				}
			}
			else
			{
				InvalidOperationException ex = new InvalidOperationException("Get Maillist first!");
				throw(ex);
			}

			return result;
		}

		public string[] GetList()
		{
			string result = ExecuteCommand("LIST", true);
			string[] returnValue = null;

			// The first reply chunk may already hold the whole list. Otherwise what has arrived is
			// copied into MailStream and reading goes on until the CRLF.CRLF terminator.
			if(!result.EndsWith("\r\n.\r\n"))
			{	
				BeginWait();
				State.MailStream = new MemoryStream();
				State.MailStream.Write(System.Text.Encoding.Default.GetBytes(result), 0, result.Length);
				StartEndMailRead(); //Start reading the list into the State.MailStream -> Reads till end of list

				WaitToEnd();
				result = State.Data;
				State.Data = "";
			}

			// The pieces are +OK, one "number size\r" per message, ".\r" and an empty tail, which
			// gives Length-3 entries. Example: "+OK\r\n1 120\r\n2 300\r\n.\r\n" gives 5 pieces,
			// returns {"120","300"} and stores ["1","120"] and ["2","300"]. An empty mailbox
			// returns null and leaves MailList as it was.
			string[] lines = result.Split('\n');
			if(lines.Length-3 > 0)
			{
				returnValue = new string[lines.Length-3];
				MailList = new ArrayList();
				for(int i=0;i<returnValue.Length;i++)
				{
					returnValue[i] = lines[i+1].Split(' ')[1].Split('\r')[0];
					MailList.Add(lines[i+1].Substring(0, lines[i+1].Length-1).Split(' '));
				}
			}

			return returnValue;
		}

		public void Disconnect()
		{
			// After QUIT, both the talker and the stream it handed out are closed.
			ExecuteCommand("QUIT");
			
			State.Client.Close();
			State.Stream.Close();
		}

		const int TransferBlockSize = 1000;
		private void StartEndMailRead(int Size)
		{
			LastHeartBeat = DateTime.Now;
			State.RemainingBytes = Size;
			State.Buffer = new byte[TransferBlockSize];
			State.Stream.BeginRead(State.Buffer, 0, TransferBlockSize, new AsyncCallback(ReadToEndMail), State);
		}
		
		private void StartEndMailRead()
		{
			LastHeartBeat = DateTime.Now;
			State.RemainingBytes = 0;
			State.Buffer = new byte[TransferBlockSize];
			State.Stream.BeginRead(State.Buffer, 0, State.Buffer.Length, ReadToEndMailCallback = new AsyncCallback(ReadToEndMail), State);
		}
		
		/// <summary>
		/// Finishes the async read and then continues with blocking Read calls on the callback
		/// thread. Each chunk is appended to MailStream. When the last five bytes written are
		/// CRLF.CRLF, the whole stream is decoded with Encoding.Default into Data and tLock is
		/// pulsed. A zero-byte read means the server closed the connection, so it pulses and
		/// disconnects. Any exception only pulses, and WaitToEnd returns with whatever Data holds.
		/// </summary>
		private void ReadToEndMail(IAsyncResult Result)
		{
			AsyncState State = (AsyncState)Result.AsyncState;
			int Readed;

			try
			{
				Readed = State.Stream.EndRead(Result);
				while(Readed > 0)
				{
					LastHeartBeat = DateTime.Now;
					State.MailStream.Write(State.Buffer, 0, Readed);
					State.RemainingBytes -= Readed;
					State.Buffer = new byte[TransferBlockSize];
					if(State.MailStream.Position >= 5)
					{
						// Reading the five bytes moves Position back to the end, so the next Write
						// still appends.
						State.MailStream.Position -= 5;
						byte[] Fiver = new byte[5];
						State.MailStream.Read(Fiver, 0, 5);

						string FiverString = System.Text.Encoding.Default.GetString(Fiver, 0, 5);
						if(FiverString.EndsWith("\r\n.\r\n"))
						{
							StreamReader Reader = new StreamReader(State.MailStream, System.Text.Encoding.Default);
							State.MailStream.Position = 0;
							State.Data = Reader.ReadToEnd();
							Reader.Close();
						}
					}

					if(State.Data.EndsWith("\r\n.\r\n"))
					{
						State.MailStream.Close();
						State.MailStream = null;
						GC.Collect();
						Monitor.Enter(tLock);
						Monitor.Pulse(tLock);
						Monitor.Exit(tLock);
						return;
					}
					else
					{
						Readed = State.Stream.Read(State.Buffer, 0, State.Buffer.Length);
					}
				}
				State.MailStream.Close();
				State.MailStream = null;
				GC.Collect();
				Monitor.Enter(tLock);
				Monitor.Pulse(tLock);
				Monitor.Exit(tLock);

				Disconnect();
			}
			catch
			{
				Monitor.Enter(tLock);
				Monitor.Pulse(tLock);
				Monitor.Exit(tLock);
			}			
		}

		private void StartLFRead()
		{
			LastHeartBeat = DateTime.Now;
			State.Stream.BeginRead(State.Buffer, 0, State.Buffer.Length, new AsyncCallback(ReadToCRLF), State);
		}

		/// <summary>
		/// Appends each chunk to Data and reissues BeginRead until Data ends with CRLF, which means
		/// one complete status line. Data is not cleared here, so callers empty it after use.
		/// </summary>
		private void ReadToCRLF(IAsyncResult Result)
		{
			AsyncState State = (AsyncState)Result.AsyncState;
			int Readed;
			try
			{
				Readed = State.Stream.EndRead(Result);
				if(Readed != 0)
				{
					LastHeartBeat = DateTime.Now;
					State.Data += System.Text.Encoding.Default.GetString(State.Buffer, 0, Readed);
					if(State.Data.EndsWith("\r\n"))
					{
						Monitor.Enter(tLock);
						Monitor.Pulse(tLock);
						Monitor.Exit(tLock);
					}
					else
					{
						State.Stream.BeginRead(State.Buffer, 0, State.Buffer.Length, new AsyncCallback(ReadToCRLF), State);
					}
				}
				else
				{
					Monitor.Enter(tLock);
					Monitor.Pulse(tLock);
					Monitor.Exit(tLock);
					Disconnect();
				}
			}
			catch
			{
				Monitor.Enter(tLock);
				Monitor.Pulse(tLock);
				Monitor.Exit(tLock);
			}
		}
		object tLock = new object();
		object wLock = new object();

		/// <summary>
		/// The write side mirrors the read side: wWaiter blocks on wLock until DataWritten pulses,
		/// and EndWriteServer joins that thread.
		/// </summary>
		private void BeginWriteServer()
		{
			wWaitThread = new Thread(new ThreadStart(wWaiter));
			wWaitThread.Start();
			Thread.Sleep(100);

		}

		private void wWaiter()
		{
			Monitor.Enter(wLock);
			Monitor.Wait(wLock);
			Monitor.Exit(wLock);
		}

		/// <summary>
		/// Appends the CRLF that ends every POP command and encodes the text with Encoding.Default.
		/// It returns only after the write callback has pulsed or the ten-second limit has thrown.
		/// </summary>
		private void WriteServer(string Text)
		{
			BeginWriteServer();
			byte[] data = System.Text.Encoding.Default.GetBytes(Text + "\r\n");
			LastHeartBeat = DateTime.Now;
			State.Stream.BeginWrite(data, 0, data.Length, new AsyncCallback(DataWritten), State);
			EndWriteServer();
		}

		/// <summary>
		/// Errors from EndWrite are swallowed; the finally block still pulses so that the writer
		/// thread ends.
		/// </summary>
		private void DataWritten(IAsyncResult r)
		{
			try
			{
				LastHeartBeat = DateTime.Now;
				AsyncState st = (AsyncState)r.AsyncState;
				st.Stream.EndWrite(r);
			}
			catch
			{
			}
			finally
			{
				Monitor.Enter(wLock);
				Monitor.Pulse(wLock);
				Monitor.Exit(wLock);
			}
		}

		/// <summary>
		/// Joins every second and, once ten seconds pass without a heartbeat, releases or aborts
		/// the writer and throws.
		/// </summary>
		private void EndWriteServer()
		{
			bool OK = true;
			do
			{
				if(DateTime.Now.Subtract(LastHeartBeat).TotalSeconds > 10)
				{
					if(Monitor.TryEnter(wLock, 100))
					{
						Monitor.Pulse(wLock);
						Monitor.Exit(wLock);
					}
					else
					{
						wWaitThread.Abort();
					}


					OK = false;
				}
			}
			while(!wWaitThread.Join(1000));

			if(!OK)
			{
				Exception ex = new Exception("Timeout on Server");
				throw(ex);
			}
		}

		private string ExecuteCommand(string Command)
		{
			return ExecuteCommand(Command, true);
		}

		/// <summary>
		/// Sends one command and reads one status line. A reply starting with "-" throws with the
		/// reply text. Any other exception pulses tLock to free a waiter that may still be blocked,
		/// then rethrows. The reply is returned whether or not ClearAtEnd empties Data.
		/// </summary>
		private string ExecuteCommand(string Command, bool ClearAtEnd)
		{
			bool problemoccured = false;
			string Text = "";
			try
			{
				// The waiter starts before the write so it is ready before any reply can arrive.
				BeginWait();
				WriteServer(Command);
				StartLFRead();
				WaitToEnd();

				Text = State.Data;
				if(State.Data.StartsWith("-"))
				{
					Exception exx = new Exception(State.Data);
					State.Data = "";
					problemoccured = true;
					throw(exx);
				}

				if(ClearAtEnd)
					State.Data = "";
			}
			catch
			{
				if(!problemoccured)
				{
					Monitor.Enter(tLock);
					Monitor.Pulse(tLock);
					Monitor.Exit(tLock);
				}
				
				throw;
			}

			return Text;
		}
		
		/// <summary>
		/// Each command must answer with a non-"-" status, otherwise ExecuteCommand throws and
		/// construction fails.
		/// </summary>
		private void LogOn(string UserName, string Password)
		{
			ExecuteCommand(string.Format("USER {0}", UserName));
			ExecuteCommand(string.Format("PASS {0}", Password));
		}

		private void BeginWait()
		{
			WaitThread = new Thread(new ThreadStart(Waiter));
			WaitThread.Start();
			Thread.Sleep(100);
		}

		/// <summary>
		/// Blocks until tLock is pulsed; the thread ending is what WaitToEnd's Join detects.
		/// </summary>
		private void Waiter()
		{
			Monitor.Enter(tLock);
			Monitor.Wait(tLock);
			Monitor.Exit(tLock);
		}

	}
}
