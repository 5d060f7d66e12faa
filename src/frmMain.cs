/*
 * Lists the files of a folder chosen by the user, reads the checked ones line by line into one
 * table, filters its rows with DataView LIKE expressions and exports the visible rows as
 * semicolon-separated text. Control runs from path selection through GetData, which fills the file
 * list and keeps each full path in the item Tag, to ShowLogs and ReadLogfiles, which rebuild the
 * table in DS and bind DV to the grid. Filter then sets DV.RowFilter, and SaveResults writes
 * whatever DV shows. Known folders are kept one per line in logLady.cache, a relative path, so it
 * sits in the process's working directory.
 */
namespace priromex.LogLady {
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text;

public class frmMain : System.Windows.Forms.Form {

	private System.ComponentModel.IContainer components;
	
	private System.Windows.Forms.ComboBox cboPath;
	private System.Windows.Forms.Button btnBrowse;
	private System.Windows.Forms.ListView lsvFiles;
	private System.Windows.Forms.Button btnSelectAll;
	private System.Windows.Forms.Button btnStart;
	private System.Windows.Forms.TextBox tbxFilterPhrase;
	private System.Windows.Forms.Button btnFilter;
	private System.Windows.Forms.ComboBox cboFilterColumn;
	private System.Windows.Forms.Button btnSaveResults;
	private System.Windows.Forms.FolderBrowserDialog folderDialog;
	private System.Windows.Forms.SaveFileDialog saveFileDialog;
	private System.Windows.Forms.Label lblDGRVStatus;
	private System.Windows.Forms.DataGridView dgrvResult;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label lblNoLogs;
	private System.Windows.Forms.PictureBox pictureBox1;
	private System.Windows.Forms.RadioButton rbuShowLogsOnly;
	private System.Windows.Forms.RadioButton rbuShowAllFiles;
    private GroupBox groupBox1;
    private System.Windows.Forms.CheckBox chkAutoFilter;

	/// <summary>
	/// DS holds the single "Logs" table, rebuilt on every read. DV views that table and is the
	/// grid's data source, so its RowFilter decides both the rows shown and the rows exported.
	/// </summary>
	private DataSet DS = new DataSet();
	private DataView DV = new DataView();

	public frmMain() {
		// Must run first, because GetPathHistory and CheckAutoFilter touch controls it creates.
		InitializeComponent();
		GetPathHistory();
		CheckAutoFilter();
		Text = "LogLady " + AssemblyAttributes.AssemblyVersion.ToString().Remove(3) + " " + AssemblyAttributes.AssemblyCopyright;
	}

