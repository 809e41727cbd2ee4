/*
 * Runs the detector calibration form. A source file is loaded first, then a two-series zero is
 * taken with the beam off, then calibration data are collected with the beam on, and the resulting
 * coefficients are written to the registry and to a CSV file. Detector frames arrive on the
 * detector's thread and are passed to the UI thread, where they are added to the manager's data
 * sets, five frames per measurement. m_CalibrationState and the currently subscribed NewData
 * handler decide where frames go and what detector_OnMeasurementComplete does next, including
 * restarting measurements and calling the Calibrate click handler again. The flags working,
 * errorStop, zeroDone and calFileLoaded gate the buttons and carry a user stop from the frame
 * handlers to the completion handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;
using System.IO;
using System.Threading;
using OpenNETCF.Windows.Forms;
using System.Reflection;

using ObteLix.Util;
using ObteLix.Detector;
using ObteLix.GuiServices;

namespace Calibration
{
	public class frmCalibration : System.Windows.Forms.Form
	{
        /// <summary>
        /// The three values of m_CalibrationState. StateZero covers both idle and zeroing.
        /// StateWait collects trial frames until the beam reading is inside limits.
        /// StateCalibration collects the frames used for the coefficients.
        /// </summary>
        private const int StateZero = 0;
        private const int StateWait = 1;
        private const int StateCalibration = 2;

        private System.Windows.Forms.Button btnCalibrate;
		private System.Windows.Forms.Button btnZero;
        private OpenNETCF.Windows.Forms.TextBoxEx txtStatus;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.OpenFileDialog openFileDlg;
		private System.Windows.Forms.Button btnExit;
        /// <summary>
        /// Last frame handed over by a detector-thread callback, read by the UI-thread handler that
        /// the callback invokes.
        /// </summary>
        private ObteLix.Detector.replyData m_data = null;
        private NumericEntryForm NumericEntry = null;
        private ObteLix.Detector.DetectorBase m_detector = null;

        /// <summary>
        /// Shared singleton holding the source details, the two zero series, the calibration data
        /// set and the computed coefficients.
        /// </summary>
        private CalibrationManager m_Manager = null;
		private OpenNETCF.Win32.RegistryKey parentkey = null;
        private IntPtr hkeyHive = IntPtr.Zero;
        /// <summary>
        /// During zeroing this is the index of the current zero series, 0 then 1. In the wait phase
        /// it counts completed trial measurements. Each measurement completion increments it.
        /// </summary>
        private int m_Series = 0;
        /// <summary>
        /// Wait window run on its own thread by StartWait; the completion handler closes it through
        /// fwm.Invoke.
        /// </summary>
        private static frmWaitMin fwm = null;
        
        /// <summary>
        /// Only index 1 is read: it holds the calibration frame setting, which is the 50% interval
        /// in seconds times 400.
        /// </summary>
        private int[] FrameRates = { 4000, 400000 };       
        /// <summary>
        /// Set only after both zero series complete. Calibrate requires it, and it is cleared again
        /// once calibration data are taken.
        /// </summary>
        private bool zeroDone = false;
		private System.Windows.Forms.Button btnStop;
        
        /// <summary>
        /// CSV target rebuilt on each Calibrate click from the storage location and the serial
        /// number; saveToFile overwrites it.
        /// </summary>
        private string calResultFileName = null;

        private replyStatus rStatus = null;
        /// <summary>
        /// True while a zero or calibration session is active. Exit refuses to quit while it is
        /// set, and Stop only acts while it is set.
        /// </summary>
        private bool working = false;
        /// <summary>
        /// Set when the user stops a run, so the completion handler only unsubscribes the frame
        /// handler instead of going on to the next step.
        /// </summary>
        private bool errorStop = false;
        /// <summary>
        /// Set by the constructor's status check; Load closes the form when it is set.
        /// </summary>
        private bool startError = false;
        private bool HVOn = false;
        private bool commOK = false;
        private int m_CalibrationState = StateZero;

		private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtInterval50;

        /// <summary>
        /// Cleared at the start of each Open and set once a file is chosen. Zero and Calibrate
        /// refuse to run while it is false.
        /// </summary>
        internal static bool calFileLoaded = false;
        /// <summary>
        /// Average of the first out-of-limits wait attempt, kept so the second-failure message can
        /// show both values.
        /// </summary>
        private double saveAverage = 0.0;
		/// <summary>
		/// Connects to the detector on COM2: and checks communication and HV before the form is
		/// shown, so startError is already known when Load runs. OnMeasurementComplete is
		/// subscribed once for the form's life, while NewData handlers are added and removed for
		/// each phase.
		/// </summary>
		public frmCalibration()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            m_Manager = CalibrationManager.Instance;

            m_detector = DetectorFactory.getDetector(SystemSettings.DetectorType);
            m_detector.PortName = "COM2:";
            m_detector.Connect();
            m_detector.OnMeasurementComplete += new DetectorBase.MeasurementComplete(detector_MeasurementComplete);
            checkStartStatus();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_detector.Disconnect();
            m_detector.Dispose();

            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnCalibrate = new System.Windows.Forms.Button();
            this.btnZero = new System.Windows.Forms.Button();
            this.txtStatus = new OpenNETCF.Windows.Forms.TextBoxEx();
            this.btnOpen = new System.Windows.Forms.Button();
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtInterval50 = new System.Windows.Forms.TextBox();
            // 
            // btnCalibrate
            // 
            this.btnCalibrate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnCalibrate.Location = new System.Drawing.Point(130, 161);
            this.btnCalibrate.Size = new System.Drawing.Size(56, 20);
            this.btnCalibrate.Text = "Calibrate";
            this.btnCalibrate.Click += new System.EventHandler(this.btnCalibrate_Click);
            // 
            // btnZero
            // 
            this.btnZero.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnZero.Location = new System.Drawing.Point(68, 161);
            this.btnZero.Size = new System.Drawing.Size(56, 20);
            this.btnZero.Text = "Zero";
            this.btnZero.Click += new System.EventHandler(this.btnZero_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtStatus.Multiline = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(312, 128);
            this.txtStatus.Text = "";
            // 
            // btnOpen
            // 
            this.btnOpen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnOpen.Location = new System.Drawing.Point(6, 161);
            this.btnOpen.Size = new System.Drawing.Size(56, 20);
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // openFileDlg
            // 
            this.openFileDlg.Filter = "CSV files|*.csv|All files|*.*";
            this.openFileDlg.FilterIndex = 0;
            this.openFileDlg.InitialDirectory = "\\Storage Card";
            // 
            // btnExit
            // 
            this.btnExit.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnExit.Location = new System.Drawing.Point(254, 161);
            this.btnExit.Size = new System.Drawing.Size(56, 20);
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnStop
            // 
            this.btnStop.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnStop.Location = new System.Drawing.Point(192, 161);
            this.btnStop.Size = new System.Drawing.Size(56, 20);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(8, 136);
            this.label4.Size = new System.Drawing.Size(128, 16);
            this.label4.Text = "Interval(Seconds, 50%):";
            // 
            // txtInterval50
            // 
            this.txtInterval50.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtInterval50.Location = new System.Drawing.Point(130, 136);
            this.txtInterval50.Size = new System.Drawing.Size(118, 21);
            this.txtInterval50.Text = "18";
            // 
            // frmCalibration
            // 
            this.ClientSize = new System.Drawing.Size(310, 191);
            this.ControlBox = false;
            this.Controls.Add(this.txtInterval50);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.btnZero);
            this.Controls.Add(this.btnCalibrate);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.MaximizeBox = false;
            this.Text = "Double Check® Pro Calibration";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCalibration_Closing);
            this.Load += new System.EventHandler(this.frmCalibration_Load);

        }			
		#endregion
        #region Main
        /// <summary>
        /// Entry point: the constructor opens the detector before the message loop starts.
        /// </summary>
        static void Main() 
		{
            frmCalibration fc = new frmCalibration();
            Application.Run(fc);	
		}	
        #endregion

        private void frmCalibration_Load(object sender, System.EventArgs e)
        {
            // Close is posted with BeginInvoke rather than called directly, so it runs after Load
            // returns, once the message loop is running.
            if (startError)
            {
                m_detector.Disconnect();
                BeginInvoke(new MethodInvoker(Close));
            }          

            else
            {
                // Operator info dialog. Its static fields (serial number, calibrator, date,
                // temperature, pressure) are read later when the run is saved. Cancel ends the
                // application.
                frmInfo EnterInfo = new frmInfo();
                EnterInfo.ShowDialog();
                if (EnterInfo.DialogResult == DialogResult.Cancel)
                {
                    m_detector.Disconnect();
                    EnterInfo.Close();
                    BeginInvoke(new MethodInvoker(Close));
                }
                else
                    EnterInfo.Close();
            }  
        }

        /// <summary>
        /// Serves as the Calibrate button and also as the continuation point of the wait phase.
        /// From StateZero it checks the detector, the prerequisites and the interval, prepares the
        /// result file and starts trial measurements in StateWait. The completion handler then
        /// switches to StateCalibration and calls this method again, which starts the real
        /// collection. A click in StateWait does nothing.
        /// </summary>
        private void btnCalibrate_Click(object sender, System.EventArgs e)
        {
            if (m_CalibrationState == StateZero)
            {
                // checkStatus turns HV on and refreshes HVOn and commOK. It shows its own message
                // on failure, so this method just returns.
                checkStatus();
                if ((!HVOn) || (!commOK))
                    return;

                if (!calFileLoaded)
                {
                    HappyNoise(false);
                    MessageBox.Show("Please load Source calibration file first.", "Load Calibration File");
                }
                else if (!zeroDone)
                {
                    HappyNoise(false);
                    MessageBox.Show("Please perform Zero first.", "Perform Zero First");
                }
                else if (!double.TryParse(txtInterval50.Text, out double interval50) || interval50 * 400.0 > ushort.MaxValue)
                {
                    HappyNoise(false);
                    MessageBox.Show("Please enter calibration interval", "Enter Calibration Interval");
                }   
                else
                {
                    string[] names = null;
                    calResultFileName = string.Empty;
                    // The result goes to the storage card root if a card named "Storage Card" is
                    // listed, otherwise to \File Store. The file name is the serial number: serial
                    // 1234 gives \Storage Card\1234.csv.
                    names = OpenNETCF.IO.StorageCard.GetStorageCardNames();
                    int i = 0;
                    for (; i < names.Length; i++)
                    {
                        if (names[i] == "Storage Card")
                            break;
                    }
                    if (i == names.Length)
                        calResultFileName = "\\File Store";
                    else
                        calResultFileName = "\\Storage Card";
                    
                    calResultFileName += @"\";
                    calResultFileName = calResultFileName + frmInfo.strSN + ".csv";

                    DialogResult res;

                    try
                    {
                        // An existing result is kept unless the user answers Yes. No, the default
                        // button, aborts before anything is measured.
                        if (File.Exists(calResultFileName))
                        {
                            res = MessageBox.Show("Calibration data file already exists.\r\nDo you want to overwrite it?", "Warning",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                            if (res == DialogResult.No)
                                return;

                            File.Delete(calResultFileName);
                        }
                        // Creates the file holding only a line break, so a file access problem
                        // shows up now, before any beam time is spent; saveToFile later replaces
                        // the content.
                        StreamWriter sw = new StreamWriter(new FileStream(calResultFileName, FileMode.Create));
                        sw.Write("\r\n");
                        sw.Close();
                    }
                    catch (IOException ioE)
                    {
                        HappyNoise(false);
                        MessageBox.Show(ioE.Message + ": Calibration result file.\r\nFix problem then try again.", "File Access Error");
                        return;
                    }

                    // In the wait state the frames collected only test whether the beam reading is
                    // inside limits.
                    m_CalibrationState = StateWait;

                    MessageBox.Show("Please turn beam on.");

                    // Converting again is fine because the same text already passed TryParse and
                    // the range check, so the ushort cast below cannot overflow.
                    FrameRates[1] = (int)(Convert.ToDouble(txtInterval50.Text) * 400.0);
                    m_Series = 0;
                    // Trial frames go into the same data set as calibration; it is cleared again
                    // before the real collection starts.
                    m_Manager.m_CalData.Clear();
                    
                    m_detector.StartTrigger = ObteLix.Detector.Trigger.Manual;
                    m_detector.StopTrigger = ObteLix.Detector.Trigger.Manual;
                    // detector_OnData receives frames for both the wait and the calibration phase,
                    // and each completion branch removes it again.
                    m_detector.NewData += new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                    m_detector.SetRange(4, (ushort)FrameRates[1], 0);
                    m_detector.StartMeasurement();

                    btnZero.Enabled = false;
                    working = true;
                    errorStop = false;

                    // The wait window gets its own thread and message loop, so the UI thread stays
                    // free to receive frames and completions.
                    Thread Th = new Thread(new ThreadStart(StartWait));
                    Th.Priority = ThreadPriority.AboveNormal;
                    Th.Start();
                }
            }
            else if (m_CalibrationState == StateCalibration) 
            {
                // This branch is reached from detector_OnMeasurementComplete once the wait phase
                // accepts the beam. Stored chamber coefficients are reset to defaults first and
                // are replaced only if the run reaches saveCoefficients.
                InitializeRegistry();
                // An empty temperature or pressure leaves the manager's previous value. Non-empty
                // text must parse, or Convert throws.
                if (frmInfo.strTemperature != "")                  
                    m_Manager.Temperature = Convert.ToDouble(frmInfo.strTemperature);
                    
                if (frmInfo.strPressure != "")                     
                    
                   m_Manager.Pressure = Convert.ToDouble(frmInfo.strPressure);
                    
                // m_Series restarts at 0, so the wait-phase attempt count does not carry over.
                m_Series = 0;
                m_Manager.m_CalData.Clear();

                m_detector.StartTrigger = ObteLix.Detector.Trigger.Manual;
                m_detector.StopTrigger = ObteLix.Detector.Trigger.Manual;
                m_detector.NewData += new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                m_detector.SetRange(4, (ushort)FrameRates[1], 0);
                m_detector.StartMeasurement();

                btnZero.Enabled = false;
                working = true;
                errorStop = false;		                
            }
        }						

        /// <summary>
        /// Runs on the thread started by btnCalibrate_Click; Application.Run returns when the wait
        /// window closes.
        /// </summary>
        public static void StartWait()
        {
            fwm = new frmWaitMin();            
            
            Application.Run(fwm);
        }

        
        /// <summary>
        /// Creates the Calibration key under LocalMachine and writes A=0, B=1, C=0 to each of the
        /// subkeys Chamber0 to Chamber9, overwriting earlier coefficients.
        /// </summary>
        private void InitializeRegistry()                   
        {	
            parentkey = OpenNETCF.Win32.Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			int i = 0;            
            RegistryKey subkey;            
			for(;i<10;i++)			
			{	
				subkey = parentkey.CreateSubKey("Chamber"+i.ToString());				                
			    subkey.SetValue("A", 0);
				subkey.SetValue("B", 1);
				subkey.SetValue("C", 0);
                subkey.Close();                 

            }
            parentkey.Close();             
        }

        /// <summary>
        /// Stores the date, operator, conditions, serial number, the per-chamber coefficients and
        /// the source details under ObteLix\Calibration. The date and serial number are also
        /// copied to SystemSettings.
        /// </summary>
        private void saveCoefficients()
        {
            string path = string.Empty;            
            try
            {
                // Numbers are stored as strings from ToString, so their format follows the current
                // culture.
                parentkey = OpenNETCF.Win32.Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
                parentkey.SetValue("CalDate", frmInfo.strCalDate);
                SystemSettings.FactoryCalDate = frmInfo.strCalDate;
                
                parentkey.SetValue("Calibrator", frmInfo.strCalibrator);
                parentkey.SetValue("Temperature", m_Manager.Temperature.ToString());
                parentkey.SetValue("Pressure", m_Manager.Pressure.ToString());
                parentkey.SetValue("Model", "7600");
                parentkey.SetValue("Serial Number", frmInfo.strSN);
                SystemSettings.SerialNumber = frmInfo.strSN;
                RegistryKey subkey;                
                // Indexes 0 to 9 of the coefficient arrays go to Chamber0 to Chamber9, the same
                // keys that InitializeRegistry reset.
                for (int i = 0; i < 10; i++)
                {
                    subkey = parentkey.CreateSubKey("Chamber" + i.ToString());
                    subkey.SetValue("A", m_Manager.CoefficientA[i].ToString());
                    subkey.SetValue("B", m_Manager.CoefficientB[i].ToString());
                    subkey.SetValue("C", m_Manager.CoefficientC[i].ToString());
                    subkey.Close();                    
                }
                // In the Source subkey, Source0 to Source3 hold name, serial number, decay and
                // calibration date, and SourceData0 to SourceData9 hold the ten rates at
                // calibration.
                subkey = parentkey.CreateSubKey("Source");
                subkey.SetValue("Source0", m_Manager.m_SourceDetails.Name);
                subkey.SetValue("Source1", m_Manager.m_SourceDetails.SerialNumber);
                subkey.SetValue("Source2", m_Manager.m_SourceDetails.Decay.ToString());
                subkey.SetValue("Source3", Convert.ToString(m_Manager.m_SourceDetails.CalDate.ToShortDateString()));
                for (int i = 0; i < 10; i++)
                    subkey.SetValue("SourceData" + i.ToString(), m_Manager.m_SourceDetails.RateAtCal[i].ToString());
                
                subkey.Close();                

                parentkey.Close();                
            }
            catch (ObjectDisposedException oberr)
            {
                parentkey.Close();
                HappyNoise(false);
                MessageBox.Show(oberr.Message, "Restart Application");
            }
        }

        /// <summary>
        /// Builds the whole CSV in memory and writes it in one go, replacing the placeholder file.
        /// The layout is a source line (name, serial, date, decay, ten rates), a Calibration Table
        /// line, rows a, b and c with ten coefficients each, then one labelled line each for date,
        /// calibrator, temperature, pressure, model and serial number.
        /// </summary>
        private void saveToFile()
        {
            string writedata = string.Empty;
            string firstline = "Calibration Table,";
            // Padding of thirteen commas plus a line break that ends the header and label lines.
            string secondline = ",,,,,,,,,,,,,\r\n";
            string[] str = { "a,", "b,", "c," };
            string caldate = "CalDate,";
            string calibrator = "Calibrator,";
            string temperature = "Temperature,";
            string pressure = "Pressure,";
            string model = "Model,7600";
            string serialnumber = "Serial Number,";

            writedata = m_Manager.m_SourceDetails.Name + "," + m_Manager.m_SourceDetails.SerialNumber + "," + m_Manager.m_SourceDetails.CalDate.ToShortDateString() + "," +
                m_Manager.m_SourceDetails.Decay + ",";
            for (int i = 0; i < 10; i++)
                writedata += m_Manager.m_SourceDetails.RateAtCal[i].ToString() + ",";
            writedata += "\r\n";
            writedata += firstline;
            writedata += secondline;
            for (int j = 0; j < 3; j++)
            {
                writedata += str[j];
                for (int k = 0; k < 10; k++)
                {	
                    if (j == 0)                    
						writedata += m_Manager.CoefficientA[k].ToString();	
                    else if (j == 1)
						writedata += m_Manager.CoefficientB[k].ToString();
                    else
						writedata += m_Manager.CoefficientC[k].ToString();	
                  
                    writedata += ",";
                }
                // Each coefficient row is ten values, each followed by a comma, then three empty
                // cells, for example a,v0,...,v9,,,, per row.
                writedata += ",,,\r\n";
            }
            writedata += caldate + frmInfo.strCalDate + secondline;
            writedata += calibrator + frmInfo.strCalibrator + secondline;
            writedata += temperature + m_Manager.Temperature.ToString() + secondline;
            writedata += pressure + m_Manager.Pressure.ToString() + secondline;
            writedata += model + secondline;
            writedata += serialnumber + frmInfo.strSN + secondline;

            try
            {
                StreamWriter sw = new StreamWriter(new FileStream(calResultFileName, FileMode.Create));
                sw.Write(writedata);
                sw.Close();
            }
            catch (IOException ioE)
            {
                HappyNoise(false);
                MessageBox.Show(ioE.Message + ": Cannot access file.\r\nPlease fix file problem then try again.", "File Access Error");
            }
        }

        /// <summary>
        /// Called on the detector's thread. Invoke waits for OnData to finish on the UI thread, so
        /// m_data is consumed before this callback can deliver another frame.
        /// </summary>
        private void detector_OnData(object sender, ObteLix.Detector.replyData data)
        {
            m_data = data;
            this.Invoke(new EventHandler(this.OnData));
        }

        /// <summary>
        /// Frame handler for both the wait and the calibration phase. Five frames end each
        /// measurement: StopMeasurement is called, and the completion event drives the next step.
        /// </summary>
        private void OnData(Object sender, EventArgs e)
        {
            int threadId = Thread.CurrentThread.GetHashCode();

            // In the wait phase frames are only collected; the range check on their average
            // happens on completion.
            if (m_CalibrationState == StateWait)
            {                             
                m_Manager.m_CalData.Add(m_data);
                if (m_Manager.m_CalData.Count >= 5)
                    m_detector.StopMeasurement();
            }
            else
            {
                // The count is printed before the frame is added, so it runs from 0 to 4.
                WriteStatus("Calibration data frame count:  " + m_Manager.m_CalData.Count.ToString());
                m_Manager.m_CalData.Add(m_data);
                if (m_Manager.m_CalData.Count >= 5)
                {
                    m_detector.StopMeasurement();

                    // Five checks run in turn, and each fills InvalidString when the data fail.
                    // The dialog defaults to No, which goes on to the next check; Yes stops the
                    // run and re-enables Zero.
                    m_Manager.m_CalData.SerialUncertaintyValidate(0, false);
                    if (m_Manager.m_CalData.InvalidString.Length != 0)
                    {
                        HappyNoise(false);
                        if (MessageBox.Show(m_Manager.m_CalData.InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            // errorStop tells detector_OnMeasurementComplete to only unsubscribe
                            // and reset the state instead of computing coefficients.
                            working = false;
                            errorStop = true;

                            btnZero.Enabled = true;

                            WriteStatus("Stopped");
                            return;
                        }
                    }

                    m_Manager.m_CalData.SeriesAverageValidate(0, false);
                    if (m_Manager.m_CalData.InvalidString.Length != 0)
                    {
                        HappyNoise(false);
                        if (MessageBox.Show(m_Manager.m_CalData.InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            working = false;
                            errorStop = true;

                            btnZero.Enabled = true;

                            WriteStatus("Stopped");
                            return;
                        }
                    }

                    m_Manager.m_CalData.SeriesStdevValidate(0, false);
                    if (m_Manager.m_CalData.InvalidString.Length != 0)
                    {
                        HappyNoise(false);
                        if (MessageBox.Show(m_Manager.m_CalData.InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            working = false;
                            errorStop = true;

                            btnZero.Enabled = true;

                            WriteStatus("Stopped");
                            return;
                        }
                    }

                    m_Manager.m_CalData.SerialMaxValidate(0, false);
                    if (m_Manager.m_CalData.InvalidString.Length != 0)
                    {
                        HappyNoise(false);
                        if (MessageBox.Show(m_Manager.m_CalData.InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            working = false;
                            errorStop = true;

                            btnZero.Enabled = true;

                            WriteStatus("Stopped");
                            return;
                        }
                    }

                    m_Manager.m_CalData.SerialMinValidate(0, false);
                    if (m_Manager.m_CalData.InvalidString.Length != 0)
                    {
                        HappyNoise(false);
                        if (MessageBox.Show(m_Manager.m_CalData.InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            working = false;
                            errorStop = true;

                            btnZero.Enabled = true;

                            WriteStatus("Stopped");
                            return;
                        }
                    }

                    // Per-channel summary of all ten channels written to the status box.
                    for (int i = 0; i < 10; i++)
                        WriteStatus("Channel " + i.ToString() + ": " + m_Manager.m_CalData.Average(i).ToString());
                    
                    WriteStatus("Max : " + m_Manager.m_CalData.seriesMax.ToString());
                    WriteStatus("Min : " + m_Manager.m_CalData.seriesMin.ToString());
                    WriteStatus("AverageTicks : " + m_Manager.m_CalData.AverageTicks.ToString());

                    for (int i1 = 0; i1 < 10; i1++)
                        WriteStatus("StDev Channel " + i1.ToString() + ": " + m_Manager.m_CalData.GetStandardDeviation(i1).ToString("F4"));
                   
                    for (int j1 = 0; j1 < 10; j1++)
                        WriteStatus("Uncertainty Channel " + j1.ToString() + ": " + m_Manager.m_CalData.Uncertainty(j1).ToString("F4"));

                    WriteStatus("Done taking data");
                    // A new zero is required before the next calibration.
                    zeroDone = false;
                }
            }
        }

        /// <summary>
        /// Zero-phase counterpart of detector_OnData: it stores the frame and invokes OnZeroData
        /// through the status box.
        /// </summary>
        private void detector_NewData(object sender, ObteLix.Detector.replyData data)       
        {            
            int threadId = Thread.CurrentThread.GetHashCode();
            m_data = data;
            txtStatus.Invoke(new EventHandler(OnZeroData));
        }
       
        /// <summary>
        /// Adds each zero frame to the series selected by m_Series. At five frames it stops the
        /// measurement, runs the same five checks as calibration with the series index and true,
        /// and prints statistics. Yes to any check's dialog stops zeroing and re-enables Calibrate.
        /// </summary>
        private void OnZeroData(object sender, EventArgs e)
        {			                        
            int threadId = Thread.CurrentThread.GetHashCode();
            if(m_data.ADCData[2] > 100)
            {
            }
            // The count is shown before the add, so it runs from 0 to 4.
            WriteStatus("Series: " + m_Series.ToString() + "  Frame count:  " + m_Manager.m_ZeroData[m_Series].Count.ToString());
            m_Manager.m_ZeroData[m_Series].Add(m_data);
			if(m_Manager.m_ZeroData[m_Series].Count >= 5)
			{
				m_detector.StopMeasurement();

                m_Manager.m_ZeroData[m_Series].SerialUncertaintyValidate(m_Series, true);
                if (m_Manager.m_ZeroData[m_Series].InvalidString.Length != 0)
                {
                    HappyNoise(false);
                    if (MessageBox.Show(m_Manager.m_ZeroData[m_Series].InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        zeroDone = false;
                        working = false;
                        errorStop = true;

                        btnCalibrate.Enabled = true;

                        WriteStatus("Stopped");
                        return;
                    }
                }

                m_Manager.m_ZeroData[m_Series].SeriesAverageValidate(m_Series, true);
                if (m_Manager.m_ZeroData[m_Series].InvalidString.Length != 0)
                {
                    HappyNoise(false);
                    if (MessageBox.Show(m_Manager.m_ZeroData[m_Series].InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        zeroDone = false;
                        working = false;
                        errorStop = true;

                        btnCalibrate.Enabled = true;

                        WriteStatus("Stopped");
                        return;
                    }
                }

                m_Manager.m_ZeroData[m_Series].SeriesStdevValidate(m_Series, true);
                if (m_Manager.m_ZeroData[m_Series].InvalidString.Length != 0)
                {
                    HappyNoise(false);
                    if (MessageBox.Show(m_Manager.m_ZeroData[m_Series].InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        zeroDone = false;
                        working = false;
                        errorStop = true;

                        btnCalibrate.Enabled = true;

                        WriteStatus("Stopped");
                        return;
                    }
                }

                m_Manager.m_ZeroData[m_Series].SerialMaxValidate(m_Series, true);
                if (m_Manager.m_ZeroData[m_Series].InvalidString.Length != 0)
                {
                    HappyNoise(false);
                    if (MessageBox.Show(m_Manager.m_ZeroData[m_Series].InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        zeroDone = false;
                        working = false;
                        errorStop = true;

                        btnCalibrate.Enabled = true;

                        WriteStatus("Stopped");
                        return;
                    }
                }

                m_Manager.m_ZeroData[m_Series].SerialMinValidate(m_Series, true);
                if (m_Manager.m_ZeroData[m_Series].InvalidString.Length != 0)
                {
                    HappyNoise(false);
                    if (MessageBox.Show(m_Manager.m_ZeroData[m_Series].InvalidString, "Stop Calibration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        zeroDone = false;
                        working = false;
                        errorStop = true;

                        btnCalibrate.Enabled = true;

                        WriteStatus("Stopped");
                        return;
                    }
                }

                for (int i = 0; i < 10; i++)
                    WriteStatus("Channel " + i.ToString() + ": " + m_Manager.m_ZeroData[m_Series].Average(i).ToString());
                WriteStatus("Max : " + m_Manager.m_ZeroData[m_Series].seriesMax.ToString());
                WriteStatus("Min : " + m_Manager.m_ZeroData[m_Series].seriesMin.ToString());
                WriteStatus("AverageTicks : " + m_Manager.m_ZeroData[m_Series].AverageTicks.ToString());
                
                for (int i1 = 0; i1 < 10; i1++)
                    WriteStatus("StDev Channel " + i1.ToString() + ": " + m_Manager.m_ZeroData[m_Series].GetStandardDeviation(i1).ToString("F4"));
                
                for (int j1 = 0; j1 < 10; j1++)
                    WriteStatus("Uncertainty Channel " + j1.ToString() + ": " + m_Manager.m_ZeroData[m_Series].Uncertainty(j1).ToString("F4"));


                // m_Series is still 1 here for the second series, because the completion handler
                // increments it afterwards.
                if (m_Series == 1)
                    WriteStatus("Done Zeroing");
            }
        }

        /// <summary>
        /// Starts zeroing: both zero series are cleared, frames go to detector_NewData, and the
        /// first series runs with setting 400. The completion handler then runs series 1 with
        /// setting 4000 and sets zeroDone once it ends.
        /// </summary>
        private void btnZero_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("Please make sure beam is off.");
            checkStatus();

            if ((!HVOn) || (!commOK))
                return;

            if (!calFileLoaded)            
            {
                HappyNoise(false);
                MessageBox.Show("Please load Source calibration file first.", "Load Calibration File");
            }
            else
            {
                // Resetting the state makes completions take the zero branch, even after a
                // calibration run left another state.
                m_CalibrationState = StateZero;
                zeroDone = false;
                working = true;
                errorStop = false;
                m_Manager.m_ZeroData[0].Clear();
                m_Manager.m_ZeroData[1].Clear();

                m_detector.StartTrigger = ObteLix.Detector.Trigger.Manual;
                m_detector.StopTrigger = ObteLix.Detector.Trigger.Manual;
                m_detector.NewData += new ObteLix.Detector.DetectorBase.DataArrived(detector_NewData);
                m_detector.SetRange(4, 400, 0);
                m_Series = 0;
                m_detector.StartMeasurement();
                // Calibrate stays disabled until zeroing completes or is stopped.
                btnCalibrate.Enabled = false;
            }
		}

        /// <summary>
        /// Appends text to the status box by sending it as keystrokes to the box's window handle,
        /// then a carriage return to start a new line. A \r inside newString also breaks the line,
        /// as the source summary in btnOpen_Click relies on.
        /// </summary>
        private void WriteStatus(string newString)
        {
            IntPtr hWnd = WinAPI.GetHWnd(txtStatus);
            Core.SendKeyboardString(newString, Core.KeyStateFlags.None, hWnd);
            Core.SendKeyboardString("\r", Core.KeyStateFlags.None, hWnd);
        }

        /// <summary>
        /// Picks the source calibration file and hands its path to the manager. calFileLoaded is
        /// cleared first, so a cancelled dialog leaves Zero and Calibrate blocked.
        /// </summary>
        private void btnOpen_Click(object sender, System.EventArgs e)
		{
            calFileLoaded = false;
            string saveFileName;
            SaveAsDlg dlg = new SaveAsDlg();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            // The path is rebuilt from the directory of the dialog's full path plus its FileName.
            saveFileName = System.IO.Path.GetDirectoryName(dlg.FullPath) + "\\" + dlg.FileName;
            calFileLoaded = true;
            m_Manager.Init(saveFileName);

            // The flag is internal static and is read again after Init rather than assumed.
            if (calFileLoaded)
            {
                WriteStatus("Source Name: " + m_Manager.m_SourceDetails.Name + "\rSource Cal. Date: " +
                    m_Manager.m_SourceDetails.CalDate.ToShortDateString() + "\r\n");
            }
		}

		/// <summary>
		/// Exit is refused while working is set, so a running measurement must be stopped first.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
            if (working)
                MessageBox.Show("Stop taking data then quit calibration.");
            else
            {
                if (MessageBox.Show("Quit calibration?", "Quit Application",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    Close();
            }
		}

		/// <summary>
		/// Stops any active measurement, re-enables both buttons and sets errorStop. The completion
		/// handler then removes the frame handler, and in the wait phase it also closes the wait
		/// window.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
            if (working)
            {
                if (MessageBox.Show("Stop?", "Stop", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    m_detector.StopMeasurement();

                    if (!btnCalibrate.Enabled)
                        btnCalibrate.Enabled = true;

                    if (!btnZero.Enabled)
                        btnZero.Enabled = true;

                    working = false;
                    errorStop = true;

                    WriteStatus("Stopped");
                }    
            }			
		}

        /// <summary>
        /// Turns HV on, then asks the detector for status. A null reply means no communication and
        /// also forces HVOn to false; otherwise HVOn follows the reply. Each failure is written to
        /// the status box and shown in a message.
        /// </summary>
        private void checkStatus()
        {			
            m_detector.SetHV(true);   
                       
            rStatus = null;
            if ((rStatus = m_detector.GetStatus()) != null)
            {
                WriteStatus("Communication OK");
                commOK = true;
            }
            else
            {
                WriteStatus("Communication has problem");                
                MessageBox.Show("Communication has problem.\r\nExit calibration, fix the problem then try again.", "Communication Problem");
                commOK = false;
            }

            if (rStatus == null)
                HVOn = false;
            else if (rStatus.HVOn)
            {
                WriteStatus("HV on");
                HVOn = true;
            }
            else
            {
                WriteStatus("HV off");
                MessageBox.Show("HV is off.\r\nExit calibration, fix the problem then try again.", "HV Off");
                HVOn = false;
            }
        }

        /// <summary>
        /// Same checks as checkStatus, but it only shows a message and sets startError without
        /// writing to the status box; Load acts on the flag.
        /// </summary>
        private void checkStartStatus()
        {
            m_detector.SetHV(true);
            
            rStatus = null;
            if ((rStatus = m_detector.GetStatus()) == null)
            {                
                MessageBox.Show("Communication has problem.\r\nFix the problem then try again.", "Communication Problem");
                startError = true;
            }
            else if(!rStatus.HVOn)
            {
                MessageBox.Show("HV is off.\r\nFix the problem then try again.", "HV Off");
                startError = true;
            }
        }
		private void frmCalibration_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            m_detector.Disconnect();
		}

        /// <summary>
        /// Plays Happy.WAV or Unhappy.WAV from the executable's directory. PlaySync blocks the
        /// calling thread, which here is the UI thread, until the sound ends.
        /// </summary>
        internal static void HappyNoise(bool happy)
        {
            string filepath;
            SoundPlayer sp = new SoundPlayer();
            filepath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            if (happy)
                filepath += "\\Happy.WAV";
            else
                filepath += "\\Unhappy.WAV";

            sp.SoundLocation = filepath;            
            sp.PlaySync();            
        }

        /// <summary>
        /// Runs on the detector's thread and hands the completion on to the UI thread.
        /// </summary>
        private void detector_MeasurementComplete()
        {
            this.Invoke(new MethodInvoker(detector_OnMeasurementComplete));
        }

        /// <summary>
        /// Drives each phase after a measurement stops. m_Series is incremented first, so it counts
        /// completed measurements in the current phase.
        /// </summary>
        private void detector_OnMeasurementComplete()        
        {                                      
            m_Series++;
            if (m_CalibrationState == StateZero)
            {
                // In the zero phase a user stop only unsubscribes. After series 0 the second
                // series starts with setting 4000, and after series 1 zeroing is finished.
                if (errorStop)
                {
                    errorStop = false;
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_NewData);
                }
                else if (m_Series == 1)
                {
                    m_detector.SetRange(4, 4000, 0);
                    m_detector.StartMeasurement();
                }
                else if (m_Series == 2)
                {
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_NewData);
                    zeroDone = true;
                    working = false;
                    btnCalibrate.Enabled = true;
                    HappyNoise(true); 
                }
            }
            else if (m_CalibrationState == StateCalibration)
            {
                // In the calibration phase a user stop only removes the handler. Otherwise the
                // manager validates the data, recalculates the coefficients and checks the
                // factors.
                if (errorStop)
                {
                    errorStop = false;
                    m_CalibrationState = StateZero;
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                }
                else
                {
                    WriteStatus("Done taking data");
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                    working = false;
                    btnZero.Enabled = true;
                    m_CalibrationState = StateZero;

                    // A true result lets the run proceed, and InvalidString is written in both
                    // cases.
                    if (m_Manager.Validate())
                    {
                        WriteStatus(m_Manager.InvalidString);

                        m_Manager.OnReCalc();

                        m_Manager.CalFactorValidate();
                        // Out-of-range factors bring up frmError. Cancel returns without saving,
                        // leaving the defaults from InitializeRegistry; otherwise both saves run
                        // without the success message.
                        if (m_Manager.InvalidString.Length != 0)
                        {
                            HappyNoise(false);
                            frmError error = new frmError(m_Manager.InvalidString);
                            error.ShowDialog();
                            if (error.DialogResult == DialogResult.Cancel)
                            {
                                error.Close();
                                return;
                            }
                            else
                            {
                                error.Close();
                                saveCoefficients();
                                saveToFile();
                            }
                        }
                        else
                        {
                            saveCoefficients();
                            saveToFile();
                            MessageBox.Show("Calibration has been successfully completed.");                        
                        }                        
                        // The success sound plays on both saving paths.
                        HappyNoise(true);
                    }
                    else
                        WriteStatus(m_Manager.InvalidString);                    
                }
            }
            else if (m_CalibrationState == StateWait)
            {
                // A user stop closes the wait window and returns to StateZero.
                if (errorStop)
                {
                    errorStop = false;
                    m_CalibrationState = StateZero;
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                    fwm.Invoke(new EventHandler(fwm.EndWait));
                }
                else if ((m_Manager.m_CalData.seriesAverage >= m_Manager.m_CalData.dataMin[1, 1]) &&
                    (m_Manager.m_CalData.seriesAverage <= m_Manager.m_CalData.dataMax[1, 1]))  
                {
                    m_CalibrationState = StateCalibration;
                    m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                    fwm.Invoke(new EventHandler(fwm.EndWait));
                    this.Invoke(new EventHandler(this.btnCalibrate_Click));
                }
                else if(m_Series == 2)
                {
                    // The wait window is closed first, and DoEvents lets pending messages run
                    // before the dialog.
                    fwm.Invoke(new EventHandler(fwm.EndWait));
                    Application.DoEvents();
                
                    if (MessageBox.Show("Two attempts (" + saveAverage.ToString("F4") + ", " + m_Manager.m_CalData.seriesAverage.ToString("F4") +
                        ") are out of limits (" + m_Manager.m_CalData.dataMin[1, 1].ToString("F4") + ", " + m_Manager.m_CalData.dataMax[1, 1].ToString("F4") + ").\r\n" +
                        "Stop calibration?", "Attempts Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                        working = false;
                        btnZero.Enabled = true;
                        m_CalibrationState = StateZero;
                        WriteStatus("Stopped");
                    }
                    else
                    {
                        // No continues into calibration even though the limits were missed.
                        m_CalibrationState = StateCalibration;
                        m_detector.NewData -= new ObteLix.Detector.DetectorBase.DataArrived(detector_OnData);
                        this.Invoke(new EventHandler(this.btnCalibrate_Click));
                    }
                }
                else
                {
                    // First out-of-range attempt: its average is kept for the later message, and a
                    // fresh trial starts on cleared data, still in StateWait.
                    saveAverage = m_Manager.m_CalData.seriesAverage;
                    m_Manager.m_CalData.Clear();
                    m_detector.StartMeasurement();
                }
            }
        } 
    }
}
