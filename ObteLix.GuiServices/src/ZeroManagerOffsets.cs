/*
 * Passes the zero frames, Offset and Leakage to Measurement.WriteOffsets.
 */
using System;

namespace ObteLix.GuiServices
{
	public partial class ZeroManager
	{
		private void getOffsetLeakage()
		{
			Measurement.WriteOffsets(m_ZeroFrames, Offset, Leakage);
		}
	}
}