	protected override void Dispose( bool disposing ) {
		if ( disposing ) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent() {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.cboPath = new System.Windows.Forms.ComboBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lsvFiles = new System.Windows.Forms.ListView();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.tbxFilterPhrase = new System.Windows.Forms.TextBox();
            this.btnFilter = new System.Windows.Forms.Button();
            this.cboFilterColumn = new System.Windows.Forms.ComboBox();
            this.btnSaveResults = new System.Windows.Forms.Button();
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.lblDGRVStatus = new System.Windows.Forms.Label();
            this.dgrvResult = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblNoLogs = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.rbuShowLogsOnly = new System.Windows.Forms.RadioButton();
            this.rbuShowAllFiles = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkAutoFilter = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgrvResult)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboPath
            // 
            this.cboPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboPath.Location = new System.Drawing.Point(12, 28);
            this.cboPath.MaxDropDownItems = 10;
            this.cboPath.Name = "cboPath";
            this.cboPath.Size = new System.Drawing.Size(681, 21);
            this.cboPath.TabIndex = 0;
            this.cboPath.SelectionChangeCommitted += new System.EventHandler(this.cboPath_SelectionChangeCommitted);
            this.cboPath.Click += new System.EventHandler(this.cboPath_Click);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(699, 28);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(80, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lsvFiles
            // 
            this.lsvFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lsvFiles.CheckBoxes = true;
            this.lsvFiles.LabelWrap = false;
            this.lsvFiles.Location = new System.Drawing.Point(174, 55);
            this.lsvFiles.Name = "lsvFiles";
            this.lsvFiles.Size = new System.Drawing.Size(605, 95);
            this.lsvFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lsvFiles.TabIndex = 2;
            this.lsvFiles.UseCompatibleStateImageBehavior = false;
            this.lsvFiles.View = System.Windows.Forms.View.List;
            this.lsvFiles.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lsvFiles_ItemChecked);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectAll.Location = new System.Drawing.Point(785, 98);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(96, 23);
            this.btnSelectAll.TabIndex = 3;
            this.btnSelectAll.Text = "Select all";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(785, 127);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(96, 23);
            this.btnStart.TabIndex = 4;
            this.btnStart.Text = "Read Selected";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // tbxFilterPhrase
            // 
            this.tbxFilterPhrase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tbxFilterPhrase.Location = new System.Drawing.Point(207, 645);
            this.tbxFilterPhrase.Name = "tbxFilterPhrase";
            this.tbxFilterPhrase.Size = new System.Drawing.Size(248, 20);
            this.tbxFilterPhrase.TabIndex = 7;
            this.tbxFilterPhrase.TextChanged += new System.EventHandler(this.tbxFilterPhrase_TextChanged);
            this.tbxFilterPhrase.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbxFilterPhrase_KeyDown);
            // 
            // btnFilter
            // 
            this.btnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFilter.Location = new System.Drawing.Point(461, 642);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(83, 23);
            this.btnFilter.TabIndex = 8;
            this.btnFilter.Text = "Filter";
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // cboFilterColumn
            // 
            this.cboFilterColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cboFilterColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFilterColumn.Location = new System.Drawing.Point(12, 644);
            this.cboFilterColumn.MaxDropDownItems = 16;
            this.cboFilterColumn.Name = "cboFilterColumn";
            this.cboFilterColumn.Size = new System.Drawing.Size(189, 21);
            this.cboFilterColumn.TabIndex = 6;
            this.cboFilterColumn.SelectedIndexChanged += new System.EventHandler(this.cboFilterColumn_SelectedIndexChanged);
            // 
            // btnSaveResults
            // 
            this.btnSaveResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveResults.Location = new System.Drawing.Point(785, 642);
            this.btnSaveResults.Name = "btnSaveResults";
            this.btnSaveResults.Size = new System.Drawing.Size(96, 23);
            this.btnSaveResults.TabIndex = 9;
            this.btnSaveResults.Text = "Export Results";
            this.btnSaveResults.Click += new System.EventHandler(this.btnSaveResults_Click);
            // 
            // folderDialog
            // 
            this.folderDialog.Description = "Browse for logfiles...";
            this.folderDialog.ShowNewFolderButton = false;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            this.saveFileDialog.Filter = "CSV Files (*.csv)|*.csv";
            this.saveFileDialog.InitialDirectory = "%userprofile%";
            this.saveFileDialog.Title = "Export Results";
            // 
            // lblDGRVStatus
            // 
            this.lblDGRVStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDGRVStatus.AutoSize = true;
            this.lblDGRVStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDGRVStatus.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblDGRVStatus.Location = new System.Drawing.Point(9, 585);
            this.lblDGRVStatus.Name = "lblDGRVStatus";
            this.lblDGRVStatus.Size = new System.Drawing.Size(54, 17);
            this.lblDGRVStatus.TabIndex = 58;
            this.lblDGRVStatus.Text = "Status";
            // 
            // dgrvResult
            // 
            this.dgrvResult.AllowUserToAddRows = false;
            this.dgrvResult.AllowUserToDeleteRows = false;
            this.dgrvResult.AllowUserToOrderColumns = true;
            this.dgrvResult.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.InactiveCaption;
            this.dgrvResult.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgrvResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgrvResult.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgrvResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgrvResult.Location = new System.Drawing.Point(12, 188);
            this.dgrvResult.MultiSelect = false;
            this.dgrvResult.Name = "dgrvResult";
            this.dgrvResult.ReadOnly = true;
            this.dgrvResult.RowHeadersVisible = false;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.InactiveCaption;
            this.dgrvResult.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dgrvResult.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgrvResult.Size = new System.Drawing.Size(869, 394);
            this.dgrvResult.TabIndex = 5;
            this.dgrvResult.Resize += new System.EventHandler(this.dgrvResult_Resize);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 628);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 62;
            this.label1.Text = "Filter Column";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(204, 629);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 63;
            this.label2.Text = "Filter Phrase";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label3.Location = new System.Drawing.Point(9, 168);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 17);
            this.label3.TabIndex = 64;
            this.label3.Text = "Result";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(92, 13);
            this.label4.TabIndex = 65;
            this.label4.Text = "Working Directory";
            // 
            // lblNoLogs
            // 
            this.lblNoLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoLogs.AutoSize = true;
            this.lblNoLogs.Location = new System.Drawing.Point(667, 153);
            this.lblNoLogs.Name = "lblNoLogs";
            this.lblNoLogs.Size = new System.Drawing.Size(103, 13);
            this.lblNoLogs.TabIndex = 66;
            this.lblNoLogs.Text = "0 of 0 Files Selected";
            this.lblNoLogs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(800, 21);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(70, 70);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 67;
            this.pictureBox1.TabStop = false;
            // 
            // rbuShowLogsOnly
            // 
            this.rbuShowLogsOnly.AutoSize = true;
            this.rbuShowLogsOnly.Checked = true;
            this.rbuShowLogsOnly.Location = new System.Drawing.Point(6, 19);
            this.rbuShowLogsOnly.Name = "rbuShowLogsOnly";
            this.rbuShowLogsOnly.Size = new System.Drawing.Size(147, 17);
            this.rbuShowLogsOnly.TabIndex = 68;
            this.rbuShowLogsOnly.TabStop = true;
            this.rbuShowLogsOnly.Text = "Show *.LOG *.TXT *.XML";
            this.rbuShowLogsOnly.UseVisualStyleBackColor = true;
            this.rbuShowLogsOnly.CheckedChanged += new System.EventHandler(this.rbuShowLogsOnly_CheckedChanged);
            // 
            // rbuShowAllFiles
            // 
            this.rbuShowAllFiles.AutoSize = true;
            this.rbuShowAllFiles.Location = new System.Drawing.Point(6, 49);
            this.rbuShowAllFiles.Name = "rbuShowAllFiles";
            this.rbuShowAllFiles.Size = new System.Drawing.Size(110, 17);
            this.rbuShowAllFiles.TabIndex = 69;
            this.rbuShowAllFiles.Text = "Show All Files (*.*)";
            this.rbuShowAllFiles.UseVisualStyleBackColor = true;
            this.rbuShowAllFiles.CheckedChanged += new System.EventHandler(this.rbuShowAllFiles_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbuShowLogsOnly);
            this.groupBox1.Controls.Add(this.rbuShowAllFiles);
            this.groupBox1.Location = new System.Drawing.Point(13, 55);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(155, 95);
            this.groupBox1.TabIndex = 70;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "File Selections";
            // 
            // chkAutoFilter
            // 
            this.chkAutoFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAutoFilter.AutoSize = true;
            this.chkAutoFilter.Location = new System.Drawing.Point(550, 647);
            this.chkAutoFilter.Name = "chkAutoFilter";
            this.chkAutoFilter.Size = new System.Drawing.Size(70, 17);
            this.chkAutoFilter.TabIndex = 71;
            this.chkAutoFilter.Text = "AutoFilter";
            this.chkAutoFilter.UseVisualStyleBackColor = true;
            this.chkAutoFilter.CheckedChanged += new System.EventHandler(this.chkAutoFilter_CheckedChanged);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(893, 677);
            this.Controls.Add(this.chkAutoFilter);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblNoLogs);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dgrvResult);
            this.Controls.Add(this.lblDGRVStatus);
            this.Controls.Add(this.tbxFilterPhrase);
            this.Controls.Add(this.btnFilter);
            this.Controls.Add(this.cboFilterColumn);
            this.Controls.Add(this.btnSaveResults);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.lsvFiles);
            this.Controls.Add(this.cboPath);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.Text = "priromex LogLady";
            ((System.ComponentModel.ISupportInitialize)(this.dgrvResult)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

	}

	/// <summary>
	/// Reloads the path combo from the cache file, one item per line, first creating an empty file
	/// if none exists.
	/// </summary>
	private void GetPathHistory() {
		cboPath.Items.Clear();
		if (!File.Exists("logLady.cache")) {
			try {
				StreamWriter sw = new StreamWriter("logLady.cache");
				sw.Close();
				sw.Dispose();
			} catch (Exception) {
                MessageBox.Show("Can not create the logLady.cache file." + Environment.NewLine + "Make sure that you have write access to the directory");
			}
		}
		using (StreamReader sr = new StreamReader("logLady.cache")) {
			while (sr.Peek() > -1) {
				cboPath.Items.Add(sr.ReadLine());
			}
			sr.Close();
			sr.Dispose();
		}
	}

	/// <summary>
	/// Does nothing until a path is selected. Errors while listing are swallowed, which can leave a
	/// partial list. A missing folder clears the list and is also dropped from the history.
	/// </summary>
	private void GetData() {
		if (cboPath.SelectedIndex >= 0) {
			string Path = cboPath.SelectedItem.ToString();
			lblDGRVStatus.Text = "Searching directory for files...";
			try {
				DirectoryInfo DIR = new DirectoryInfo(Path);
				if (!DIR.Exists)
					throw new DirectoryNotFoundException();
				lsvFiles.Items.Clear();
				if (rbuShowLogsOnly.Checked==true) {
					try {
						// On Windows a three-letter extension pattern also matches longer
						// extensions that begin with it, such as .logx. The list view sorts
						// ascending, so the order in which the three arrays are added does not
						// show.
						FileInfo[] FILEARRAY_LOG = DIR.GetFiles("*.log");
						FileInfo[] FILEARRAY_TXT = DIR.GetFiles("*.txt");
                        FileInfo[] FILEARRAY_XML = DIR.GetFiles("*.xml");
						foreach (FileInfo FILE in FILEARRAY_LOG) {
							ListViewItem item = new ListViewItem(FILE.Name);
							item.Tag = FILE.FullName;
							lsvFiles.Items.Add(item);
						}
						foreach (FileInfo FILE in FILEARRAY_TXT) {
							ListViewItem item = new ListViewItem(FILE.Name);
							item.Tag = FILE.FullName;
							lsvFiles.Items.Add(item);
						}
                        foreach (FileInfo FILE in FILEARRAY_XML) {
                            ListViewItem item = new ListViewItem(FILE.Name);
                            item.Tag = FILE.FullName;
                            lsvFiles.Items.Add(item);
                        }
					} catch (Exception) {
					}
				} else {
					try {
						FileInfo[] FILEARRAY = DIR.GetFiles("*.*");
						foreach (FileInfo FILE in FILEARRAY) {
							ListViewItem item = new ListViewItem(FILE.Name);
							item.Tag = FILE.FullName;
							lsvFiles.Items.Add(item);
						}
					} catch (Exception) {
					}
				}
			} catch (DirectoryNotFoundException) {
				lsvFiles.Items.Clear();
				MessageBox.Show("Directory not found!");
				DeletePathFromHistory(Path);
			}
			// After a fresh listing no item is checked yet, so the label reads "0 of N".
			lblDGRVStatus.Text = lsvFiles.Items.Count.ToString() + " Available items found in current directory";
			lblNoLogs.Text = lsvFiles.CheckedItems.Count.ToString() +" of "+ lsvFiles.Items.Count.ToString() +" Files Selected";
		}
	}
	
	/// <summary>
	/// With no checked files it stops after clearing the grid. Otherwise the filter column combo is
	/// rebuilt, with "All Columns" at index 0 and each table column after it, so index i from 1 up
	/// names column i-1.
	/// </summary>
	private void ShowLogs() {
		dgrvResult.DataSource = null;
		tbxFilterPhrase.Clear();
		if (lsvFiles.CheckedItems.Count == 0) {
			lblDGRVStatus.Text = "No Files Selected";
			return;
		}
		ReadLogfiles();
		lblDGRVStatus.Text = "Displaying: " + DV.Count.ToString() + " Rows from " + lsvFiles.CheckedItems.Count.ToString() + " Selected files";
		cboFilterColumn.Items.Clear();
		cboFilterColumn.Items.Add("All Columns");
		foreach (DataColumn DCol in DV.Table.Columns) {
			cboFilterColumn.Items.Add(DCol.ColumnName);
		}
		cboFilterColumn.SelectedIndex = 0;
	}
	
	/// <summary>
	/// Each call builds a new table with three string columns and replaces the previous one in DS.
	/// </summary>
	private void ReadLogfiles() {
		DataTable DataTable1 = new DataTable("Logs");
		DataTable1.Columns.Clear();
		DataTable1.Clear();
		DS.Tables.Clear();
		DS.Clear();
		if (DV.Table != null)
			DV.Table.Clear();
        DataTable1.Columns.Add("FileName");
        DataTable1.Columns.Add("Line");
        DataTable1.Columns.Add("Text");
		DS.Tables.Add(DataTable1);

		foreach (ListViewItem LViewItem in lsvFiles.CheckedItems) {
			// Line numbers start at 1 for each file and are stored as text, so sorting the grid by
			// Line is textual: "10" comes before "2".
			int Line = 1;
			try {
				using (StreamReader sr = new StreamReader(LViewItem.Tag.ToString())) {
					while (sr.Peek() > -1) {
						try {
							DataRow DR = DataTable1.NewRow();
							DR["FileName"] = LViewItem.Text;
							DR["Line"] = Line.ToString();
							Line ++;
							DR["Text"] = sr.ReadLine();
							try {
								DataTable1.Rows.Add(DR);
							} catch (Exception excAdd) {
								MessageBox.Show(excAdd.Message, "DTEX - Error populating list...");
								break;
							}
						} catch(Exception excRow) {
							MessageBox.Show(excRow.Message, "DREX - Error populating list...");
							break;
						}
					}
					sr.Close();
					sr.Dispose();
				}
			} catch (Exception exc) {
				MessageBox.Show(exc.Message, "Error reading file(s)...");
			}
		}
		// DV is pointed at the new table before being bound, so the grid and the filter combo see
		// the new columns.
		DV.Table = DS.Tables["Logs"];
		dgrvResult.DataSource = DV;
        ResizeColumns();
	}

    /// <summary>
    /// Sets fixed widths for FileName (100) and Line (30) and gives Text the rest of the grid, e.g.
    /// a grid width of 869 gives Text 720. With no columns bound, the loop does nothing.
    /// </summary>
    private void ResizeColumns() {
        foreach(DataGridViewColumn dgvC in dgrvResult.Columns) {
            if (dgvC.Name == "FileName") {
                dgvC.Width = 100;
            }
            if (dgvC.Name == "Line") {
                dgvC.Width = 30;
            }
            if (dgvC.Name == "Text") {
                dgvC.Width = dgrvResult.Width - 149;
            }
        }
    }

    /// <summary>
    /// While AutoFilter is on, the Filter button is disabled, because every edit already filters.
    /// </summary>
    private void CheckAutoFilter() {
        if (chkAutoFilter.Checked == true) {
            btnFilter.Enabled = false;
        } else {
            btnFilter.Enabled = true;
        }
    }

	/// <summary>
	/// Index 0 ORs one LIKE test per column. Any other index tests only the named column. On an
	/// invalid expression a message is shown and the cleared filter set by FilterResults stays, so
	/// all rows remain visible.
	/// </summary>
	private void Filter(string key) {
		if (DV.Count < 1)
			return;
		key = EscapeFilterValue(key);
		if (cboFilterColumn.SelectedIndex == 0) {
			try {
				DV.RowFilter = BuildFilterString(DV.Table.Columns, key);
			} catch (Exception exc) {
				MessageBox.Show(exc.Message + "\n\rRemove any invalid characters from the filter phrase and try again...", "Error Applying filter...");
			}
		} else {
			try {
				DV.RowFilter = cboFilterColumn.SelectedItem.ToString() + " LIKE '%" + key + "%'";
			} catch (Exception exc) {
				MessageBox.Show(exc.Message + "\n\rRemove any invalid characters from the filter phrase and try again...", "Error Applying filter...");
			}
		}
		lblDGRVStatus.Text = "Filter Matched: " + DV.Count.ToString() + " Rows (of " + DS.Tables[0].Rows.Count.ToString() + " possible) in " + lsvFiles.CheckedItems.Count.ToString() + " files";
	}

	/// <summary>
	/// Doubles single quotes and wraps *, %, [ and ] in brackets so they match literally inside
	/// LIKE, e.g. it's 50% becomes it''s 50[%]. Null or empty input is returned unchanged.
	/// </summary>
	private string EscapeFilterValue(string key) {
		if (string.IsNullOrEmpty(key))
			return key;
		StringBuilder sb = new StringBuilder();
		foreach (char ch in key) {
			if (ch == '\'')
				sb.Append("''");
			else if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
				sb.Append('[').Append(ch).Append(']');
			else
				sb.Append(ch);
		}
		return sb.ToString();
	}

	/// <summary>
	/// For key err and the three log columns this yields "FileName LIKE '%err%' OR Line LIKE
	/// '%err%' OR Text LIKE '%err%'". Ordinal is compared with the count to leave out OR after the
	/// last column. With no columns the result is null.
	/// </summary>
	private string BuildFilterString(DataColumnCollection CLMNS, string key) {
		string RETSTR = null;
		foreach (DataColumn col in CLMNS) {
			RETSTR = RETSTR + col.ColumnName + " LIKE '%" + key + "%'";
			if (col.Ordinal < CLMNS.Count - 1)
				RETSTR = RETSTR + " OR ";
		}
		return RETSTR;
	}

	/// <summary>
	/// Appends the path only if no cache line equals it exactly, with a case-sensitive comparison.
	/// It selects the path in the combo only when it was newly added.
	/// </summary>
	private void SavePathHistory(string path) {
		string tmp;
		bool HistoryFound = false;
		using (StreamReader sr = new StreamReader("logLady.cache")) {
			while (sr.Peek() > -1) {
				tmp = sr.ReadLine();
				if (tmp == path) {
					HistoryFound = true;
					break;
				}
			}
		}
		if (HistoryFound == false) {
			using (StreamWriter sw = new StreamWriter("logLady.cache", true)) {
				sw.WriteLine(path);
			}
			cboPath.SelectedItem = path;
		}
	}
	
	/// <summary>
	/// Drops every cache line equal to path, so duplicates go as well.
	/// </summary>
	private void DeletePathFromHistory(string path) {
		string tmp;
		new StreamWriter("~logLady.cache").Close();
		using (StreamReader sr = new StreamReader("logLady.cache")) {
			while (sr.Peek() > -1) {
				// Every line except the one matching path is appended to a temporary file, made
				// empty above. That file then overwrites the cache, and the combo box is reloaded
				// from it.
				using (StreamWriter sw = new StreamWriter("~logLady.cache", true)) {
					tmp = sr.ReadLine();
					if (tmp != path) {
						sw.WriteLine(tmp);
					}
				}
			}
		}
		File.Copy("~logLady.cache", "logLady.cache", true);
		File.Delete("~logLady.cache");
		GetPathHistory();
	}

	private void SaveResults(string fileName) {
		// Only the rows visible through the current filter are exported. A header line of column
		// names comes first, and every value, including the last in a line, is followed by a
		// semicolon. A value holding a semicolon or a quote is quoted, its quotes doubled.
		// With no visible rows, nothing is written and no file is created.
		if (DV.Count < 1)
			return;
		using (StreamWriter sw = new StreamWriter(fileName, false)) {
			// Header names are taken from the table behind the first visible row.
			DataRowView RowView = DV[0];
			foreach(DataColumn Clmn in RowView.Row.Table.Columns) {
				sw.Write(Clmn.ColumnName);
				sw.Write(";");
			}
			sw.WriteLine();
			for(int i=0;i<DV.Count;i++) {
				RowView = DV[i];
				foreach(DataColumn Clmn in RowView.Row.Table.Columns) {
					string Value = RowView[Clmn.ToString()].ToString();
					// E.g. a;b"c is written as "a;b""c".
					if (Value.IndexOf(';') >= 0 || Value.IndexOf('"') >= 0)
						Value = "\"" + Value.Replace("\"", "\"\"") + "\"";
					sw.Write(Value);
					sw.Write(";");
				}
				sw.WriteLine();
			}
			sw.Close();
			sw.Dispose();
		}
	}

	/// <summary>
	/// The old filter is cleared first. Otherwise a filter that matched nothing would make Filter's
	/// empty-view check return early and block every later filter.
	/// </summary>
	private void FilterResults() {
		DV.RowFilter = null;
		this.Cursor = Cursors.WaitCursor;
		Filter(tbxFilterPhrase.Text);
		this.Cursor = Cursors.Default;
	}

	private void ClearResults() {
		dgrvResult.DataSource = null;
	}

	private void btnBrowse_Click(object sender, EventArgs e) {
		if (folderDialog.ShowDialog() == DialogResult.OK) {
			if (!cboPath.Items.Contains(folderDialog.SelectedPath))
				cboPath.Items.Add(folderDialog.SelectedPath);
			cboPath.SelectedItem = folderDialog.SelectedPath;
			ClearResults();
			GetData();
			// A folder is kept in history only when it listed at least one file. The browsed path
			// is still listed in the combo box, once, for this session either way.
			if (lsvFiles.Items.Count != 0) {
				SavePathHistory(folderDialog.SelectedPath);
			}
		}
	}

	/// <summary>
	/// SelectionChangeCommitted fires only on a user choice, so setting SelectedItem in code, as
	/// the Browse handler does, does not list the folder a second time.
	/// </summary>
	private void cboPath_SelectionChangeCommitted(object sender, EventArgs e) {
		ClearResults();
		GetData();
	}

	/// <summary>
	/// Toggles on the button caption. The initial caption "Select all" differs from "Select None",
	/// so the first click checks all items. An empty list always takes the check-all branch. Each
	/// change of Checked raises ItemChecked, which updates the count label.
	/// </summary>
	private void btnSelectAll_Click(object sender, EventArgs e) {
		if (lsvFiles.Items.Count > 0 && btnSelectAll.Text == "Select None") {
			foreach (ListViewItem item in lsvFiles.Items)
				item.Checked = false;
			btnSelectAll.Text = "Select All";
		} else {
			foreach (ListViewItem item in lsvFiles.Items)
				item.Checked = true;
			btnSelectAll.Text = "Select None";
		}
	}

	private void btnSaveResults_Click(object sender, EventArgs e) {
		if (saveFileDialog.ShowDialog() == DialogResult.OK) {
			SaveResults(saveFileDialog.FileName);
		}
	}

	private void btnFilter_Click(object sender, EventArgs e) {
		FilterResults();
	}

	private void btnStart_Click(object sender, EventArgs e) {
        Cursor = Cursors.WaitCursor;
		btnSelectAll.Enabled = false;
		btnStart.Enabled = false;
		lblDGRVStatus.Text = "Reading logs...";
		ClearResults();
		// Lets the status text and the cleared grid paint before the read blocks the UI thread.
		Application.DoEvents();
		ShowLogs();
		this.Cursor = Cursors.Default;
		btnSelectAll.Enabled = true;
		btnStart.Enabled = true;
	}

	private void tbxFilterPhrase_KeyDown(object sender, KeyEventArgs e) {
		// Enter applies the filter whether or not AutoFilter is on.
		if (e.KeyData == Keys.Return) {
			FilterResults();
		}
	}

	private void cboPath_Click(object sender, EventArgs e) {
		cboPath.DroppedDown = true;
	}

	private void dgrvResult_Resize(object sender, EventArgs e) {
        ResizeColumns();
	}

	private void lsvFiles_ItemChecked(object sender, ItemCheckedEventArgs e) {
        lblNoLogs.Text = lsvFiles.CheckedItems.Count.ToString() + " of " + lsvFiles.Items.Count.ToString() + " Files Selected";
	}

	/// <summary>
	/// Only the handler of the radio button that became checked reloads, so switching between the
	/// two lists the folder once.
	/// </summary>
	private void rbuShowLogsOnly_CheckedChanged(object sender, EventArgs e) {
		if (rbuShowLogsOnly.Checked == true) {
			rbuShowAllFiles.Checked = false;
			ClearResults();
			GetData();
		}
	}

	private void rbuShowAllFiles_CheckedChanged(object sender, EventArgs e) {
		if (rbuShowAllFiles.Checked == true) {
			rbuShowLogsOnly.Checked = false;
			ClearResults();
			GetData();
		}
	}

	private void tbxFilterPhrase_TextChanged(object sender, EventArgs e) {
		// With AutoFilter on, each edit refilters the whole table.
		if (chkAutoFilter.Checked == true && tbxFilterPhrase.Text != null) {
            FilterResults();
		}
	}

    private void chkAutoFilter_CheckedChanged(object sender, EventArgs e) {
        if (chkAutoFilter.Checked == true) {
            // Turning AutoFilter on warns and then applies the current phrase at once.
            MessageBox.Show("Using the AutoFilter on a large volume of data could be very slow!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            if (tbxFilterPhrase.Text != null) {
                FilterResults();
            }
        }
        CheckAutoFilter();
    }

    private void cboFilterColumn_SelectedIndexChanged(object sender, EventArgs e) {
        // Changing the column refilters at once only while AutoFilter is on.
        if (chkAutoFilter.Checked == true && tbxFilterPhrase.Text != null) {
            FilterResults();
        }
    }
}
}
