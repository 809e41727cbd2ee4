/*
 * Defines the payload layouts exchanged with the detector. Each subclass turns its fields into
 * bytes for an outgoing packet and fills them back from a received payload, with every multi-byte
 * value most significant byte first. A class's Serialize and Deserialize use the same field order
 * and widths. Classes built from a chamber count size their arrays from it, so that count must
 * match what the device sends. Deserialize checks no lengths: a shorter payload throws
 * IndexOutOfRangeException, and extra bytes are ignored.
 */
using System;
using System.IO;
using System.Text;

namespace ObteLix.Detector
{
	/// <summary>
	/// Summary description for CommandData.
	/// </summary>
	public abstract class CommandData
	{
		protected CommandData()
		{}

		/// <summary>
		/// Command.Packetize places these bytes between the five-byte header and the CRC, and sends
		/// them only for commands that are not requests.
		/// </summary>
		public abstract byte[] Serialize();
		/// <summary>
		/// Command.Send passes the reply's payload, which Packet has already stripped of its two
		/// CRC bytes, so implementations read from index 0.
		/// </summary>
		public abstract void Deserialize(byte[] data);
	}

	/// <summary>
	/// Summary description for replyVersion.
	/// </summary>
	public class replyVersion : CommandData
	{
		public byte Major	 = 0;
		public byte Minor1	 = 0;
		public byte Minor2	 = 0;

		public replyVersion()
		{}
		
		public override byte[] Serialize()
		{
			// Three single bytes in field order, so 3.2.0 serializes as 03 02 00.
			byte[] retVal = new byte[3];
			int i=0;

			retVal[i++] = Major;
			retVal[i++] = Minor1;
			retVal[i++] = Minor2;

			return retVal;
		}

		public override void Deserialize(byte[] bArray)
		{
			int i = 0;
			Major  = bArray[i++];
			Minor1 = bArray[i++];
			Minor2 = bArray[i++];
		}
	}

	/// <summary>
	/// Summary description for replyStatus.
	/// </summary>
	public class replyStatus : CommandData
	{
		/// <summary>
		/// Raw status byte that each property below reads one field of; it is internal so
		/// DetectorStub.GetStatus can set bits directly.
		/// </summary>
		internal byte status;

		public replyStatus()
		{}
		
		public byte NumberOfDataSets
		{
			// The low four bits give a count from 0 to 15; for example, status 0x53 gives 3 data
			// sets, AutoRangeComplete and HVOn true, and InAcqMode and BeamOn false.
			get	{return (byte)(status & 0x0f);}
		}

		public bool AutoRangeComplete
		{
			get	{return ((status & 0x10) == 0x10);}
		}

		public bool InAcqMode
		{
			get	{return ((status & 0x20) == 0x20);}
		}

		public bool HVOn
		{
			get	{return ((status & 0x40) == 0x40);}
		}

		public bool BeamOn
		{
			get	{return ((status & 0x80) == 0x80);}
		}

		public override byte[] Serialize()
		{
			byte[] retVal = new byte[1];
			retVal[0] = status;

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			this.status = bArray[0];
		}
	}

	/// <summary>
	/// Summary description for replyZero.
	/// </summary>
	public class replyZero : CommandData
	{
		public uint NumberOfTicks = 0;
		public ushort[] ZeroData = null;

		public replyZero(byte numChambers)
		{
			// The chamber count fixed here drives both Serialize and Deserialize; a count of zero
			// leaves only the four tick bytes.
			this.ZeroData = new ushort[numChambers];
		}

		public override byte[] Serialize()
		{
			// Four tick bytes plus two per chamber, so 3 chambers make 10 bytes, and NumberOfTicks
			// 0x01020304 is written as 01 02 03 04.
			byte[] retVal = new byte[4 + (2*ZeroData.Length)];

			int i=0;
			retVal[i++] = (byte)(NumberOfTicks>>24);
			retVal[i++] = (byte)(NumberOfTicks>>16);
			retVal[i++] = (byte)(NumberOfTicks>>8);
			retVal[i++] = (byte)(NumberOfTicks);

			for (int ii=0; ii<ZeroData.Length; ii++)
			{
				retVal[i++] = (byte)(ZeroData[ii]>>8);
				retVal[i++] = (byte)(ZeroData[ii]);
			}

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			this.NumberOfTicks = (uint)((bArray[i]<<24) | (bArray[i+1]<<16)
				| (bArray[i+2]<<8) | bArray[i+3]);
			i += 4;
			
			for (int ii=0; ii<ZeroData.Length; ii++)
			{
				ZeroData[ii] = (ushort)((bArray[i]<<8) | bArray[i+1]);
				i += 2;
			}
		}
	}

