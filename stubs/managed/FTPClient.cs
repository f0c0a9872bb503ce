// Stands in for EnterpriseDT.Net.Ftp, which is not available here: only the members
// OfflineHost calls (formMain.FtpTransfer.cs, formMain.FlashAndFirmware.cs). The FTP work itself is done by FluentFTP.
// Commands the program spells out (CWD, SIZE, SITE) are sent as given, backslashes included;
// STOR and RETR go through FluentFTP, which writes '\' in their paths as '/'. The callers tell a
// refused login by its reply code (332, 530): after PASS only 230 (or 202) logs in, any other
// reply refuses it with its code.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using FluentFTP;
using FluentFTP.Exceptions;

namespace EnterpriseDT.Net.Ftp
{
	public enum FTPConnectionState { CONNECTING, CONNECTED, ERROR, DISCONNECTED }
	public enum FTPTransferType { ASCII, BINARY }
	public enum FTPConnectMode { PASV, ACTIVE }

	public delegate void BytesTransferredHandler(object sender, BytesTransferredEventArgs e);

	public class BytesTransferredEventArgs : EventArgs
	{
	}

	/// <summary>A failure reply from the server; ReplyCode is its three-digit code (-1 if none).</summary>
	public class FTPException : Exception
	{
		private int m_ReplyCode;

		public FTPException(string message, int replyCode) : base(message) { m_ReplyCode = replyCode; }
		public FTPException(string message) : this(message, -1) { }

		public int ReplyCode { get { return m_ReplyCode; } }
	}

	/// <summary>
	/// One FTP session. The constructor checks in the background that an FTP server answers on
	/// host:port (IsConnected() is CONNECTING until then, then CONNECTED or ERROR); Login opens the
	/// FluentFTP session with the given account.
	/// </summary>
	public class FTPClient
	{
		private string m_Host;
		private int m_Port;
		private int m_Timeout;
		private volatile FTPConnectionState m_State = FTPConnectionState.CONNECTING;
		private FtpClient m_Client;
		private FTPTransferType m_TransferType = FTPTransferType.BINARY;
		private FTPConnectMode m_ConnectMode = FTPConnectMode.PASV;
		private int m_TransferBufferSize = 4096;
		private long m_CurrentFileSize;
		private volatile bool m_Cancel;

		public event EventHandler TransferStarted;
		public event EventHandler TransferComplete;
		public event BytesTransferredHandler BytesTransferred;

		/// <param name="port">-1 for the default port, 21.</param>
		/// <param name="timeout">Connect and reply timeout in milliseconds.</param>
		public FTPClient(string remoteHost, int port, int timeout)
		{
			m_Host = remoteHost;
			m_Port = port < 0 ? 21 : port;
			m_Timeout = timeout > 0 ? timeout : 120000;
			Thread probe = new Thread(new ThreadStart(Probe));
			probe.IsBackground = true;
			probe.Start();
		}

		public FTPConnectionState IsConnected() { return m_State; }

		public FTPTransferType TransferType { get { return m_TransferType; } set { m_TransferType = value; } }

		public FTPConnectMode ConnectMode
		{
			get { return m_ConnectMode; }
			set
			{
				m_ConnectMode = value;
				if (m_Client != null)
					m_Client.Config.DataConnectionType = DataConnectionType();
			}
		}

		/// <summary>Bytes moved between two BytesTransferred events.</summary>
		public int TransferBufferSize { get { return m_TransferBufferSize; } set { m_TransferBufferSize = value > 0 ? value : 4096; } }

		/// <summary>Size of the file in transfer: set by Put, set by the caller before Get.</summary>
		public long CurrentFileSize { get { return m_CurrentFileSize; } set { m_CurrentFileSize = value; } }

		/// <summary>Stops the running transfer after its current buffer; Put or Get then throws.</summary>
		public void CancelTransfer() { m_Cancel = true; }

		public void Login(string user, string password)
		{
			Close();
			FtpClient client = new Session(m_Host, user, password, m_Port);
			client.Config.ConnectTimeout = m_Timeout;
			client.Config.ReadTimeout = m_Timeout;
			client.Config.DataConnectionConnectTimeout = m_Timeout;
			client.Config.DataConnectionReadTimeout = m_Timeout;
			client.Config.DataConnectionType = DataConnectionType();
			try
			{
				client.Connect();
			}
			catch (FtpCommandException e)
			{
				client.Dispose();
				throw ToFTPException(e);
			}
			catch (Exception)
			{
				client.Dispose();
				throw;
			}
			m_Client = client;
			m_State = FTPConnectionState.CONNECTED;
		}

		public void ChDir(string dir) { Command("CWD " + dir); }

		public long Size(string remoteFile)
		{
			Command("TYPE I");
			FtpReply reply = Command("SIZE " + remoteFile);
			string text = reply.Message.Trim();
			int end = text.IndexOf(' ');
			return Convert.ToInt64(end < 0 ? text : text.Substring(0, end));
		}

		/// <summary>Sends "SITE command"; a failure reply throws FTPException.</summary>
		public void Site(string command) { Command("SITE " + command); }

		public void Put(string localPath, string remoteFile)
		{
			using (FileStream stream = File.OpenRead(localPath))
				Put(stream, remoteFile);
		}

