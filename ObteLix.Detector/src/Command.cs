using System.Runtime;
using System.Threading;
		
namespace ObteLix.Detector
{
	public class Command
	{
		protected byte command;
		protected bool  isRequest;
		public CommandData data;

		/// <summary>
		/// Each Command instance has its own mutex, so it only serializes Send calls on the same
		/// object, not different commands sharing one port.
		/// </summary>
		private Mutex portBusy = new Mutex();

		protected Command()
		{
			command		= 0;
			isRequest	= false;
			data		= null;
		}

		public Command(byte command, bool isRequest, CommandData data)
		{
			this.command	= command;
			this.isRequest	= isRequest;
			this.data		= data;
		}

		private static ushort calcCRC(byte[] data)
		{
			ushort x;
			ushort crc = 0;

			// Same CRC as Packet.UpdateCRC; the last two bytes are the CRC slot and are excluded.
			for (int i=0; i<data.Length-2; i++)
			{
				x = (ushort)(crc ^ (data[i] << 8));

				for (int j=0; j<8; j++)
				{
					if ((x & 0x8000) == 0x8000)
						x = (ushort)((x << 1) ^ 0x1021);
					else
						x <<= 1;
				}

				crc = x;
			}

			return crc;
		}

		private void FlushPort(OpenNETCF.IO.Serial.Port port)
		{
			// open and close input to make sure port queue
			// starts out clean
			port.InputLen = 0;
			// Reading with InputLen 0 drains everything queued, so stale bytes from an earlier
			// exchange are not taken as this reply.
			byte[] flushed = port.Input;
			// Later reads return one byte at a time, which GetResponse relies on.
			port.InputLen = 1;
		}
		
		private byte[] ReadByte(OpenNETCF.IO.Serial.Port port, int timeout)
		{
			byte[] input;

			// timeout counts 100 ms polls, so 20 waits about two seconds per byte.
			for (int i=0; i<timeout; i++)
			{
				if (port.InBufferCount >= 1)
					break;
                
				Thread.Sleep(100);
			}

			if (port.InBufferCount >= 1)
			{
				input = port.Input;
				return input;
			}
			
			return null;
		}

		private Packet GetResponse(OpenNETCF.IO.Serial.Port port)
		{
			byte[] input;
			byte[] temp = new byte[5];
			byte[] payload;
			int i;

			// The five header bytes are command, three unit ID bytes and data size; any byte
			// timing out abandons the whole reply.
			for (i=0; i<5; i++)
			{
				input = ReadByte(port, 20);
				if (input != null)
					temp[i] = input[0];
				else
					return null;
			}

			// The size byte already includes the two CRC bytes, so this buffer holds payload then
			// CRC, which the Packet constructor splits.
			payload = new byte[(int)temp[4]];
			for (i=0; i<temp[4]; i++)
			{
				input = ReadByte(port, 20);
				if (input != null)
					payload[i] = input[0];
				else
					return null;
			}

			byte	command   = temp[0];
			byte[]	unitID    = new byte[3];
			unitID[0] = temp[1];
			unitID[1] = temp[2];
			unitID[2] = temp[3];

			return new Packet(command, unitID, payload);
		}

		private byte[] Packetize()
		{
			byte[] packet;
			byte   nBytes;
			byte[] data;

			// Requests send no data; their CommandData only receives the reply.
			if ((this.data != null) && (!isRequest))
			{
				data = this.data.Serialize();
				nBytes = (byte)data.Length;
			}
			else
			{
				data = null;
				nBytes = 0;
			}

			packet = new byte[7+nBytes];

			int i=0;
			packet[i++] = this.command;
			packet[i++] = 0x00;			   // Unit ID
			packet[i++] = 0x00;			   // Unit ID
			packet[i++] = 0x00;			   // Unit ID
			// Size counts payload plus the two CRC bytes.
			packet[i++] = (byte)(nBytes+2);// Data size

			for (int ii=0; ii<nBytes; ii++)
				packet[i++] = data[ii];

			// calcCRC skips the last two bytes, which are still zero here.
			ushort crc = calcCRC(packet);
			// CRC goes out high byte first.
			packet[i++] = (byte)(crc >> 8);
			packet[i++] = (byte)(crc & 0xff);

			return packet;
		}
		
