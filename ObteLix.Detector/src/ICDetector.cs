/*
 * Drives a ten-chamber detector over a serial port by sending command objects and reading back
 * typed replies. The constructor prepares the port at 57600 baud with no handshaking. Connect
 * opens the port, waits one second and sends a configuration built from NUM_CHAMBERS.
 * StartMeasurement runs CollectData on a new thread, which arms a trigger and then polls status
 * every 100 ms, reading data sets and raising NewData until an overrange, the frame count, the
 * threshold rule or StopMeasurement's flag ends it. Most other public methods send one command and
 * return its success flag or its reply.
 */
using System;
using OpenNETCF.IO.Serial;
using System.Threading;
namespace ObteLix.Detector
{
    /// <summary>
    /// Use this enum for the various trigger types. 
    /// Threshold means trigger off charge.
    /// </summary>
    public enum Trigger
    {
        Manual,
        Threshold,
        FrameCount
    };

    public enum CommandID : byte
    {
        ACK = 0x06,
        NAK = 0x15,
        //to Detector
        Zero = 0x01,
        Trig = 0x02,
        Reset = 0x05,
        HVOn = 0x71,
        HVOff = 0x70,
        SetCalA = 0x51,
        SetCalB = 0x52,
        SetCalC = 0x53,
        SetRange = (byte)'C',//0x43,
        SetConfig = (byte)'L', //0x4C,
        SetAutoTrig = 0x61,
        SetCalHeader = 0x50,
        //from Detector
        GetCalA = 0x11,
        GetCalB = 0x12,
        GetCalC = 0x13,
        GetData = 0x04,
        GetZero1 = 0x0A,
        GetZero2 = 0x0B,
        GetRange = 0x03,
        GetConfig = 0x0C,
        GetStatus = 0x07,
        GetVersion = 0x0D,
        GetAutoTrig = 0x21,
        GetCalHeader = 0x10,
        GetTempAndPress = 0x20
    };

    /// <summary>
    /// Summary for ICDetector.
    /// </summary>	
    public class ICDetector : DetectorBase
    {
        /// <summary>
        /// Returned by NumChambers and sent in the configuration during Connect. CollectData scans
        /// this many ADC entries per frame, and the zero and data queries are built with it.
        /// </summary>
        public const byte NUM_CHAMBERS = 10;
        private Thread dataCollectionThread;
        /// <summary>
        /// StopMeasurement sets this on the caller's thread, and the collection loop reads it once
        /// per pass. StartMeasurement clears it before each new thread starts.
        /// </summary>
        private bool manualStopPressed;

        private Port port;
        private DetailedPortSettings portSettings;

        public Port SerialPort { get { return port; } }

        public override string PortName
        {
            get { return base.PortName; }
            set { base.PortName = value; }
        }

        public override bool Connected
        {
            get { return port.IsOpen; }
        }

        public override byte NumChambers
        {
            get { return NUM_CHAMBERS; }
        }
        public ICDetector()
        {
            //use the devices port
            PortName = "COM2:";
            portSettings = new HandshakeNone();
            // Connect later copies the base portName field into port.PortName before opening, so a
            // changed PortName takes effect on the next Connect.
            port = new Port(PortName, portSettings);
            port.Settings.BaudRate = BaudRates.CBR_57600;

            //we expect all data immediately
            port.RThreshold = 0;
            port.InputLen = 1;
            port.SThreshold = 1;
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // Closes and releases the port first, then lets the base class dispose its own state.
            Dispose(true);
            base.Dispose();
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After the first dispose the port is null, so a repeated Dispose call skips this
                // block.
                if (port != null)
                {
                    port.Close();
                    port.Dispose();
                    port = null;
                }
            }
        }
        //Destructor
        ~ICDetector()
        {
            // Passes false so that the finalizer leaves the port alone, because managed objects
            // may already have been finalized at that point.
            Dispose(false);
        }

        #endregion
        /// <summary>
        /// Occurrs when there is new data available from the detector.
        /// </summary>
        override public  event DataArrived NewData;

        /// <summary>
        /// Occurrs when the detector signals the measurement has completed.
        /// </summary>
        override public event MeasurementComplete OnMeasurementComplete;

        /// <summary>
        /// Occurrs when Overrange condition.
        /// </summary>
        override public  event Overrange OnOverrange;

