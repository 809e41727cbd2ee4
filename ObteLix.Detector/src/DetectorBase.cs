using System;

namespace ObteLix.Detector
{
    /// <summary>
    /// Summary description for DetectorBase.
    /// </summary>
    public class DetectorBase : System.IDisposable
	{
		/// <summary>
		/// Raised for each frame of measurement data; the sender is the detector that produced it.
		/// </summary>
		public delegate void DataArrived(Object detector, replyData data);
		public delegate void MeasurementComplete();
		public delegate void Overrange();

		protected String portName;
		protected Trigger startTrigger;
		protected Trigger stopTrigger;
		protected long threshold;
		protected long maxFrames;

		public DetectorBase()
		{}

		public static long SecsToTicks(double secs)
		{
			// One tick is 2.5 ms, so 1 s gives 400 ticks; the cast truncates, so 0.004 s gives 1
			// tick and anything under 0.0025 s gives 0.
			return (long)((secs * 1000) / 2.5);
		}

		public static double TicksToSecs(long ticks)
		{
			// Inverse of SecsToTicks: 400 ticks gives 1.0 s.
			return ((ticks * 2.5) / 1000);
		}

		public virtual byte NumChambers
		{
			// Base value of zero chambers; subclasses report the real count, which sizes every
			// per-chamber reply array.
			get	{return 0;}
		}

		public virtual bool Connected
		{
			get	{return false;}
		}

		public virtual String PortName
		{
			get	{return portName;}
			set	{portName = value;}
		}

		public virtual Trigger StartTrigger
		{
			get	{return startTrigger;}
			set
			{
				// FrameCount is accepted only as a stop trigger; assigning it here is silently
				// ignored and the previous start trigger stays.
				if (value != Trigger.FrameCount)
					startTrigger = value;
			}
		}

		public virtual Trigger StopTrigger
		{
			get	{return stopTrigger;}
			set	{stopTrigger = value;}
		}

		public virtual long Threshold
		{
			get	{return threshold;}
			set	{threshold = value;}
		}

		public virtual long MaxFrames
		{
			get	{return maxFrames;}
			set	{maxFrames = value;}
		}
	
		/// <summary>
		/// Backing delegates are private, so a subclass that raises these events has to override
		/// the event and keep its own delegate, as DetectorStub does.
		/// </summary>
		private DataArrived dataArrived;
		private MeasurementComplete measureComplete;
		private Overrange overrange;

		public virtual event DataArrived NewData
		{
			add		{dataArrived += value;}
			remove	{dataArrived -= value;}
		}

		public virtual event MeasurementComplete OnMeasurementComplete
		{
			add		{measureComplete += value;}
			remove	{measureComplete -= value;}
		}

		public virtual event Overrange OnOverrange
		{
			add		{overrange += value;}
			remove	{overrange -= value;}
		}

		/// <summary>
		/// The base holds no resources; the base operations below do nothing and report success or
		/// null, so a subclass must override each one it supports.
		/// </summary>
		public virtual void Dispose()
		{}

		/// <summary>
		/// Opens serial port on Pocket PC.
		/// </summary>
		public virtual bool Connect()
		{
			return true;
		}
												 
		/// <summary>
		/// Closes serial port on Pocket PC.
		/// </summary>
		public virtual bool Disconnect()
		{
			return true;
		}

		public virtual bool Zero()
		{
			return true;
		}

		/// <summary>
		/// Sends command to initiate measurements.
		/// </summary>
		public virtual bool StartMeasurement()
		{
			return true;
		}
      
		/// <summary>
		/// Sends command to initiate measurements based on ion channel threshold.
		/// </summary>
		/// <param name="threshold">channel number threshold</param>
		public virtual bool StartMeasurement(ushort threshold)
		{
			return true;
		}

		/// <summary>
		/// Sends command to terminate measurement sequence and return to idle state.
		/// </summary>
		public virtual bool StopMeasurement()
		{
			return true;
		}

		/// <summary>
		/// Turns the high voltage on or off.
		/// </summary>
		/// <param name="on">true to switch the high voltage on</param>
		public virtual bool SetHV(bool on)
		{
			return true;
		}

		public virtual replyVersion GetVersion()
		{
			return null;
		}

		public virtual replyStatus GetStatus()
		{
			return null;
		}

		/// <summary>
		/// Returns the results of the first zero background test.
		/// </summary>
		public virtual replyZero GetZero1()
		{
			return null;
		}

		/// <summary>
		/// Returns the results of the second zero background test;
		/// both must produce zero counts.
		/// </summary>
		public virtual replyZero GetZero2()
		{
			return null;
		}

		/// <summary>
		/// Returns the latest set of data (in Revision 3.2.0,
		/// only the most recent set of data is preserved on the device)
		/// </summary>
		public virtual replyData GetData()
		{
			return null;
		}
		
		/// <summary>
		/// Parameter names shadow the NumChambers property inside this method.
		/// </summary>
		public virtual bool SetConfig(ushort DetectorWidth, byte NumChambers,
			byte ChamberResolution, ushort TimerResolution)
		{
			return true;
		}

		public virtual replyConfig GetConfig()
		{
			return null;
		}

		public virtual bool SetRange(byte method,  ushort range, ushort dwell)
		{
			return true;
		}

		public virtual replyRange GetRange()
		{
			return null;
		}
	}
}
