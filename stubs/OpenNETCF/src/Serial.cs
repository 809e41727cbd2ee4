// Stand-in for OpenNETCF.IO.Serial, the serial port of the OpenNETCF Smart Device Framework.
// This host has no CE serial lines: the line is carried over loopback TCP. The CE port name
// ("COM2:") is looked up in the environment (variable COM2 = "127.0.0.1:PORT"); Open fails
// like an absent port when nothing is set or nothing listens. At the other end sits the
// detector stand-in (stubs/Detector) or a plain listener such as socat.
using System;
using System.Net.Sockets;

namespace OpenNETCF.IO.Serial
{
	public enum BaudRates
	{
		CBR_9600 = 9600,
		CBR_57600 = 57600
	}

	public enum Parity
	{
		none
	}

	public enum StopBits
	{
		one
	}

	/// <summary>
	/// Line settings; a TCP line ignores them.
	/// </summary>
	public class DetailedPortSettings
	{
		public BaudRates BaudRate = BaudRates.CBR_9600;
		public Parity Parity = Parity.none;
		public byte ByteSize = 8;
		public StopBits StopBits = StopBits.one;
	}

	public class HandshakeNone : DetailedPortSettings
	{
	}

	public class CommPortException : Exception
	{
		public CommPortException(string message) : base(message)
		{
		}
	}

	public class Port : IDisposable
	{
		private string portName;
		private DetailedPortSettings settings;
		private Socket socket;

		public int RThreshold;
		public int SThreshold;
		/// <summary>
		/// Bytes handed out by one read of Input; 0 = all that are waiting.
		/// </summary>
		public int InputLen;

		public Port(string portName, DetailedPortSettings settings)
		{
			this.portName = portName;
			this.settings = settings;
		}

		public string PortName
		{
			get { return portName; }
			set { portName = value; }
		}

		public DetailedPortSettings Settings
		{
			get { return settings; }
		}

		public bool IsOpen
		{
			get { return socket != null; }
		}

		public int InBufferCount
		{
			get { return IsOpen ? socket.Available : 0; }
		}

		public byte[] Input
		{
			get
			{
				int n = InBufferCount;
				if (InputLen > 0 && InputLen < n)
					n = InputLen;
				byte[] data = new byte[n];
				int read = 0;
				while (read < n)
					read += socket.Receive(data, read, n - read, SocketFlags.None);
				return data;
			}
		}

		public byte[] Output
		{
			set
			{
				if (IsOpen)
					socket.Send(value);
			}
		}

		public bool Open()
		{
			if (IsOpen)
				return true;
			string name = (portName ?? "").TrimEnd(':');
			string address = name.Length > 0 ? Environment.GetEnvironmentVariable(name) : null;
			int colon = address == null ? -1 : address.LastIndexOf(':');
			int tcpPort;
			if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out tcpPort))
				throw new CommPortException("CreateFileFailed: no port " + portName);
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				s.Connect(address.Substring(0, colon), tcpPort);
			}
			catch (SocketException e)
			{
				s.Close();
				throw new CommPortException("CreateFileFailed: " + portName + ": " + e.Message);
			}
			s.NoDelay = true;
			socket = s;
			return true;
		}

		public bool Close()
		{
			if (!IsOpen)
				return false;
			socket.Close();
			socket = null;
			return true;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