        /// <summary>
        /// This method is executed on a new thread and collects data 
        /// based upon the type of stopTrigger requested.
        /// </summary>
        private void CollectData()
        {
             Thread.CurrentThread.GetHashCode();
            bool shouldStop = false;
            replyStatus status;
            replyData data;
            // Holds the largest ADC value seen across all frames of this run. It is not reset
            // inside the loop, so it only grows.
            ushort maximumFrameCounts = 0;
            // Counts the frames still to deliver. It is loaded only for a FrameCount stop.
            long autoStopCounter = 0;
            if (stopTrigger == Trigger.FrameCount)
                autoStopCounter = maxFrames;
          
            // A Threshold start hands the detector an auto-trigger level, while any other start
            // sends one trigger command at once. Neither Send result is checked.
            if (startTrigger == Trigger.Threshold)
            {
                replyAutoTrig thr = new replyAutoTrig();
                thr.Level = (ushort)threshold;
                cmdSetAutoTrig ct = new cmdSetAutoTrig(thr);
                ct.Send(port);
            }

            else //it's manual
                (new cmdTrigger()).Send(port);
            // Each pass sleeps 100 ms and honours the stop flag before talking to the port. It
            // reads data only when a status reply reports at least one data set, so a failed
            // status query just waits for the next pass.
            do
            {
                //wait for next dataset
                Thread.Sleep(100);
                if(this.manualStopPressed)
                    break;
                status = GetStatus();
                if (status != null && status.NumberOfDataSets > 0)
                {
                    data = GetData();
                    if (NewData != null && data != null)
                    {
                        //Find Max ADC values
                        for (int i = 0; i < NumChambers; i++)
                        {
                            // For example, frames with peaks of 300 and then 200 leave
                            // maximumFrameCounts at 300.
                            if (data.ADCData[i] > maximumFrameCounts)
                                maximumFrameCounts = data.ADCData[i];
                        }
                        //if maximum number of counts is 4095, then the detector is overrange
                        if (maximumFrameCounts == 4095)
                        {
                            // This break skips NewData, so the overrange frame is never delivered.
                            // The resets below are still sent, and the check before
                            // OnMeasurementComplete suppresses that event.
                            if(OnOverrange!=null)
                              OnOverrange();
                            break;
                        }
                        else
                        {
                            NewData(this, data);
                            //If we are using MaximumFrameCounts determine if we
                            //should execute the stopTrigger threshold for those frames
                            if (stopTrigger == Trigger.FrameCount)
                            {
                                // With maxFrames 3 the counter goes 3→2→1→0, so the loop stops
                                // after the third delivered frame. A maxFrames of 0 or less stops
                                // after the first frame.
                                if (--autoStopCounter <= 0)
                                    shouldStop = true;
                            }
                            else if (stopTrigger == Trigger.Threshold)
                            {
                                // The loop stops only when every chamber reads at or below
                                // threshold and the running maximum has reached threshold. With
                                // threshold 100, a maximum of 150 and all readings at 100 or
                                // below, it stops. With a maximum of 90 it keeps going. A Manual
                                // stop trigger ends only by StopMeasurement or an overrange.
                                shouldStop = true;
                                for (int i = 0; i < NumChambers; i++)
                                {
                                    if (data.ADCData[i] > threshold || maximumFrameCounts < threshold)
                                    {
                                        shouldStop = false;
                                        break;
                                    }
                                }
                               
                            }
                        }
                    }
                }
            } while (!shouldStop);
            (new cmdReset()).Send(port);
            (new cmdReset()).Send(port);
           // Completion is reported after a manual stop or an automatic stop, but not after an
           // overrange.
           if (OnMeasurementComplete != null && maximumFrameCounts !=4095)
                OnMeasurementComplete();
        }