	/// <summary>
	/// Summary description for replyData.
	/// </summary>
	public class replyData : CommandData
	{
		public uint	  FramePulses	    = 0;
		public uint	  AccPulses		    = 0;
		public uint	  FrameTicks	    = 0;
		public uint   AccTicks		    = 0;
		public byte   FramesInQueue     = 0;
		public ushort[]	ADCData			= null;

		public replyData(byte numChambers)
		{
			this.ADCData = new ushort[numChambers];
		}

		public override byte[] Serialize()
		{
			// Four 32-bit counters, one queue byte and two bytes per chamber, so 10 chambers make
			// 37 bytes.
			byte[] retVal = new byte[4*4 + 1 + 2*ADCData.Length];

			int i=0;
			retVal[i++] = (byte)(this.FramePulses>>24);
			retVal[i++] = (byte)(this.FramePulses>>16);
			retVal[i++] = (byte)(this.FramePulses>>8);
			retVal[i++] = (byte)(this.FramePulses);
			retVal[i++] = (byte)(this.AccPulses>>24);
			retVal[i++] = (byte)(this.AccPulses>>16);
			retVal[i++] = (byte)(this.AccPulses>>8);
			retVal[i++] = (byte)(this.AccPulses);
			retVal[i++] = (byte)(this.FrameTicks>>24);
			retVal[i++] = (byte)(this.FrameTicks>>16);
			retVal[i++] = (byte)(this.FrameTicks>>8);
			retVal[i++] = (byte)(this.FrameTicks);
			retVal[i++] = (byte)(this.AccTicks>>24);
			retVal[i++] = (byte)(this.AccTicks>>16);
			retVal[i++] = (byte)(this.AccTicks>>8);
			retVal[i++] = (byte)(this.AccTicks);
			// Only the low four bits of the queue count are sent, so 0x1A goes out as 0x0A;
			// Deserialize applies the same mask.
			retVal[i++] = (byte)(this.FramesInQueue & 0x0f);
			for (int ii=0; ii<ADCData.Length; ii++)
			{
				retVal[i++] = (byte)(this.ADCData[ii] >> 8);
				retVal[i++] = (byte)(this.ADCData[ii]);
			}

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			this.FramePulses = (uint)((bArray[i+0]<<24) | (bArray[i+1]<<16)
				| (bArray[i+2]<<8) | bArray[i+3]);
			i += 4;
			
			this.AccPulses = (uint)((bArray[i+0]<<24) | (bArray[i+1]<<16)
				| (bArray[i+2]<<8) | bArray[i+3]);
			i += 4;
			this.FrameTicks = (uint)((bArray[i+0]<<24) | (bArray[i+1]<<16)
				| (bArray[i+2]<<8) | bArray[i+3]);
			i += 4;
			this.AccTicks = (uint)((bArray[i+0]<<24) | (bArray[i+1]<<16)
				| (bArray[i+2]<<8) | bArray[i+3]);
			i += 4;
			this.FramesInQueue = (byte)(bArray[i++] & 0x0f);
			for (int ii=0; ii<ADCData.Length; ii++)
			{
				this.ADCData[ii] = (ushort)((bArray[i]<<8) | bArray[i+1]);
				i += 2;
			}
		}
	}

	/// <summary>
	/// Summary description for replyTempAndPress.
	/// </summary>
	public class replyTempAndPress : CommandData
	{
		/// <summary>
		/// Two 32-bit words held in the first eight payload bytes; they are only stored and written
		/// back, with no public accessor.
		/// </summary>
		private uint[] calibrationData = new uint[2];
		public ushort Pressure	    = 0;
		public ushort Temperature   = 0;

		public ushort PSens
		{
			get	{return 0;}
		}

		public ushort POff
		{
			get {return 0;}
		}