		/// <summary>
		/// Sends the Command to the Pocket PC OpenNETCF.IO.Serial.Port.
		/// </summary>
		public bool Send(OpenNETCF.IO.Serial.Port port)
		{
			bool		retVal = false;
			Packet response;
			
			// The mutex is released in finally, so a throwing exchange does not leave the port
			// locked for this command.
			portBusy.WaitOne();
			try
			{
				FlushPort(port);

				port.Output = Packetize();

				// The device first acknowledges the command; a NAK, timeout or other reply makes
				// Send return false.
				response = GetResponse(port);
				if ((response != null) && (response.IsACK()))
				{
					// A write command is complete once acknowledged.
					if (!isRequest)
						retVal = true;
					else
					{
						// A request is answered by a second packet carrying the data.
						response = GetResponse(port);
						if (response != null)
						{
							// The reply is acknowledged as soon as it arrives, even before its
							// length or CRC is checked.
							port.Output = (new cmdACK()).Packetize();
							// Payload here excludes the two CRC bytes, so a data packet with no
							// payload leaves data unchanged and returns false.
							if (response.Payload().Length > 0)
							{
								data.Deserialize(response.Payload());
								retVal = true;
							}
						}
					}
				}
			}
			finally
			{
				portBusy.ReleaseMutex();
			}

			return retVal;
		}
	}

