/*
 * Runs a detector zeroing pass and then calls getOffsetLeakage. The constructor connects the
 * detector on COM2 and allocates Offset and Leakage. Zero resets the counters, subscribes
 * detector_NewData, sets the first range and starts a measurement. Each arriving frame is stored
 * in m_data and handled by OnZeroData, which numbers the frames, changes the range at frame 4 and
 * keeps the frames that are not discarded. Once six frames are kept, it stops the measurement,
 * unsubscribes, calls getOffsetLeakage and sets ZeroDone.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ObteLix.Detector;

namespace ObteLix.GuiServices
{
    [Obsolete("Dont use the ZeroManager class, it has been incorporated into the Measurement class", true)]
    public partial class ZeroManager
    {
        replyData m_data = null;
        private int m_FrameCnt;

        DetectorBase m_detector = null;

        public ZeroManager()
        {
            zeroDone = false;
            m_detector = DetectorFactory.getDetector(Util.SystemSettings.DetectorType);
            m_detector.PortName =("COM2:");

            m_detector.Connect();

            // Both arrays have a fixed length of 10.
            Offset = new double[10];
            Leakage = new double[10];
        }

        public void Dispose(bool disposing)
        {

            m_detector.Disconnect();
            m_detector.Dispose();

        }


        int[] FrameRates = new int[2] { 4000, 400 };

        ArrayList m_ZeroFrames = new ArrayList();

        //this determines whether the zero is done readying measurements so that the session can clean up and let mesaure run
        private bool zeroDone;
        public bool ZeroDone
        {
            get { return zeroDone; }
            set { zeroDone = value; }
        }

        public double[] Offset;
        public double[] Leakage;

        void detector_NewData(object sender, replyData data)
        {
            m_data = data;
            OnZeroData(null, null);
        }

        private void OnZeroData(object sender, System.EventArgs e)
        {

            // A null frame is ignored and is not counted.
            if (m_data == null)
            {
                return;
            }

            m_FrameCnt++;

            // Only frames that arrive after the sequence has finished reach this branch, because
            // the count of six is reached on frame 8.
            if (m_FrameCnt > 8)
            {
                m_detector.StopMeasurement();

                m_detector.NewData -= new DetectorBase.DataArrived(detector_NewData);

                return;
            }

            if (m_FrameCnt == 4)
            {
                // Frames 1 to 4 use the range 400 set in Zero. From frame 4 the range is 4000, so
                // frame 5 is the first frame after the switch, and it is discarded.
                m_detector.SetRange((byte)4, 4000, 0);
            }

            int trigstate = (int)m_data.ADCData[2] & 0x0C;

            WriteStatus("Frame count: " + m_FrameCnt);

            {
                if (m_FrameCnt == 1 || m_FrameCnt == 5)
                {
                    // do nothing .... first frames are useless coz of trigger confusion and high leakage.
                }
                else
                {
                    m_ZeroFrames.Add(m_data);
                }
            }


            // The kept frames are 2, 3, 4, 6, 7 and 8, so the count reaches 6 on frame 8.
            if (m_ZeroFrames.Count == 6)
            {
                WriteStatus("Done Zeroing");

                m_detector.StopMeasurement();

                m_detector.NewData -= new DetectorBase.DataArrived(detector_NewData);

                getOffsetLeakage();
                zeroDone = true;
            }
        }

        public void Zero()
        {
            // Resetting the count, the stored frames and ZeroDone lets Zero run again with a fresh
            // frame sequence.
            m_ZeroFrames.Clear();
            m_FrameCnt = 0;
            zeroDone = false;
            m_detector.StartTrigger = Trigger.Manual;
            m_detector.StopTrigger = Trigger.Manual; 
            m_detector.NewData += new DetectorBase.DataArrived(detector_NewData);
            // The first half of the sequence uses range 400. OnZeroData changes it to 4000 later.
            m_detector.SetRange((byte)4, 400, 0);

            m_detector.StartMeasurement();
        }

        private void WriteStatus(string newString)
        {
        }


    }
}