		/// <summary>Sends the stream from its current position to its end.</summary>
		public void Put(Stream srcStream, string remoteFile)
		{
			if (srcStream.CanSeek)
				m_CurrentFileSize = srcStream.Length - srcStream.Position;
			Transfer(srcStream, remoteFile, true);
		}

		public void Get(string localPath, string remoteFile)
		{
			using (FileStream stream = File.Create(localPath))
				Transfer(stream, remoteFile, false);
		}

		public void Quit()
		{
			Close();
			m_State = FTPConnectionState.DISCONNECTED;
		}

		// Checks that an FTP server greets on host:port, then says QUIT.
		private void Probe()
		{
			try
			{
				using (TcpClient tcp = new TcpClient())
				{
					IAsyncResult ar = tcp.BeginConnect(m_Host, m_Port, null, null);
					if (!ar.AsyncWaitHandle.WaitOne(m_Timeout))
						throw new TimeoutException();
					tcp.EndConnect(ar);
					tcp.ReceiveTimeout = m_Timeout;
					NetworkStream net = tcp.GetStream();
					StreamReader reader = new StreamReader(net);
					string line = reader.ReadLine();
					while (line != null && !(line.Length > 3 && line[3] == ' '))
						line = reader.ReadLine();
					if (line == null || !line.StartsWith("220"))
						throw new IOException("no FTP greeting");
					byte[] quit = System.Text.Encoding.ASCII.GetBytes("QUIT\r\n");
					net.Write(quit, 0, quit.Length);
				}
				if (m_State == FTPConnectionState.CONNECTING)
					m_State = FTPConnectionState.CONNECTED;
			}
			catch (Exception)
			{
				m_State = FTPConnectionState.ERROR;
			}
		}

		// FluentFTP, but with the login the callers expect: the server judges every user name, and a
		// 3xx reply to PASS (332, an account needed) refuses it.
		private class Session : FtpClient
		{
			public Session(string host, string user, string password, int port) : base(host, port)
			{
				Credentials = new System.Net.NetworkCredential(user, password);   // an empty user goes to the server too
			}

			protected override void Authenticate(string userName, string password, string account)
			{
				m_IsAuthenticated = false;
				FtpReply reply = Execute("USER " + userName);
				if (reply.Success && reply.Type == FtpResponseType.PositiveIntermediate)
					reply = Execute("PASS " + password);
				if (!reply.Success || reply.Type == FtpResponseType.PositiveIntermediate)
					throw new FtpAuthenticationException(reply.Code, reply.Message);
				m_IsAuthenticated = true;
			}
		}

		// Copies one file over a data connection, raising the events once per buffer.
		private void Transfer(Stream local, string remoteFile, bool put)
		{
			FtpClient client = Client();
			FtpDataType type = m_TransferType == FTPTransferType.ASCII ? FtpDataType.ASCII : FtpDataType.Binary;
			Stream data;
			m_Cancel = false;
			try
			{
				data = put ? client.OpenWrite(remoteFile, type, -1L) : client.OpenRead(remoteFile, type, 0, -1L);
			}
			catch (FtpCommandException e)
			{
				throw ToFTPException(e);
			}
			if (TransferStarted != null)
				TransferStarted(this, EventArgs.Empty);
			try
			{
				Stream from = put ? local : data;
				Stream to = put ? data : local;
				byte[] buffer = new byte[m_TransferBufferSize];
				int count;
				while (!m_Cancel && (count = from.Read(buffer, 0, buffer.Length)) > 0)
				{
					to.Write(buffer, 0, count);
					if (BytesTransferred != null)
						BytesTransferred(this, new BytesTransferredEventArgs());
				}
				data.Close();
				FtpReply reply = client.GetReply();
				if (m_Cancel)
					throw new FTPException("Transfer cancelled.", 426);
				if (!reply.Success)
					throw new FTPException(reply.Message, ReplyCode(reply.Code));
			}
			finally
			{
				data.Dispose();
				if (TransferComplete != null)
					TransferComplete(this, EventArgs.Empty);
			}
		}

		// Sends one command as given; a failure reply throws FTPException.
		private FtpReply Command(string command)
		{
			FtpReply reply = Client().Execute(command);
			if (!reply.Success)
				throw new FTPException(reply.Message, ReplyCode(reply.Code));
			return reply;
		}

		private FtpClient Client()
		{
			if (m_Client == null)
				throw new FTPException("Not logged in.", 530);
			return m_Client;
		}

		private FtpDataConnectionType DataConnectionType()
		{
			return m_ConnectMode == FTPConnectMode.PASV ? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
		}

		private void Close()
		{
			if (m_Client == null)
				return;
			try { m_Client.Disconnect(); } catch (Exception) { }
			m_Client.Dispose();
			m_Client = null;
		}

		private static int ReplyCode(string code)
		{
			int value;
			return int.TryParse(code, out value) ? value : -1;
		}

		// FluentFTP words its message "Code: 530 Message: text": keep the server's text.
		private static FTPException ToFTPException(FtpCommandException e)
		{
			string message = e.Message;
			int at = message.IndexOf("Message: ");
			if (at >= 0)
				message = message.Substring(at + 9);
			return new FTPException(message, ReplyCode(e.CompletionCode));
		}
	}
}