		public ushort TCS
		{
			get	{return 0;}
		}

		public ushort TCO
		{
			get {return 0;}
		}

		public ushort TRef
		{
			get {return 0;}
		}

		public byte TSens
		{
			get {return 0;}
		}

		public replyTempAndPress()
		{}

		public override byte[] Serialize()
		{
			// Eight calibration bytes, then Pressure and Temperature as big-endian 16-bit values,
			// making 12 bytes in all.
			byte[] retVal = new byte[12];
			int i=0;
			for (int ii=0; ii<2; ii++)
			{
				retVal[i++] = (byte)(calibrationData[ii]>>24);
				retVal[i++] = (byte)(calibrationData[ii]>>16);
				retVal[i++] = (byte)(calibrationData[ii]>>8);
				retVal[i++] = (byte)(calibrationData[ii]);
			}

			retVal[i++] = (byte)(this.Pressure >> 8);
			retVal[i++] = (byte)(this.Pressure);
			retVal[i++] = (byte)(this.Temperature >> 8);
			retVal[i++] = (byte)(this.Temperature);

			return retVal;
		}

		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			for (int ii=0; ii<2; ii++)
			{
				this.calibrationData[ii] = (uint)((bArray[i+0]<<24) | (bArray[i+1]<<16)
					| (bArray[i+2]<<8) | bArray[i+3]);

				i += 4;
			}

