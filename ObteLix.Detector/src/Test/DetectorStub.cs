/*
 * Simulates a detector without hardware. Connect and SetHV only set flags, while StartMeasurement
 * runs a thread that raises NewData with generated frames and then OnMeasurementComplete. The
 * range given to SetRange sets how often frames appear. The stop trigger, with MaxFrames or a
 * fixed count of 10, ends the run.
 */
using System;
using System.Threading;

namespace ObteLix.Detector.Test
{
	public class DetectorStub : DetectorBase
	{
		public DetectorStub()
		{
			connected = false;
			HVOn = true;
		}

		public override byte NumChambers
		{
			get {return 10;}
		}

		public override bool Connected
		{
			get	{return connected;}
		}

		private Thread dataCollectionThread;

		protected bool StopDataCollection;

		private void CollectData()
		{
			bool	 done = false;
			int		 i    = 0;
			int		 r    = 0;
			Random	 gen  = new Random();

			long	 meanValue = 40;
			if (startTrigger == Trigger.Threshold)
				meanValue = threshold;

			while (!done)
			{
				Thread.Sleep(100);

				i += 40;
				// A stop is checked every pass, so it ends collection within about 100 ms and
				// still raises completion; a collector that a later start has replaced stops too.
				if (manualStopPressed || dataCollectionThread != Thread.CurrentThread)
					break;

				// i grows by 40 on each 100 ms pass, so a range of 400 gives a frame about once a
				// second; with range left at 0, every pass produces one.
				if (i >= range)
				{
					i = 0;

					replyData data = new replyData(10);

					data.FramePulses = 0;
					data.AccPulses   = 0;
					data.FrameTicks  = range;
					data.AccTicks    = (uint)((r+1) * range);
					data.FramesInQueue = 0;
					
					// Each value is the mean plus up to a tenth of it, truncated, so a mean of 40
					// gives values from 40 to 43.
					for (int j=0; j<10; j++)
						data.ADCData[j] = (ushort)(meanValue + (gen.NextDouble() * (meanValue/10)));

					if (dataArrived != null)
					{
						dataArrived(this, data);
						// Frames count toward stopping only when a handler is attached, so with no
						// subscriber only a stop ends the loop.
						r++;

						if ((stopTrigger == Trigger.FrameCount)
							&& (r >= MaxFrames))
						{
							done = true;
						}

						if ((stopTrigger == Trigger.Threshold)
							&& (r >= 10))
						{
							done = true;
						}
					}
				}
			}

			if (measureComplete != null)
				measureComplete();
		}

		private bool		   connected;
		private bool		   manualStopPressed;
		private ushort		   range;
		private bool		   HVOn;

		private DataArrived	   dataArrived;
		private MeasurementComplete measureComplete;

		public override event DataArrived NewData
		{
			add		{dataArrived += value;}
			remove	{dataArrived -= value;}
		}

		public override event MeasurementComplete OnMeasurementComplete
		{
			add		{measureComplete += value;}
			remove	{measureComplete -= value;}
		}

		public override bool Connect()
		{
			connected = true;
			return true;
		}
		
		public override bool Disconnect()
		{
			connected = false;
			return true;
		}
		
		public override bool SetRange(byte method,  ushort range, ushort dwell)
		{
			this.range = range;
			return true;
		}

		public override bool StartMeasurement()
		{
			this.StopDataCollection = false;
			manualStopPressed = false;

			// Each start begins a new thread; a previous one ends at its next pass, as it is no
			// longer the current collector.
			ThreadStart s = new ThreadStart(CollectData);
			dataCollectionThread = new Thread(s);
			dataCollectionThread.Start();

			return true;
		}

		public override bool StopMeasurement()
		{
			this.StopDataCollection = true;
			this.manualStopPressed  = true;
			return true;
		}
		
		public override bool SetHV(Boolean on)
		{
			HVOn = on;
			return true;
		}
		
		public override replyStatus GetStatus()
		{
			replyStatus retVal = new replyStatus();
			// Only the high-voltage bit 0x40 is ever set, so all other status bits read as zero.
			if (HVOn)
				retVal.status |= 0x40;
			else
				retVal.status &= 0xbf;

			return retVal;
		}
	}
}
