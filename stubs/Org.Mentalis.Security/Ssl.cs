// Stand-in for the Org.Mentalis.Security SSL library, which no package registry serves: only the
// members PopEngine's NetworkTalker calls, over System.Net.Security.SslStream.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;

namespace Org.Mentalis.Security.Ssl
{
    public enum SecureProtocol { Tls1 }

    public enum SslAlgorithms { ALL }

    public enum CredentialVerification { Auto }

    public class SecurityOptions
    {
        public SecureProtocol Protocol;
        public SslAlgorithms AllowedAlgorithms;
        public string CommonName;
        public CredentialVerification VerificationType;

        public SecurityOptions(SecureProtocol protocol)
        {
            Protocol = protocol;
        }
    }

    /// <summary>
    /// A client socket that negotiates TLS as soon as it is connected; the server certificate must
    /// be valid for CommonName (CredentialVerification.Auto).
    /// </summary>
    public class SecureSocket : Socket
    {
        readonly SecurityOptions options;
        internal SslStream Ssl;

        public SecureSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType, SecurityOptions options)
            : base(addressFamily, socketType, protocolType)
        {
            this.options = options;
        }

        public new void Connect(EndPoint remoteEP)
        {
            base.Connect(remoteEP);
            Ssl = new SslStream(new NetworkStream(this, true), false);
            Ssl.AuthenticateAsClient(options.CommonName, null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
        }
    }

    public class SecureNetworkStream : Stream
    {
        readonly SslStream ssl;

        /// <summary>
        /// Unlike the Mentalis or System.Net network streams, this stub ignores access and
        /// ownsSocket. It always reads and writes. Close always closes the socket, because the
        /// SslStream made in Connect owns its NetworkStream, which owns the socket.
        /// </summary>
        public SecureNetworkStream(SecureSocket socket, FileAccess access, bool ownsSocket)
        {
            ssl = socket.Ssl;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { ssl.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return ssl.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { ssl.Write(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override void Close()
        {
            ssl.Close();
            base.Close();
        }
    }
}
