// Stand-in for the unit's temperature and pressure (TAP) sensor, a device this host lacks.
// Its readings are the values the user sets in the environment: TAP_TEMPERATURE (°C) and
// TAP_PRESSURE (mmHg), e.g. TAP_TEMPERATURE=21.5 TAP_PRESSURE=758. A reading that is not set
// fails as an absent sensor does.
using System;
using System.Globalization;
using System.IO;

namespace TAPSensor
{
	public class Sensor
	{
		public static float Temperature
		{
			get { return Read("TAP_TEMPERATURE"); }
		}

		public static float Pressure
		{
			get { return Read("TAP_PRESSURE"); }
		}

		private static float Read(string name)
		{
			string value = Environment.GetEnvironmentVariable(name);
			if (value == null || value.Trim().Length == 0)
				throw new IOException("No temperature and pressure sensor (" + name + " is not set)");
			return Single.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}
