using System;
using System.Text;

namespace ObteLix.Detector
{
	public partial class replyCalHeader : CommandData
	{
		/// <summary>
		/// Inverse of Serialize: 8 bytes of date ticks, 16 bytes of ASCII name (zero padded),
		/// then temperature and pressure as 32-bit whole numbers, all high byte first.
		/// </summary>
		public override void Deserialize(byte[] bArray)
		{
			long ticks = 0;
			for (int i=0; i<8; i++)
				ticks = (ticks << 8) | bArray[i];
			CalDate = new DateTime(ticks);

			CalName = Encoding.ASCII.GetString(bArray, 8, 16).TrimEnd('\0');

			Temperature = (uint)((bArray[24]<<24) | (bArray[25]<<16) | (bArray[26]<<8) | bArray[27]);
			Pressure = (uint)((bArray[28]<<24) | (bArray[29]<<16) | (bArray[30]<<8) | bArray[31]);
		}
	}
}