	/// <summary>
	/// Implements SpectrumDetector ACKnowledgement command.
	/// </summary>
	public class cmdACK : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the ACK code.
		/// </summary>
		public cmdACK()
			: base((byte)CommandID.ACK, false, null)
		{}
	}

	/// <summary>
	/// Implements SpectrumDetector NAcKnowledgement command.
	/// </summary>
	public class cmdNAK : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the NAK code.
		/// </summary>
		public cmdNAK()
			: base((byte)CommandID.NAK, false, null)
		{}
	}


	/// <summary>
	/// Summary description for cmdZero.
	/// </summary>
	public class cmdZero : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the ZERO code.
		/// </summary>
		public cmdZero()
			: base((byte)CommandID.Zero, false, null)
		{}
	}

	/// <summary>
	/// Summary description for cmdTrigger.
	/// </summary>
	public class cmdTrigger : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the TRIGGER code.
		/// </summary>
		public cmdTrigger()
			: base((byte)CommandID.Trig, false, null)
		{}
	}

	/// <summary>
	/// Summary description for cmdReset.
	/// </summary>
	public class cmdReset : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the RESET code.
		/// </summary>
		public cmdReset()
			: base((byte)CommandID.Reset, false, null)
		{}
	}

	/// <summary>
	/// Summary description for cmdHVOn.
	/// </summary>
	public class cmdHVOn : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the HV ON code.
		/// </summary>
		public cmdHVOn()
			: base((byte)CommandID.HVOn, false, null)
		{}
	}

	/// <summary>
	/// Summary description for cmdHVOff.
	/// </summary>
	public class cmdHVOff : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the HV OFF code.
		/// </summary>
		public cmdHVOff()
			: base((byte)CommandID.HVOff, false, null)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetVersion.
	/// </summary>
	public class cmdGetVersion : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET VERSION code.
		/// </summary>
		public cmdGetVersion()
			: base((byte)CommandID.GetVersion, true, new replyVersion())
		{}
	}

	/// <summary>
	/// Summary description for cmdGetStatus.
	/// </summary>
	public class cmdGetStatus : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET STATUS code.
		/// </summary>
		public cmdGetStatus()
			: base((byte)CommandID.GetStatus, true, new replyStatus())
		{}
	}

	/// <summary>
	/// Summary description for cmdGetZero1.
	/// </summary>
	public class cmdGetZero1 : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET ZERO#1 code.
		/// </summary>
		public cmdGetZero1(byte numChambers)
			: base((byte)CommandID.GetZero1, true, new replyZero(numChambers))
		{}
	}

	/// <summary>
	/// Summary description for cmdGetZero2.
	/// </summary>
	public class cmdGetZero2 : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET ZERO#2 code.
		/// </summary>
		public cmdGetZero2(byte numChambers)
			: base((byte)CommandID.GetZero2, true, new replyZero(numChambers))
		{}
	}

	/// <summary>
	/// Summary description for cmdGetData.
	/// </summary>
	public class cmdGetData : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET DATA code.
		/// </summary>
		public cmdGetData(byte numChambers)
			: base((byte)CommandID.GetData, true, new replyData(numChambers))
		{}
	}

	/// <summary>
	/// Summary description for cmdGetTempAndPress.
	/// </summary>
	public class cmdGetTempAndPress : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET TEMP & PRESS code.
		/// </summary>
		public cmdGetTempAndPress()
			: base((byte)CommandID.GetTempAndPress, true, new replyTempAndPress())
		{}
	}

	/// <summary>
	/// Summary description for cmdSetRange.
	/// </summary>
	public class cmdSetRange : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET RANGE code.
		/// </summary>
		public cmdSetRange(replyRange data)
			: base((byte)CommandID.SetRange, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetRange.
	/// </summary>
	public class cmdGetRange : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET RANGE code.
		/// </summary>
		public cmdGetRange()
			: base((byte)CommandID.GetRange, true, new replyRange())
		{}
	}

	/// <summary>
	/// Summary description for cmdSetAutoTrig.
	/// </summary>
	public class cmdSetAutoTrig : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET AUTO TRIG code.
		/// </summary>
		public cmdSetAutoTrig(replyAutoTrig data)
			: base((byte)CommandID.SetAutoTrig, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetAutoTrig.
	/// </summary>
	public class cmdGetAutoTrig : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET AUTO TRIG code.
		/// </summary>
		public cmdGetAutoTrig()
			: base((byte)CommandID.GetAutoTrig, true, new replyAutoTrig())
		{}
	}

	/// <summary>
	/// Summary description for cmdSetConfig.
	/// </summary>
	public class cmdSetConfig : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET CONFIG code.
		/// </summary>
		public cmdSetConfig(replyConfig data)
			: base((byte)CommandID.SetConfig, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetConfig.
	/// </summary>
	public class cmdGetConfig : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET CONFIG code.
		/// </summary>
		public cmdGetConfig()
			: base((byte)CommandID.GetConfig, true, new replyConfig())
		{}
	}

	/// <summary>
	/// Summary description for cmdSetCalHeader.
	/// </summary>
	public class cmdSetCalHeader : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET CAL HDR code.
		/// </summary>
		public cmdSetCalHeader(replyCalHeader data)
			: base((byte)CommandID.SetCalHeader, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetCalHeader.
	/// </summary>
	public class cmdGetCalHeader : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET CAL HDR code.
		/// </summary>
		public cmdGetCalHeader()
			: base((byte)CommandID.GetCalHeader, true, new replyCalHeader())
		{}
	}

	/// <summary>
	/// Summary description for cmdSetCalA.
	/// </summary>
	public class cmdSetCalA : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET CAL A code.
		/// </summary>
		public cmdSetCalA(replyCalData data)
			: base((byte)CommandID.SetCalA, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetCalA.
	/// </summary>
	public class cmdGetCalA : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET CAL A code.
		/// </summary>
		public cmdGetCalA(byte numChambers)
			: base((byte)CommandID.GetCalA, true, new replyCalData(numChambers))
		{}
	}

	/// <summary>
	/// Summary description for cmdSetCalB.
	/// </summary>
	public class cmdSetCalB : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET CAL B code.
		/// </summary>
		public cmdSetCalB(replyCalData data)
			: base((byte)CommandID.SetCalB, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetCalB.
	/// </summary>
	public class cmdGetCalB : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET CAL B code.
		/// </summary>
		public cmdGetCalB(byte numChambers)
			: base((byte)CommandID.GetCalB, true, new replyCalData(numChambers))
		{}
	}

	/// <summary>
	/// Summary description for cmdSetCalC.
	/// </summary>
	public class cmdSetCalC : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the SET CAL C code.
		/// </summary>
		public cmdSetCalC(replyCalData data)
			: base((byte)CommandID.SetCalC, false, data)
		{}
	}

	/// <summary>
	/// Summary description for cmdGetCalC.
	/// </summary>
	public class cmdGetCalC : Command
	{
		/// <summary>
		/// Lonely class constructor to hold the GET CAL C code.
		/// </summary>
		public cmdGetCalC(byte numChambers)
			: base((byte)CommandID.GetCalC, true, new replyCalData(numChambers))
		{}
	}
}
