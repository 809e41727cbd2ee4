/*
 * Checks the detector packet format and command exchange. It packs packets into bytes and checks
 * their CRC, and runs two commands over a loopback TCP socket that stands in for the serial line.
 * A thread plays the device side and replies in a fixed order. Calibration reads and reply parsing
 * are checked directly on the objects.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ObteLix.Detector;
using OpenNETCF.IO.Serial;
using Xunit;

namespace ObteLix.Tests
{
	public class DetectorProtocolTests
	{
		static readonly byte[] NoUnit = new byte[3];

		[Fact]
		public void ReceivedPacketChecksItsCrc()
		{
			// An ACK as the device sends it: 06, unit ID, size 2, CRC-16 (0x1021, init 0) high byte first.
			Packet ack = new Packet(0x06, NoUnit, new byte[] { 0xED, 0xC7 });
			// The header is five bytes: the type, the three-byte unit ID, and a size byte that
			// counts the CRC, so an ACK with no data has size 2.
			Assert.Equal(new byte[] { 0x06, 0, 0, 0, 2, 0xED, 0xC7 }, ack.ToByteArray());
			Assert.True(ack.IsACK());
			Assert.True(ack.IsCRCCorrect());
			// Changing only the low CRC byte is enough to make the check fail.
			Assert.False(new Packet(0x06, NoUnit, new byte[] { 0xED, 0xC6 }).IsCRCCorrect());
		}

		[Fact]
		public void CommandsGoOutAsPacketsAndParseTheReply()
		{
			TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
			peer.Start();
			// The serial Port opens "COM9:" by connecting to the address held in this variable, so
			// the test listener must start first.
			Environment.SetEnvironmentVariable("COM9", "127.0.0.1:" + ((IPEndPoint)peer.LocalEndpoint).Port);
			Port port = new Port("COM9:", new HandshakeNone());
			Assert.True(port.Open());
			// This accept is reached only after Open has returned, and it gives the socket that
			// plays the device.
			Socket device = peer.AcceptSocket();
			byte[] ack = { 0x06, 0, 0, 0, 2, 0xED, 0xC7 };
			byte[] written = null, requested = null, acked = null;
			// The device's side: it answers each command once the command has arrived.
			Thread deviceSide = new Thread(() =>
			{
				// The 12 bytes are the five-byte header plus five data bytes and the CRC, matching
				// size 7.
				written = Receive(device, 12);
				device.Send(ack);
				requested = Receive(device, 7);
				device.Send(ack);
				// Size 5 is three data bytes plus the CRC, and those three bytes become Major,
				// Minor1 and Minor2.
				device.Send(new byte[] { 0x0D, 0, 0, 0, 5, 3, 2, 1, 0xC5, 0x32 });
				acked = Receive(device, 7);
			});
			deviceSide.Start();
			try
			{
				// A write: the range (method 4, 400 ticks, dwell 0) goes out; the ACK completes it.
				replyRange range = new replyRange();
				range.Method = 4;
				range.Range = 400;
				Assert.True(new cmdSetRange(range).Send(port));
				// A request: ACK, then the data packet, which the host acknowledges.
				cmdGetVersion get = new cmdGetVersion();
				Assert.True(get.Send(port));
				// The thread's last read waits for the host's ACK of the data packet. A Join
				// within 5 s therefore shows every expected packet arrived.
				Assert.True(deviceSide.Join(5000));
				Assert.Equal(new byte[] { 0x43, 0, 0, 0, 7, 4, 0x01, 0x90, 0, 0, 0x8C, 0x1F }, written);
				Assert.Equal(new byte[] { 0x0D, 0, 0, 0, 2, 0x01, 0x38 }, requested);
				Assert.Equal(ack, acked);
				replyVersion v = (replyVersion)get.data;
				Assert.Equal(new byte[] { 3, 2, 1 }, new byte[] { v.Major, v.Minor1, v.Minor2 });
			}
			finally
			{
				port.Close();
				device.Close();
				peer.Stop();
			}
		}

		[Fact]
		public void CalibrationReadsGoOutAsRequestsWithoutData()
		{
			MethodInfo packetize = typeof(Command).GetMethod("Packetize", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (Command get in new Command[] { new cmdGetCalA(10), new cmdGetCalB(10), new cmdGetCalC(10) })
				Assert.Equal(7, ((byte[])packetize.Invoke(get, null)).Length);
		}

		static byte[] Receive(Socket s, int n)
		{
			byte[] b = new byte[n];
			for (int read = 0; read < n; )
				read += s.Receive(b, read, n - read, SocketFlags.None);
			return b;
		}

		[Fact]
		public void StatusAndDataRepliesParse()
		{
			replyStatus status = new replyStatus();
			// Setting the 0x40 bit gives HVOn, and the low bits give three data sets; BeamOn stays
			// false.
			status.Deserialize(new byte[] { 0x40 | 0x03 });
			Assert.True(status.HVOn);
			Assert.False(status.BeamOn);
			Assert.Equal(3, status.NumberOfDataSets);

			byte[] bytes = new byte[37];
			bytes[10] = 0x1C; bytes[11] = 0x20;		// frame ticks 7200
			bytes[13] = 0x01; bytes[15] = 0x02;		// accumulated ticks 65538
			bytes[16] = 0x12;						// queue count keeps its low four bits
			bytes[35] = 0x07; bytes[36] = 0xD0;		// chamber 10: 2000 counts
			// For 10 chambers the buffer ends at chamber 10's two bytes, which are read high byte
			// first into ADCData[9].
			replyData data = new replyData(10);
			data.Deserialize(bytes);
			Assert.Equal(7200u, data.FrameTicks);
			Assert.Equal(65538u, data.AccTicks);
			Assert.Equal(2, data.FramesInQueue);
			Assert.Equal(2000, data.ADCData[9]);
		}
	}
}
