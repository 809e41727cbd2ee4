/*
 * Runs a maintenance window for a SQL Server Compact database file, with tabs that create, move
 * and compact the file whose path is held in SystemSettings.DatabaseFile. Each tab switch copies
 * that setting into all three path boxes. Create and move write a new path back to the setting,
 * and compact rewrites the file in place. Database creation runs on the UI thread while a second
 * thread runs its own message loop for the frmWait animation, with the static wait field shared
 * between them. When creation returns, the UI thread closes that form through Invoke.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using ObteLix.GuiServices;
using ObteLix.Util;

namespace DatabaseManager
{
    public class Form1 : System.Windows.Forms.Form
	{
        #region Native
        public enum HKEY : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003,
            HKEY_PERFORMANCE_DATA = 0x80000004,
            HKEY_PERFORMANCE_TEXT = 0x80000050,
            HKEY_PERFORMANCE_NLSTEXT = 0x80000060,
            HKEY_CURRENT_CONFIG = 0x80000005,
        }

        [DllImport("coredll.dll")]
        public static extern int RegFlushKey(IntPtr hKey);
        #endregion

        private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TextBox txtDatabaseFile;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnCreateDatabase;
		private System.Windows.Forms.Button btnCompact;
		private System.Windows.Forms.TextBox txtCompactSource;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnMove;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnMoveBrowse;
		private System.Windows.Forms.Button btnCreateBrowse;
		private System.Windows.Forms.TextBox txtMoveDestination;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
        private IntPtr hkeyHive = new IntPtr(unchecked((int)(uint)HKEY.HKEY_CURRENT_USER));

        /// <summary>
        /// Set on the wait thread by StartWait and read on the UI thread; it stays null until that
        /// thread has built the form.
        /// </summary>
        static frmWait wait = null;

        /// <summary>
        /// Read after DBCreator.CreateObteLixSDF returns; when true, the previous database path is
        /// put back into SystemSettings.
        /// </summary>
        internal static bool createDBError = false;

		public Form1()
		{
			InitializeComponent();
		}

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
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.btnCreateBrowse = new System.Windows.Forms.Button();
			this.txtDatabaseFile = new System.Windows.Forms.TextBox();
            this.btnCreateDatabase = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.btnMove = new System.Windows.Forms.Button();
			this.btnMoveBrowse = new System.Windows.Forms.Button();
			this.txtMoveDestination = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.btnCompact = new System.Windows.Forms.Button();
			this.txtCompactSource = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
            this.btnQuit = new System.Windows.Forms.Button();
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(320, 192);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.btnCreateBrowse);
			this.tabPage1.Controls.Add(this.txtDatabaseFile);
            this.tabPage1.Controls.Add(this.btnCreateDatabase);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Size = new System.Drawing.Size(312, 166);
			this.tabPage1.Text = "Create";
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Size = new System.Drawing.Size(56, 20);
			this.label1.Text = "Database:";
			this.btnCreateBrowse.Location = new System.Drawing.Point(280, 56);
			this.btnCreateBrowse.Size = new System.Drawing.Size(24, 20);
			this.btnCreateBrowse.Text = "...";
			this.btnCreateBrowse.Click += new System.EventHandler(this.btnCreateBrowse_Click);
			this.txtDatabaseFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtDatabaseFile.Location = new System.Drawing.Point(8, 56);
			this.txtDatabaseFile.Size = new System.Drawing.Size(264, 21);
			this.txtDatabaseFile.Text = "";
            this.btnCreateDatabase.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnCreateDatabase.Location = new System.Drawing.Point(160, 112);
            this.btnCreateDatabase.Size = new System.Drawing.Size(112, 20);
            this.btnCreateDatabase.Text = "Create Database";
            this.btnCreateDatabase.Click += new System.EventHandler(this.btnCreateDatabase_Click);
			this.tabPage2.Controls.Add(this.btnMove);
			this.tabPage2.Controls.Add(this.btnMoveBrowse);
			this.tabPage2.Controls.Add(this.txtMoveDestination);
			this.tabPage2.Controls.Add(this.label2);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Size = new System.Drawing.Size(312, 166);
			this.tabPage2.Text = "Move";
			this.btnMove.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnMove.Location = new System.Drawing.Point(200, 113);
			this.btnMove.Text = "Move";
			this.btnMove.Click += new System.EventHandler(this.btnMove_Click);
			this.btnMoveBrowse.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnMoveBrowse.Location = new System.Drawing.Point(280, 57);
			this.btnMoveBrowse.Size = new System.Drawing.Size(24, 20);
			this.btnMoveBrowse.Text = "...";
			this.btnMoveBrowse.Click += new System.EventHandler(this.btnMoveBrowse_Click);
			this.txtMoveDestination.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtMoveDestination.Location = new System.Drawing.Point(8, 57);
			this.txtMoveDestination.Size = new System.Drawing.Size(264, 21);
			this.txtMoveDestination.Text = "";
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(8, 33);
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.Text = "Destination:";
			this.tabPage3.Controls.Add(this.btnCompact);
			this.tabPage3.Controls.Add(this.txtCompactSource);
			this.tabPage3.Controls.Add(this.label3);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Size = new System.Drawing.Size(312, 166);
			this.tabPage3.Text = "Compact";
			this.btnCompact.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCompact.Location = new System.Drawing.Point(200, 113);
			this.btnCompact.Text = "Compact";
			this.btnCompact.Click += new System.EventHandler(this.btnCompact_Click);
			this.txtCompactSource.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtCompactSource.Location = new System.Drawing.Point(8, 58);
			this.txtCompactSource.Size = new System.Drawing.Size(264, 21);
			this.txtCompactSource.Text = "";
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(8, 34);
			this.label3.Size = new System.Drawing.Size(64, 20);
			this.label3.Text = "Database:";
            this.btnQuit.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnQuit.Location = new System.Drawing.Point(268, 2);
            this.btnQuit.Size = new System.Drawing.Size(48, 20);
            this.btnQuit.Text = "Done";
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
			this.ClientSize = new System.Drawing.Size(314, 192);
			this.ControlBox = false;
            this.Controls.Add(this.btnQuit);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Database Manager";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}
		#endregion
		/// <summary>
		/// Entry point: runs the main form's message loop on the startup thread until the form
		/// closes.
		/// </summary>
		static void Main() 
		{
			Application.Run(new Form1());
		}
       
        private void btnCreateBrowse_Click(object sender, EventArgs e)
		{
			SaveAsDlg dlg = new SaveAsDlg();
			if (dlg.ShowDialog() == DialogResult.OK) 
			{
				// Keeps the chosen folder but forces the .sdf extension, so FullPath
				// \Storage\orders.db with FileName orders.db gives \Storage\orders.sdf.
				txtDatabaseFile.Text = Path.Combine(Path.GetDirectoryName(dlg.FullPath),Path.GetFileNameWithoutExtension(dlg.FileName));
				txtDatabaseFile.Text += ".sdf";
			}

		}

		/// <summary>
		/// Creates a new database at the path typed on the Create tab, deleting an existing file
		/// there only after the user confirms.
		/// </summary>
		private void btnCreateDatabase_Click(object sender, EventArgs e)
		{
			string filepath = string.Empty;
			// Create a new database

			filepath = txtDatabaseFile.Text;
			// This would be a standalone program which runs once, prior to executing 
			//  the .NET CF client app. 

			if (File.Exists(filepath))
			{
                DialogResult selection = MessageBox.Show("Database already exists. Do you want to overwrite it?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                // Button2 (No) is the default, and declining returns before anything is deleted.
                if (selection == DialogResult.No) return;
                File.Delete(filepath);
			}

			// The wait form runs on its own thread with its own message loop, so it keeps
			// animating while this thread is busy creating the database.
			Thread thd1 = new Thread(new ThreadStart(StartWait));
			thd1.Priority = ThreadPriority.AboveNormal;
			thd1.Start();
			// Lets this form process pending messages before the long creation call blocks it.
			Application.DoEvents();

			// Create a database 
			string oldFile = SystemSettings.DatabaseFile;
			// The setting is switched to the new path before the creator runs, and it is restored
			// below if createDBError is set.
			SystemSettings.DatabaseFile = filepath;
			DBCreator.CreateObteLixSDF();
			while (wait == null || !wait.IsHandleCreated) Thread.Sleep(50);
			// The loop above waits until the wait thread has built the form and its handle, since
			// Invoke needs a handle. Invoke then runs EndWait on the thread that owns the form,
			// which closes it and ends that thread's Application.Run.
			wait.Invoke(new EventHandler(wait.EndWait));

			// Change the database
			if (createDBError) SystemSettings.DatabaseFile = oldFile;
		}

		/// <summary>
		/// Thread entry for the wait form: publishes it through the static field, then blocks in
		/// its message loop until the form closes.
		/// </summary>
		public static void StartWait()
		{
			wait = new frmWait();
			Application.Run(wait);
		}

		protected override void OnClosing (CancelEventArgs e)
		{
			base.OnClosing (e);
			return;
		}

		/// <summary>
		/// Moves the current database file to the Move tab's path and points SystemSettings at the
		/// new location.
		/// </summary>
		private void btnMove_Click(object sender, EventArgs e)
		{
            string tempCurDatabaseFile = SystemSettings.DatabaseFile;
			string destinationDatabase = txtMoveDestination.Text;

            // Paths are compared as exact strings, so only identical text counts as the same file.
            if (tempCurDatabaseFile == destinationDatabase)
                MessageBox.Show("Destination is same as source.");
            else
            {
                if (MessageBox.Show("Source database will be removed.\r\nContinue?", "Remove", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
					return;

				if (File.Exists(destinationDatabase))
				{
					// Declining the overwrite leaves both files and the setting unchanged.
					if (MessageBox.Show("File Exists. Overwrite?", "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						try
						{
							// If the delete or move throws an IOException, its message is shown
							// and the setting keeps the old path.
							File.Delete(destinationDatabase);
                            File.Move(tempCurDatabaseFile, destinationDatabase);
                            SystemSettings.DatabaseFile = txtMoveDestination.Text;
                            MessageBox.Show("Move completed.");
						}
						catch (IOException ex)
						{
							MessageBox.Show(ex.Message);
						}
					}
				}
				else
				{
					try
					{
                        File.Move(tempCurDatabaseFile, destinationDatabase);
                        SystemSettings.DatabaseFile = txtMoveDestination.Text;
                        MessageBox.Show("Move completed.");
					}
					catch (IOException ex)
					{
						MessageBox.Show(ex.Message);
					}
                }
            }
		}

		/// <summary>
		/// Any tab switch overwrites all three path boxes with the current setting, replacing text
		/// typed on another tab.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			txtDatabaseFile.Text = SystemSettings.DatabaseFile;
			txtMoveDestination.Text = SystemSettings.DatabaseFile;
			txtCompactSource.Text = SystemSettings.DatabaseFile;
		}

		private void btnMoveBrowse_Click(object sender, EventArgs e)
		{
			SaveAsDlg dlg = new SaveAsDlg();
			if (dlg.ShowDialog() == DialogResult.OK) 
			{
				txtMoveDestination.Text = Path.Combine(Path.GetDirectoryName(dlg.FullPath),Path.GetFileNameWithoutExtension(dlg.FileName));
				txtMoveDestination.Text += ".sdf";
			}
		}
        private void btnQuit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
		private void btnCompactSourceBrowse_Click(object sender, EventArgs e)
		{
			SaveAsDlg dlg = new SaveAsDlg();
			if (dlg.ShowDialog() == DialogResult.OK) 
			{
				txtCompactSource.Text = Path.Combine(Path.GetDirectoryName(dlg.FullPath),Path.GetFileNameWithoutExtension(dlg.FileName));
				txtCompactSource.Text += ".sdf";
			}
		}

		/// <summary>
		/// Compacts the current database into a sibling file with .tmp appended, for example
		/// \Storage\orders.sdf into \Storage\orders.sdf.tmp, then replaces the original with it.
		/// </summary>
		private void btnCompact_Click(object sender, EventArgs e)
		{
			string sourceDatabase = SystemSettings.DatabaseFile;
			string destinationDatabase = sourceDatabase + ".tmp";

			// An existing .tmp file stops the operation before any file is touched.
			if (System.IO.File.Exists(destinationDatabase) == true)
                MessageBox.Show("There is a file named '" + destinationDatabase + "'.\r\nPlease rename or remove it");
			else
			{
				SqlCeEngine sqlceEngine = new SqlCeEngine("Data Source = " + sourceDatabase);
				try
				{
					sqlceEngine.Compact("Data Source = " + destinationDatabase);
					// Disposed here so the engine is released before the source file is deleted;
					// the finally block disposes it again on the error path.
					sqlceEngine.Dispose();

					File.Delete(sourceDatabase);
					File.Move(destinationDatabase, sourceDatabase);

					MessageBox.Show("Compact completed.");
				}
				catch (SqlCeException ex)
				{
					// Only SqlCeException is caught; when compaction fails the source file is not
					// deleted.
					MessageBox.Show(ex.Message);
					return;
				}
				finally
				{
					sqlceEngine.Dispose();
				}
			}
		}
	}
}
