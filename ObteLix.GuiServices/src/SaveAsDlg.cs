/*
 * Shows a save dialog that browses folders under one of two roots picked in the combo box, lists
 * each folder's subfolders and then its files, and collects a folder and file name. The
 * _CurrentDirectory field is the shared state: navigation handlers rewrite it and then call
 * PopulateListView to redraw. When the field is empty, the CurrentDirectory getter falls back to
 * the combo box's selected root. Save and Cancel only set DialogResult, and callers read FullPath
 * or FileName afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;


namespace ObteLix.GuiServices
{
	using System;
	using System.Drawing;

	public class SaveAsDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Empty means no folder has been chosen yet, so the CurrentDirectory getter substitutes
		/// the selected root name.
		/// </summary>
		private	string	_CurrentDirectory = "";

		public SaveAsDlg()
		{
			InitializeComponent();

			btnNewFolder = new ImageButton();
			// The bitmap is loaded by its full manifest resource name, so this string must match
			// the embedded resource exactly.
			btnNewFolder.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ObteLix.GuiServices.NewFolder.bmp"));
			btnNewFolder.Location = new System.Drawing.Point(236, 8);
			btnNewFolder.Size = new System.Drawing.Size(24, 24);
			btnNewFolder.Click += new System.EventHandler(this.btnNewFolder_Click);
			this.Controls.Add(btnNewFolder);
			buttonEx1 = new ImageButton();
			buttonEx1.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ObteLix.GuiServices.Back.bmp"));
			buttonEx1.Location = new System.Drawing.Point(208, 8);
			buttonEx1.Size = new System.Drawing.Size(24, 24);
			buttonEx1.Click += new System.EventHandler(this.buttonEx1_Click);
			this.Controls.Add(buttonEx1);
			alphaentry = new AlphaNumeric();
			alphaentry.AddControl(fileName);

			// This selection must happen before PopulateListView, because the CurrentDirectory
			// getter reads SelectedItem and has nothing to read without a selection.
			cboPath.SelectedIndex = 0;

			// Add an imagelist to the listview
			ImageList img = new ImageList();
			// Populate the imagelist with the document and folder icons
			img.Images.Add( new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ObteLix.GuiServices.TXT.BMP")));
			// Order matters: index 0 is the document icon and index 1 is the folder icon, and
			// listView_ItemActivate uses ImageIndex 1 to tell folders from files.
			img.Images.Add( new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ObteLix.GuiServices.CLSDFOLD.BMP")));

			listView.SmallImageList = img;

			PopulateListView();

			listView.Activation = ItemActivation.Standard;
			listView.ItemActivate+=new EventHandler(listView_ItemActivate);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.listView = new System.Windows.Forms.ListView();
			this.cboPath = new System.Windows.Forms.ComboBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.fileName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			// 
			// listView
			// 
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.Location = new System.Drawing.Point(8, 37);
			this.listView.Size = new System.Drawing.Size(296, 107);
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// cboPath
			// 
			this.cboPath.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.cboPath.Items.Add("File Store");
			this.cboPath.Items.Add("Storage Card");
			this.cboPath.Location = new System.Drawing.Point(56, 11);
			this.cboPath.Size = new System.Drawing.Size(144, 21);
			this.cboPath.SelectedIndexChanged+=new EventHandler(cboPath_SelectedIndexChanged);
			// 
			// btnSave
			// 
			this.btnSave.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnSave.Location = new System.Drawing.Point(184, 152);
			this.btnSave.Size = new System.Drawing.Size(56, 24);
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(248, 152);
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.Text = "Save in:";
			// 
			// fileName
			// 
			this.fileName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.fileName.Location = new System.Drawing.Point(64, 152);
			this.fileName.Size = new System.Drawing.Size(112, 21);
			this.fileName.Text = "";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(16, 156);
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.Text = "Filename:";
			// 
			// SaveAsDlg
			// 
			this.ClientSize = new System.Drawing.Size(314, 180);
			this.Controls.Add(this.fileName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.cboPath);
			this.Controls.Add(this.listView);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Save As";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}

		#endregion
		private	Button	btnSave;
		private	ComboBox	cboPath;
		private	ListView	listView;
		private	Button	btnCancel;
		private ImageButton buttonEx1;
		private ImageButton btnNewFolder;

		private void PopulateListView()
		{
			int iIndex;
			int iCount;
			ListViewItem lvItem;
			string[] cSubDirs;
			string[] cFiles;
			string cDir;
			FileInfo FI;

			listView.BeginUpdate();
			listView.Items.Clear();

			listView.View = View.Details;
			listView.Columns.Clear();
			// A width of -2 sizes each column to fit its header text.
			listView.Columns.Add("Name", -2, HorizontalAlignment.Left);
			listView.Columns.Add("Size", -2, HorizontalAlignment.Right);
			listView.Columns.Add("Type", -2, HorizontalAlignment.Left);
			listView.Columns.Add("Modified", -2, HorizontalAlignment.Left);

			// Reading CurrentDirectory may fill an empty field from the combo box, and the title
			// shows the folder being listed.
			cDir = this.CurrentDirectory;
			this.Text = cDir;
          	try
			{
                cSubDirs = System.IO.Directory.GetDirectories(cDir);
            }
			catch
			{
                // EndUpdate balances BeginUpdate, so the control repaints even though the listing
                // stops here with no items.
                listView.EndUpdate();
                return;
			}

			iCount = cSubDirs.Length;
			for (iIndex = 0; iIndex < iCount; iIndex++)
			{
				lvItem = new ListViewItem(System.IO.Path.GetFileName(cSubDirs[iIndex]));
				lvItem.ImageIndex	= 1;
				// Folders get an empty Size cell so that every row has four cells, one for each
				// column.
				lvItem.SubItems.Add("");
				lvItem.SubItems.Add("File Folder");
				lvItem.SubItems.Add(System.IO.Directory.GetLastWriteTime(cSubDirs[iIndex]).ToString());
				listView.Items.Add(lvItem);
			}

			// Unlike GetDirectories above, this call sits outside the try, so an error here
			// reaches the event handler that called this method.
			cFiles = System.IO.Directory.GetFiles(cDir);
			iCount = cFiles.Length;
			for (iIndex = 0; iIndex < iCount; iIndex++)
			{
				lvItem = new ListViewItem(System.IO.Path.GetFileName(cFiles[iIndex]));
				lvItem.ImageIndex = 0;
				FI = new FileInfo(cFiles[iIndex]);
				lvItem.SubItems.Add(Convert.ToString(FI.Length));
				lvItem.SubItems.Add("Document");
				lvItem.SubItems.Add(System.IO.File.GetLastWriteTime(cFiles[iIndex]).ToString());
				listView.Items.Add(lvItem);
			}

			listView.EndUpdate();
		}

		private void listView_ItemActivate(object sender, System.EventArgs e)
		{
			// Only the first selected item is used, and its icon index decides whether to open a
			// folder or copy a file name into the text box.
			if (listView.Items[listView.SelectedIndices[0]].ImageIndex == 1)
			{
				// The trailing separator makes GetDirectoryName return the folder itself. For
				// example, "Storage Card/Docs/" gives "Storage Card/Docs".
				this.CurrentDirectory = System.IO.Path.GetDirectoryName(CurrentDirectory + "/" + listView.Items[listView.SelectedIndices[0]].Text + "/");
				PopulateListView();
			}
			else this.FileName = listView.Items[listView.SelectedIndices[0]].Text;
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		public	string	CurrentDirectory
		{
			get
			{
				// For example, after the combo box switches to "Storage Card",
				// cboPath_SelectedIndexChanged clears the field and this getter returns "Storage
				// Card".
				if (_CurrentDirectory.Length == 0)
					_CurrentDirectory = cboPath.SelectedItem.ToString();
				return _CurrentDirectory;
			}
			set {_CurrentDirectory = value;}
		}

		public	string	FileName
		{
			get {return fileName.Text;}
			set {fileName.Text = value;}
		}

		public	string	FullPath
		{
			// For example, "Storage Card/Docs" and "a.txt" give the full path of "Storage
			// Card/Docs/a.txt".
			get{return System.IO.Path.GetFullPath(CurrentDirectory + "/" + FileName);}
			set
			{
				// Splits the path into its directory part and its last segment, and the list is
				// not refreshed here.
				CurrentDirectory = System.IO.Path.GetDirectoryName(value);
				FileName = System.IO.Path.GetFileName(value);
			}
		}

		private	TextBox	fileName;
		private	Label	label2;
		private	Label	label1;
		AlphaNumeric alphaentry;

		private void buttonEx1_Click(object sender, EventArgs e)
		{
			// Moves up one level. At a root such as "File Store", GetDirectoryName returns an
			// empty string, so the getter falls back to the combo box's root and the view stays
			// there.
			this.CurrentDirectory = System.IO.Path.GetDirectoryName(this.CurrentDirectory);
			PopulateListView();
		}

		private void btnNewFolder_Click(object sender, System.EventArgs e)
		{
			// Create new folder
			FolderDlg dlg = new FolderDlg();
			dlg.ShowDialog();
			if (dlg.DialogResult == DialogResult.OK)
			{
				if (dlg.FolderName != null)
				{
					try
					{						
						// The folder is created before switching into it, so a failed create
						// leaves CurrentDirectory unchanged and shows the exception message.
						System.IO.Directory.CreateDirectory(CurrentDirectory + "/" + dlg.FolderName);
						this.CurrentDirectory = CurrentDirectory + "/" + dlg.FolderName;
						PopulateListView();
					}
					catch(System.Exception Ex)
					{
						System.Windows.Forms.MessageBox.Show("Attention: " + Ex.Message);
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Attention:  The folder must have a name.");
				}
			}
			dlg.Dispose();
			dlg = null;
			this.Visible = true;
		}

		private void cboPath_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the field lets the getter pick up the newly selected root, so the listing
			// restarts there.
			this.CurrentDirectory = "";
			this.PopulateListView();
		}
	}
}
