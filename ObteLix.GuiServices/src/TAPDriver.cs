using System;
using System.Globalization;
using OpenNETCF.Win32;

namespace ObteLix
{
	/// <summary>
	/// Temperature (°C) and pressure (mmHg) from the unit's sensor. The corrected values are the raw
	/// readings plus the offsets that CalTAP sets, kept in HKLM\ObteLix\TAP. Reading the sensor throws
	/// when there is none.
	/// </summary>
	public class TAPDriver
	{
		private const string KeyName = @"ObteLix\TAP";

		public TAPDriver()
		{
		}

		public float RawTemperature
		{
			get { return TAPSensor.Sensor.Temperature; }
		}

		public float RawPressure
		{
			get { return TAPSensor.Sensor.Pressure; }
		}

		public float TemperatureOffset
		{
			get { return GetOffset("TemperatureOffset"); }
			set { SetOffset("TemperatureOffset", value); }
		}

		public float PressureOffset
		{
			get { return GetOffset("PressureOffset"); }
			set { SetOffset("PressureOffset", value); }
		}

		public float Temperature
		{
			get { return RawTemperature + TemperatureOffset; }
		}

		public float Pressure
		{
			get { return RawPressure + PressureOffset; }
		}

		private float GetOffset(string name)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName);
			string value = key.GetValue(name, "0").ToString();
			key.Close();
			return Single.Parse(value, CultureInfo.InvariantCulture);
		}

		private void SetOffset(string name, float value)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName);
			key.SetValue(name, value.ToString(CultureInfo.InvariantCulture));
			key.Close();
		}
	}
}
