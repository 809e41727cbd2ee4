// Stand-in for OpenNETCF.Diagnostics (Smart Device Framework): Process and FileVersionInfo hand
// on to System.Diagnostics, with the device path turned into the host path; a managed .exe runs
// under mono.
using System;
using System.Reflection;
using OpenNETCF.IO;

namespace OpenNETCF.Diagnostics
{
	public class ProcessStartInfo
	{
		public ProcessStartInfo()
		{
		}

		public ProcessStartInfo(string fileName)
		{
			FileName = fileName;
		}

		public ProcessStartInfo(string fileName, string arguments)
		{
			FileName = fileName;
			Arguments = arguments;
		}

		public string FileName { get; set; }
		public string Arguments { get; set; }
		public bool UseShellExecute { get; set; }
	}

	public class Process
	{
		private System.Diagnostics.Process process;

		public Process()
		{
			StartInfo = new ProcessStartInfo();
		}

		public ProcessStartInfo StartInfo { get; set; }

		public bool Start()
		{
			string file = DevicePath.ToHost(StartInfo.FileName);
			string arguments = StartInfo.Arguments ?? "";
			bool managed = IsManaged(file);
			System.Diagnostics.ProcessStartInfo info = managed
				? new System.Diagnostics.ProcessStartInfo("mono", "\"" + file + "\" " + arguments)
				: new System.Diagnostics.ProcessStartInfo(file, arguments);
			info.UseShellExecute = !managed && StartInfo.UseShellExecute;
			process = System.Diagnostics.Process.Start(info);
			return process != null;
		}

		public void WaitForExit()
		{
			process.WaitForExit();
		}

		private static bool IsManaged(string file)
		{
			try
			{
				AssemblyName.GetAssemblyName(file);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public class FileVersionInfo
	{
		private System.Diagnostics.FileVersionInfo info;

		private FileVersionInfo(System.Diagnostics.FileVersionInfo info)
		{
			this.info = info;
		}

		public static FileVersionInfo GetVersionInfo(string fileName)
		{
			return new FileVersionInfo(System.Diagnostics.FileVersionInfo.GetVersionInfo(DevicePath.ToHost(fileName)));
		}

		public int FileMajorPart { get { return info.FileMajorPart; } }
		public int FileMinorPart { get { return info.FileMinorPart; } }
		public int FileBuildPart { get { return info.FileBuildPart; } }
	}
}
