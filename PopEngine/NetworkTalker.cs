/*
 * Opens a TCP connection to a server and hands out a single Stream for talking to it. The
 * connection is either plain, through TcpClient, or TLS 1.0, through a SecureSocket connected to
 * the host's first IPv4 address. Each public constructor sets exactly one of the two private
 * fields, and GetStream and Close check the plain client first.
 */
using System.Net;
using System.Net.Sockets;
using System.IO;
using Org.Mentalis.Security.Ssl;

namespace PopEngine
{
	public class NetworkTalker
	{
		private NetworkTalker(){}

		public NetworkTalker(string ServerName, int Port): this(ServerName, Port, false)
		{
			
		}

		public NetworkTalker(string ServerName, int Port, bool useSecurity)
		{
			if(!useSecurity)
			{
				Client = new TcpClient(ServerName, Port);
			}
			else
			{
				SecurityOptions secOptions = new SecurityOptions(SecureProtocol.Tls1);
				secOptions.AllowedAlgorithms = SslAlgorithms.ALL;
				secOptions.CommonName = ServerName;
				secOptions.VerificationType = CredentialVerification.Auto;
				SecureSocket soc = new SecureSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, secOptions);

				IPAddress adress = getAddress(ServerName);
				soc.Connect(new IPEndPoint(adress, Port));
				secStream = new SecureNetworkStream(soc, FileAccess.ReadWrite, true);
			}
		}

		/// <summary>
		/// Returns the first InterNetwork (IPv4) address the DNS lookup gives, or null when no IPv4
		/// address is listed.
		/// </summary>
		private IPAddress getAddress(string ServerName)
		{
			IPAddress result = null;
			
			IPHostEntry entry = Dns.Resolve(ServerName);
			foreach(IPAddress ip in entry.AddressList)
			{
				if(ip.AddressFamily == AddressFamily.InterNetwork)
				{
					result = ip;
					break;
				}
			}

			return result;
		}

		private TcpClient Client;
		private SecureNetworkStream secStream;
		
		/// <summary>
		/// Returns null only when neither field is set, and no public constructor leaves an object
		/// in that state.
		/// </summary>
		public System.IO.Stream GetStream()
		{
			System.IO.Stream result = null;
			if(Client != null)
			{
				result = Client.GetStream();
			}
			else if(secStream != null)
			{
				result = secStream;
			}
			return result;
		}

		public void Close()
		{
			if(Client != null)
				Client.Close();
			else if(secStream != null)
				secStream.Close();
		}
	}
}