			this.Pressure = (ushort)((bArray[i]<<8) | bArray[i+1]);
			i +=2;
			this.Temperature = (ushort)((bArray[i]<<8) | bArray[i+1]);
		}
	}

	/// <summary>
	/// Summary description for replyRange.
	/// </summary>
	public class replyRange : CommandData
	{
		public byte Method	 = 0;
		public ushort Range	 = 0;
		public ushort Dwell	 = 0;

		public override byte[] Serialize()
		{
			// A method byte, then Range and Dwell as big-endian 16-bit values, making 5 bytes.
			byte[] retVal = new byte[5];
			int i=0;
			
			retVal[i++] = Method;
			retVal[i++] = (byte)(Range >> 8);
			retVal[i++] = (byte)(Range);
			retVal[i++] = (byte)(Dwell >> 8);
			retVal[i++] = (byte)(Dwell);

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;

			Method = bArray[i++];
			Range = (ushort)((bArray[i]<<8) | bArray[i+1]);
			i += 2;
			Dwell = (ushort)((bArray[i]<<8) | bArray[i+1]);
		}
	}

	/// <summary>
	/// Summary description for replyAutoTrig.
	/// </summary>
	public class replyAutoTrig : CommandData
	{
		public ushort Level	 = 0;

		public override byte[] Serialize()
		{
			byte[] retVal = new byte[2];
			int i=0;
			
			retVal[i++] = (byte)(Level >> 8);
			retVal[i++] = (byte)(Level);

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			// Level is the whole payload, so bytes 01 F4 give 500.
			Level = (ushort)((bArray[i]<<8) | bArray[i+1]);
		}
	}

	/// <summary>
	/// Summary description for replyConfig.
	/// </summary>
	public class replyConfig : CommandData
	{
		public ushort DetectorWidth	    = 0;
		public byte   NumChambers	    = 0;
		public byte   ChamberResolution = 0;
		public ushort TimerResolution   = 0;

		public override byte[] Serialize()
		{
			// Two width bytes, the chamber count, the chamber resolution, then two
			// timer-resolution bytes, making 6 bytes.
			byte[] retVal = new byte[6];
			int i=0;
			
			retVal[i++] = (byte)(this.DetectorWidth >> 8);
			retVal[i++] = (byte)(this.DetectorWidth);
			retVal[i++] = this.NumChambers;
			retVal[i++] = this.ChamberResolution;
			retVal[i++] = (byte)(this.TimerResolution >> 8);
			retVal[i++] = (byte)(this.TimerResolution);

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			this.DetectorWidth = (ushort)((bArray[i]<<8) | bArray[i+1]);
			i +=2;
			this.NumChambers = bArray[i++];
			this.ChamberResolution = bArray[i++];
			this.TimerResolution = (ushort)((bArray[i]<<8) | bArray[i+1]);
		}
	}

	/// <summary>
	/// Summary description for replyCalHeader.
	/// </summary>
	public partial class replyCalHeader : CommandData
	{
		public DateTime CalDate;
		public String   CalName;
		public float    Temperature;
		public float    Pressure;

		public override byte[] Serialize()
		{
			// A fixed 32-byte layout: 8 bytes of DateTime ticks, 16 bytes of ASCII name, then 4
			// bytes each for Temperature and Pressure.
			byte[] retVal = new byte[32];

			// System.DateTime is an interesting beast.  It represents all
			// its values in "ticks" which is 100's of nanoseconds - not 1 microsecond.
			// This just means that if this object is serialized for transmission OVER
			// any medium, there will have to be a translation back to microseconds
			// before being sent.
			int i=0;
			long ticks = CalDate.Ticks;
			retVal[i++] = (byte)(ticks>>56);
			retVal[i++] = (byte)(ticks>>48);
			retVal[i++] = (byte)(ticks>>40);
			retVal[i++] = (byte)(ticks>>32);
			retVal[i++] = (byte)(ticks>>24);
			retVal[i++] = (byte)(ticks>>16);
			retVal[i++] = (byte)(ticks>>8);
			retVal[i++] = (byte)(ticks);

			// The stream wraps bytes 8 to 23 of retVal and cannot grow. A shorter name leaves the
			// rest of the field zero, while a name needing more than 16 bytes makes the write
			// throw.
			BinaryWriter bw = new BinaryWriter(new MemoryStream(retVal, 8, 16), System.Text.Encoding.ASCII);
			bw.Write(CalName.ToCharArray());
			// The writer works on its own stream, so the index is moved past the name field by
			// hand.
			i += 16;

			// Casting the float to uint keeps only the whole-number part, so 21.7 is sent as 21,
			// which is bytes 00 00 00 15.
			retVal[i++] = (byte)(((uint)Temperature)>>24);
			retVal[i++] = (byte)(((uint)Temperature)>>16);
			retVal[i++] = (byte)(((uint)Temperature)>>8);
			retVal[i++] = (byte)(((uint)Temperature));
			retVal[i++] = (byte)(((uint)Pressure)>>24);
			retVal[i++] = (byte)(((uint)Pressure)>>16);
			retVal[i++] = (byte)(((uint)Pressure)>>8);
			retVal[i++] = (byte)(((uint)Pressure));

			return retVal;
		}
	}

	/// <summary>
	/// Summary description for replyCalData.
	/// </summary>
	public class replyCalData : CommandData
	{
		public float[] CalData = null;
		public ushort Crc16	   = 0;

		public replyCalData(byte numChambers)
		{
			this.CalData = new float[numChambers];
		}

		public override byte[] Serialize()
		{
			// Four bytes per chamber plus a trailing two-byte Crc16, so 10 chambers make 42 bytes.
			byte[] retVal = new byte[2 + (4*CalData.Length)];

			int i=0;
			for (int ii=0; ii<CalData.Length; ii++)
			{
				// Each value is truncated to an unsigned integer before its bytes are taken, so
				// 12.7 goes out as 00 00 00 0C.
				retVal[i++] = (byte)(((uint)CalData[ii])>>24);
				retVal[i++] = (byte)(((uint)CalData[ii])>>16);
				retVal[i++] = (byte)(((uint)CalData[ii])>>8);
				retVal[i++] = (byte)(((uint)CalData[ii]));
			}

			retVal[i++] = (byte)((Crc16>>8) & 0xff);
			retVal[i++] = (byte)(Crc16 & 0xff);

			return retVal;
		}
		
		public override void Deserialize(byte[] bArray)
		{
			int i=0;
			for (int ii=0; ii<CalData.Length; ii++)
			{
				// Operands are evaluated left to right, so the four post-increments take
				// consecutive bytes. The assembled int is then converted to float, so 00 00 00 0C
				// reads back as 12.0.
				CalData[ii] = bArray[i++]<<24
					| bArray[i++]<<16
					| bArray[i++]<<8
					| bArray[i++];
			}

			// The two bytes after the chamber values are read as a big-endian Crc16, which is
			// stored but not checked here.
			Crc16 = (ushort)(bArray[i++]<<8 | bArray[i++]);
		}
	}
}
