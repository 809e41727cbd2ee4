/*
 * Displays a Windows CE device's software and hardware version details in a fixed, screen-centred
 * form. The form has two side-by-side labels: captions on the left and values on the right. On
 * load it opens a detector on COM2 to read the firmware version, then releases it. It also reads
 * file versions of four executables, splits the OS version string, and takes the platform version,
 * serial number and calibration date from SystemSettings.
 */
using System;
using System.Windows.Forms;
using ObteLix.Detector;
using ObteLix.Util;
using OpenNETCF.Diagnostics;
using System.Diagnostics;
using System.IO;

namespace ObteLix
{
	/// <summary>
	/// Summary description for frmUnitInfo.
	/// </summary>
	public class frmUnitInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Lives only within frmUnitInfo_Load, where it is created, used and disposed.
		/// </summary>
		private ObteLix.Detector.DetectorBase myDetector;
        
		public frmUnitInfo()
		{

			InitializeComponent();
            
            System.Drawing.Rectangle workingArea = new System.Drawing.Rectangle();
            // Centres the form in the primary screen's working area; for example, a 240-pixel-wide
            // working area and a 240-wide form give Left 0.
            workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            //top
            this.Top = (workingArea.Height - this.Height) / 2;
            //left
            this.Left = (workingArea.Width - this.Width) / 2;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            label1.Size = new System.Drawing.Size(200, 176);
            label1.Validating += new System.ComponentModel.CancelEventHandler(this.label1_Validating);
            label1.Validated += new System.EventHandler(this.label1_Validated);
            // 
            // label2
            // 
            label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            label2.Location = new System.Drawing.Point(200, 0);
            label2.Size = new System.Drawing.Size(96, 184);
            // 
            // frmUnitInfo
            // 
            this.ClientSize = new System.Drawing.Size(298, 176);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Unit Information";
            this.Load += new System.EventHandler(this.frmUnitInfo_Load);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new frmUnitInfo());
		}

		private void frmUnitInfo_Load(object sender, System.EventArgs e)
		{
            string FWVersion = string.Empty;
            string osVersion = string.Empty;
            string platformVersion = string.Empty;

			// The detector must be connected before GetVersion and is disconnected and disposed
			// before the file-version reads below.
			myDetector = DetectorFactory.getDetector( SystemSettings.DetectorType );
			myDetector.PortName = "COM2:";	//this is COM2
			myDetector.Connect();

			replyVersion vr = new replyVersion();
			vr = myDetector.GetVersion();
			if (vr != null)
			{
				// The two minor parts are joined without a separator, so Major 2, Minor1 1, Minor2
				// 3 shows as "2.13".
				FWVersion =  vr.Major.ToString() + "." + vr.Minor1.ToString() +  vr.Minor2.ToString(); 
			}
			else
			{
				// Shown when the detector gives no version reply.
				FWVersion =  "NONE"; 
			}
			myDetector.Disconnect();
			myDetector.Dispose();

			//FileVersionInfo
			OpenNETCF.Diagnostics.FileVersionInfo FVI1 = 
				OpenNETCF.Diagnostics.FileVersionInfo.GetVersionInfo("\\File Store\\7600\\DataAnalysisApp.exe");
			OpenNETCF.Diagnostics.FileVersionInfo FVI2 = 
				OpenNETCF.Diagnostics.FileVersionInfo.GetVersionInfo("\\File Store\\7600\\ProcedureDefinitionApp.exe");
			OpenNETCF.Diagnostics.FileVersionInfo FVI3 = 
				OpenNETCF.Diagnostics.FileVersionInfo.GetVersionInfo("\\File Store\\7600\\ProcedureMeasure.exe");
			OpenNETCF.Diagnostics.FileVersionInfo FVI4 = 
				OpenNETCF.Diagnostics.FileVersionInfo.GetVersionInfo("\\File Store\\7600\\QuickMeasure.exe");

            osVersion = System.Environment.OSVersion.ToString();
			// For a string such as "Microsoft Windows CE 5.0.1400", n points at "CE".
			int n = osVersion.IndexOf("CE");
			// Skipping "CE" and the following space leaves "5.0.1400" as the platform text.
			platformVersion = osVersion.Substring( n + 3 );
			// Keeps everything up to and including "CE", giving "Microsoft Windows CE".
			osVersion = osVersion.Substring( 0, n + 2 );

			this.label1.Text =
				"\r\n" + 
				"  OS Version " + osVersion + "\r\n" +
				"  Compact Framework Version" + "\r\n" +
				"  Platform Version" + "\r\n" +
				"  Analyze Data Version" + "\r\n" +
				"  Define Exposure Version" + "\r\n" + 
				"  Measure Version" + "\r\n" + 
				"  Quick Measure Version" + "\r\n" + 
				"  Firmware Version " + "\r\n" +
				"  Serial Number" + "\r\n" +
				"  Factory Calibration Date";
                // Each value line must stay in the same order as the captions in label1, and both
                // begin with "\r\n", so each value lines up beside its caption.
                this.label2.Text =
                "\r\n" + platformVersion +
                "\r\n" + System.Environment.Version.ToString() +
                "\r\n" + SystemSettings.PlatformVersion +
                "\r\n" + FVI1.FileMajorPart.ToString() + "." + FVI1.FileMinorPart.ToString() + "." + FVI1.FileBuildPart.ToString() +
                "\r\n" + FVI2.FileMajorPart.ToString() + "." + FVI2.FileMinorPart.ToString() + "." + FVI2.FileBuildPart.ToString() +
                "\r\n" + FVI3.FileMajorPart.ToString() + "." + FVI3.FileMinorPart.ToString() + "." + FVI3.FileBuildPart.ToString() +
                "\r\n" + FVI4.FileMajorPart.ToString() + "." + FVI4.FileMinorPart.ToString() + "." + FVI4.FileBuildPart.ToString() +
                "\r\n" + FWVersion +
                "\r\n" + SystemSettings.SerialNumber +
                "\r\n" + SystemSettings.FactoryCalDate;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void label1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void label1_Validated(object sender, System.EventArgs e)
		{
		}
	}
}
