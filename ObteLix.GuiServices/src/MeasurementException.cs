using System;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Thrown when a measurement cannot be set up or the detector refuses to start or stop.
	/// </summary>
	public class MeasurementException : System.Exception
	{
		public MeasurementException(string message) : base(message)
		{
		}
	}
}
