/*
 * Static accessors for unit settings stored as registry strings under HKLM\ObteLix and its
 * Calibration subkey. Each access opens the key, reads or writes one value and closes it again, so
 * nothing is cached and a read with no stored value returns the given default.
 */
using System;
using OpenNETCF.Win32;

namespace ObteLix.Util
{
	/// <summary>
	/// The unit's settings, kept in the registry as on the device.
	/// </summary>
	public class SystemSettings
	{
		private const string Key = "ObteLix";
		private const string CalibrationKey = @"ObteLix\Calibration";

		public static string DatabaseFile
		{
			get { return Get(Key, "DatabaseFile", @"\My Documents\ObteLix.sdf"); }
			set { Set(Key, "DatabaseFile", value); }
		}

		public static string DetectorType
		{
			get { return Get(Key, "DetectorType", "ObteLix.Detector.ICDetector"); }
		}

		public static string SerialNumber
		{
			get { return Get(CalibrationKey, "Serial Number", ""); }
			set { Set(CalibrationKey, "Serial Number", value); }
		}

		public static string FactoryCalDate
		{
			get { return Get(CalibrationKey, "CalDate", ""); }
			set { Set(CalibrationKey, "CalDate", value); }
		}

		/// <summary>The version of the device's platform image.</summary>
		public static string PlatformVersion
		{
			get { return Get(Key, "PlatformVersion", ""); }
		}

		/// <summary>
		/// CreateSubKey creates a missing key instead of failing, so a first read on a fresh unit
		/// returns the default, and Convert.ToString turns a non-string value into text.
		/// </summary>
		private static string Get(string keyName, string name, string defaultValue)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName);
			string value = Convert.ToString(key.GetValue(name, defaultValue));
			key.Close();
			return value;
		}

		private static void Set(string keyName, string name, string value)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName);
			key.SetValue(name, value);
			key.Close();
		}
	}

	public class GuidGenerator
	{
		public static Guid NewGuid()
		{
			return Guid.NewGuid();
		}
	}
}