        /// <summary>
        /// Connects to the detector.
        /// </summary>
        /// <returns></returns>
        public override bool Connect()
        {
            port.PortName = portName;
            bool success = false;
            try
            {
                // An exception from Open counts the same as a false return.
                success = port.Open();
            }
            catch(Exception)
            {
                success = false;
            }
            if (!success)
                return false;
            // After a one-second pause, the detector is configured with width, resolution and
            // timer set to 0 and NUM_CHAMBERS chambers. Connect succeeds only if that command is
            // sent successfully.
            System.Threading.Thread.Sleep(1000);
            if (SetConfig(0, NUM_CHAMBERS, 0, 0))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Closes the serial port.
        /// </summary>
        /// <returns></returns>
        public override bool Disconnect()
        {
            return port.Close();
        }

        /// <summary>
        /// Zero the detector (remove electrical zero).
        /// </summary>
        /// <returns></returns>
        public override bool Zero()
        {
            cmdZero c = new cmdZero();
            return c.Send(port);
        }

        /// <summary>
        /// Start a measurement sequence
        /// </summary>
        /// <returns></returns>
        public override bool StartMeasurement()
        {
            // The flag must be cleared before the thread starts, or a stop from the previous run
            // would end the new loop on its first pass. The method returns true without any
            // exchange with the detector.
            manualStopPressed = false;
            ThreadStart job = new ThreadStart(this.CollectData);
            dataCollectionThread = new Thread(job);
            dataCollectionThread.Start();
            return true;
        }

        /// <summary>
        /// This overload only sends the auto-trigger level. It does not start the collection
        /// thread.
        /// </summary>
        public override bool StartMeasurement(ushort threshold)
        {
            replyAutoTrig rat = new replyAutoTrig();
            rat.Level = threshold ;
            cmdSetAutoTrig cs = new cmdSetAutoTrig(rat);
            return cs.Send(port);
        }
        /// <summary>
        /// Stop measurement sequence.
        /// </summary>
        /// <returns></returns>
        public override bool StopMeasurement()
        {
            // Only sets the flag. The loop notices it after its current 100 ms sleep, then sends
            // the resets and raises OnMeasurementComplete unless an overrange was seen.
            manualStopPressed = true;
            return true;
        }

        public override bool SetHV(bool on)
        {
            bool success;
            if (on)
            {
                cmdHVOn c = new cmdHVOn();
                success = c.Send(port);
            }
            else
            {
                cmdHVOff c = new cmdHVOff();
                success = c.Send(port);
            }
            return success;
        }

        public override replyVersion GetVersion()
        {
            cmdGetVersion c = new cmdGetVersion();
            if (c.Send(port))
            {
                // The as cast yields null for a reply of another type, so callers get null both
                // for a failed send and for a mismatched reply.
                return c.data as replyVersion;
            }
            return null;
        }

        public override replyStatus GetStatus()
        {
            cmdGetStatus c = new cmdGetStatus();
             if (c.Send(port))
             {
                 return c.data as replyStatus;
             }
            return null;
        }

        public override replyZero GetZero1()
        {
            cmdGetZero1 c = new cmdGetZero1(NumChambers);
             if (c.Send(port))
             {
                return c.data as replyZero;
             }
            return null;
        }
        public override replyZero GetZero2()
        {
            // GetZero2 differs from GetZero1 only in the command class it sends.
            cmdGetZero2 c = new cmdGetZero2(NumChambers);
             if (c.Send(port))
             {
                 return c.data as replyZero;
             }
            return null;
        }

        public override replyData GetData()
        {
            cmdGetData c = new cmdGetData(NumChambers);
            if(c.Send(port))
            {
                return c.data as replyData;
            }
            return null;
        }

        /// <summary>
        /// The NumChambers parameter hides the property of the same name, so the caller's value is
        /// the one packed into the configuration.
        /// </summary>
        public override bool SetConfig(ushort DetectorWidth, byte NumChambers, byte ChamberResolution, ushort TimerResolution)
        {
            // The reply type doubles as the payload for the set command, which lets GetConfig
            // return the same structure that SetConfig writes.
            replyConfig c = new replyConfig();
            c.DetectorWidth = DetectorWidth;
            c.NumChambers = NumChambers;
            c.ChamberResolution = ChamberResolution;
            c.TimerResolution = TimerResolution;
            cmdSetConfig sc = new cmdSetConfig (c);
            return sc.Send(port);
        }
        public override replyConfig GetConfig()
        {
            cmdGetConfig c = new cmdGetConfig();
            if (c.Send(port))
                return c.data as replyConfig;
            else
                return null;
        }
        public override bool SetRange(byte method, ushort range, ushort dwell)
        {
            // As with the configuration, a replyRange carries the method, range and dwell out to
            // the detector and is also what GetRange returns.
            replyRange rr = new replyRange();
            rr.Method = method;
            rr.Range = range;
            rr.Dwell = dwell;
            cmdSetRange sr = new cmdSetRange(rr);
            return sr.Send(port);
        }

        public override replyRange GetRange()
        {
            cmdGetRange c = new cmdGetRange();
            if (c.Send(port))
                return c.data as replyRange;
            else
                return null;
        }
    }
}
