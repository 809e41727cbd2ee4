/*
 * Holds one framed message as a command byte, three unit-ID bytes, a size byte, a payload and a
 * big-endian CRC-16, and can turn it back into bytes. Command.GetResponse builds one from a
 * received frame, and Command.Send checks it with IsACK and reads Payload.
 */
using System;

namespace ObteLix.Detector
{
	/// <summary>
	/// Summary description for packet.
	/// </summary>
	public class Packet
	{
		private byte command;
		private byte[] unitID;
		private byte dataSize;
		private byte[] payload;
		private ushort crc16;

		public Packet()
		{
			command  = 0x00;
			unitID	 = new byte[3];
			dataSize = 2;
			payload  = null;
			UpdateCRC();
		}

		public Packet(byte command, byte[] unitID, byte[] data) : this()
		{
			this.command = command;
			this.unitID[0] = unitID[0];
			this.unitID[1] = unitID[1];
			this.unitID[2] = unitID[2];
			// The size counts the two CRC bytes, matching the size field on the wire; a length
			// above 255 makes Convert.ToByte throw.
			this.dataSize = Convert.ToByte(data.Length);
			
			// parse last two bytes into CRC to be consistent with
			// how a received packet is formatted
			if (data.Length >= 2)
			{
				// With fewer than two bytes, the payload stays null and the CRC computed by the
				// parameterless constructor remains.
				payload = new byte[data.Length-2];
				for (int i=0; i<payload.Length; i++)
					payload[i] = data[i];

				crc16 = (ushort)((data[data.Length-2] << 8) | data[data.Length-1]);
			}
		}
		
		/// <summary>
		/// Performs a CRC calculation to update packet checksum bytes.
		/// </summary>
		void UpdateCRC()
		{
			crc16 = 0;
			byte[] packet = this.ToByteArray();
			ushort x;
			ushort crc = 0;

			// CRC-16 with polynomial 0x1021 and start value 0, taken over every byte except the
			// two CRC bytes at the end.
			for (int i=0; i<packet.Length-2; i++)
			{
				x = (ushort)(crc ^ (packet[i] << 8));

				for (int j=0; j<8; j++)
				{
					if ((x & 0x8000) == 0x8000)
						x = (ushort)((x << 1) ^ 0x1021);
					else
						x <<= 1;
				}

				crc = x;
			}

			crc16 = crc;
		}

		/// <summary>
		/// Returns byte array representation of Packet object.
		/// </summary>
		public byte[] ToByteArray()
		{
			int len;
			if (payload == null)
				len = 0;
			else
				len = payload.Length;

			byte[] p = new byte[7+len];

			p[0] = this.command;
			p[1] = this.unitID[0];
			p[2] = this.unitID[1];
			p[3] = this.unitID[2];
			p[4] = this.dataSize;

			int i;
			for (i=0; i<len; i++)
				p[5+i] = this.payload[i];

			p[5+i]   = (byte)(this.crc16>>8);
			p[5+i+1] = (byte)(this.crc16);

			return p;
		}

		public byte[] Payload()
		{
			return payload;
		}
		
		public bool IsACK()
		{
			// An ACK carries no payload, so its size byte must be exactly 2.
			return ((this.command == (byte)CommandID.ACK)
				&& (this.dataSize == 2));
		}

		public bool IsNAK()
		{
			return ((this.command == (byte)CommandID.NAK)
				&& (this.dataSize == 2));
		}

		public bool IsCRCCorrect()
		{
			ushort tmpCRC = this.crc16;
			// Recomputing overwrites crc16, so after a mismatch the received CRC is no longer
			// held.
			this.UpdateCRC();
			return (tmpCRC == this.crc16);
		}
	}
}
