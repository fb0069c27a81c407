/*
 * A Windows Forms window uses a BounceInspector component to scan a folder of saved mail files for
 * bounced messages and lists each identified bounce in a list view. The scan button starts an
 * asynchronous run on the folder path. Progress events move the bar and add rows, and the
 * completion handler restores the controls and reports counts or errors. EnableProgress switches
 * the controls between the scanning and idle states, so it runs when a scan starts and again on
 * each way a run ends. The folder path and the delete option are read from stored settings in the
 * constructor and written back when the window closes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using ComponentPro;
using ComponentPro.Net.Mail;
using ScanImapSample;

namespace ScanMessagesSample
{
	public class ScanMessages : System.Windows.Forms.Form
	{
		public ScanMessages()
		{
			//
			// Required for Windows Form Designer support
			//

            try
            {
                InitializeComponent();
            }
            catch (ComponentPro.Licensing.BounceInspector.UltimateLicenseException ex)
            {
                MessageBox.Show(ex.Message, "Error");
                // _exception is readonly, so this constructor is the only place it can be set;
                // OnLoad reads it once the window is shown.
                _exception = true;
            }
			LoadFormSettings();
		    // The completion handler is attached here rather than in the designer code.
		    bounceFilter.ProcessMessagesCompleted += bounceFilter_ProcessMessagesCompleted;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Closes right after load when the license check in the constructor failed.
            if (_exception)
            {
                Close();
            }
        }

	    private readonly bool _exception;

		private void LoadFormSettings()
		{
            // The DataDir argument is evaluated on every call, so the folder probe runs even when
            // a stored path exists; the cast expects the stored value to be a string.
            txtPath.Text = (string)Util.GetProperty("DataDir", DataDir);
            // The option is stored as 1 or 0, and any other stored value reads as unchecked.
            chkDelete.Checked = Util.GetIntProperty("Delete", 0) == 1;
		}
		private void SaveFormSettings()
		{
			Util.SaveProperty("DataDir", txtPath.Text);
            // Written as 1 or 0 to match the comparison in LoadFormSettings.
            Util.SaveProperty("Delete", chkDelete.Checked ? 1 : 0);
		}
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the base handler on every close, including the close forced by a failed
            // license check.
            SaveFormSettings();
        }
        /// <summary>
        /// Overwritten on each read of DataDir, so it only holds the last computed path.
        /// </summary>
        private string _dataDir;
        public string DataDir
        {
            get
            {
                // Prefers a Data folder two levels above the base directory and falls back to one
                // beside it, e.g. C:\App\bin\Debug\ gives C:\App\Data. The plain concatenation
                // relies on BaseDirectory ending in a separator.
                _dataDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"..\..\Data");
                if (!Directory.Exists(_dataDir))
                {
                    _dataDir = AppDomain.CurrentDomain.BaseDirectory + "Data";
                }
                return _dataDir;
            }
        }
		
		/// <summary>
		/// enable/disable controls before/after scanning
		/// </summary>
		/// <param name="enable"></param>
		private void EnableProgress(bool enable)
		{
			// Passing true gives the scanning state (bar and Abort on, inputs and Scan off), and
			// false gives the reverse. The bar is reset to 0 both times, so it starts each run
			// empty and is cleared again when the run ends.
			progressBar.Enabled = enable;
			progressBar.Value = 0;

			btnAbort.Enabled= enable ;
			btnCustomSignature.Enabled = !enable;
		    btnScan.Enabled = !enable;
			lblName.Enabled = !enable;
			txtPath.Enabled = !enable;
			btnBrowse.Enabled = !enable;
			chkDelete.Enabled = !enable;
		    // Disabling the close button while scanning keeps the window from being closed during
		    // a run.
		    Util.EnableCloseButton(this, !enable);
		}

	    private void btnCustomSignature_Click(object sender, EventArgs e)
	    {
            // The dialog receives the inspector itself along with the shared signature list.
            CustomSignatures f = new CustomSignatures(bounceFilter, _customSignatures);
            f.ShowDialog();
	    }

	    /// <summary>
	    /// The same list is passed on every opening of the signatures dialog, so it sees earlier
	    /// entries.
	    /// </summary>
	    private readonly List<SignatureInfo> _customSignatures = new List<SignatureInfo>();
        private void btnScan_Click(object sender, EventArgs e)
		{
			// Only an empty path is rejected here.
			if(txtPath.Text.Length == 0)
			{
				MessageBox.Show("Please enter path to messages to scan", "BounceInspector", MessageBoxButtons.OK);
				return;
			}
			EnableProgress(true);
			// Old rows go, so Open stays off until a new row is selected.
			ltvResult.Items.Clear();
            tsbOpen.Enabled = false;
			// Must be set before the scan starts for hard bounces to be deleted in this run.
			bounceFilter.AllowDelete = chkDelete.Checked;
			// Returns at once. Rows arrive through bounceFilter_Progress, and the controls are
			// restored in bounceFilter_ProcessMessagesCompleted.
			bounceFilter.ProcessMessagesAsync(txtPath.Text);
		}

        /// <summary>
        /// A null result skips both dialogs, but the controls are still set back to idle first.
        /// </summary>
        private void PostProcessMessages(BounceResultCollection result)
        {
            EnableProgress(false);
            if (result != null)
            {
                if (result.HasErrors)
                {
                    // The modal error list is shown and closed before the summary box appears.
                    Errors f = new Errors();
                    f.SetErrors(result);
                    f.ShowDialog();
                }
                string message = string.Format("{0}/{1} bounced e-mails found.", result.BounceCount, result.Count);
                // CancelledIndex of -1 means the scan ran to the end; the text reads like "3/10
                // bounced e-mails found."
                MessageBox.Show(
                    result.CancelledIndex != -1 ? "Operation has been cancelled by user. " + message : message,
                    "BounceInspector", MessageBoxButtons.OK);
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
			// The browser opens at the folder currently typed in the path box.
			folderBrowser.SelectedPath = txtPath.Text;
			if(folderBrowser.ShowDialog() == DialogResult.OK)
			{
				txtPath.Text = folderBrowser.SelectedPath;
			}
		}

		private void btnAbort_Click(object sender, EventArgs e)
		{
			// Leaves the controls disabled; they are restored only by the completion handler.
			bounceFilter.Cancel();
		}

        /// <summary>
        /// Wired in InitializeComponent but has no body, so Processed events have no effect.
        /// </summary>
        private void bounceFilter_Processed(object sender, ProcessedEventArgs e)
        {
        }

        private void bounceFilter_ProcessMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResultCollection> e)
        {
            // On error, no summary or error list is shown; the controls are restored and only the
            // exception is reported.
            if (e.Error != null)
            {
                EnableProgress(false);
                Util.ShowError(e.Error);
                return;
            }
            PostProcessMessages(e.Result);
        }

        /// <summary>
        /// An exception while building a row, for example when Addresses is empty, is shown in a
        /// message box and that file adds no row.
        /// </summary>
        private void bounceFilter_Progress(object sender, ProgressEventArgs e)
        {
            try
            {
                BounceResult result = e.Result;
                // Files that did not parse into a message add no row and do not move the bar.
                if (result.MailMessage == null)
                {
                    return ;
                }

                // Percent done, e.g. 3 of 12 gives 25.
                progressBar.Value = (e.Current * 100) / e.Total;
                if (result.Identified)
                {
                    // Values follow the column order set in InitializeComponent: File, Subject,
                    // Email, Category, Type, Deleted, DSN-Action and DSN-DiagnosticCode. Only the
                    // first address is shown.
                    ListViewItem itemFound = new ListViewItem(
                        new string[]
                        {
                            Path.GetFileName(result.FilePath),
                            result.MailMessage.Subject,
                            result.Addresses[0],
                            result.BounceCategory.Name,
                            result.BounceType.Name,
                            result.FileDeleted.ToString(),
                            result.Dsn.Action.ToString(),
                            result.Dsn.DiagnosticCode
                        });
                    // The full path kept in Tag is what Open Message loads.
                    itemFound.Tag = result.FilePath;
                    ltvResult.Items.Add(itemFound);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tsbOpen_Click(object sender, EventArgs e)
        {
            // The viewer is modal and owned by this window, and it gets the full file path stored
            // in the row's Tag.
            MessageViewer f = new MessageViewer((string)ltvResult.SelectedItems[0].Tag);
            f.ShowDialog(this);
        }

        private void ltvResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Open is enabled only with a tagged row selected, which tsbOpen_Click relies on when
            // it reads SelectedItems[0].
            tsbOpen.Enabled = ltvResult.SelectedItems.Count > 0 && ltvResult.SelectedItems[0].Tag != null;
        }
        /// <summary>
        /// Double-clicking goes through the same enabled check as the Open button, so it never
        /// opens a viewer without a tagged selection.
        /// </summary>
        private void ltvResult_DoubleClick(object sender, EventArgs e)
        {
            if (tsbOpen.Enabled)
            {
                tsbOpen_Click(sender, e);
            }
        }
		/// <summary>
		/// Disposing components also releases the inspector, which was created with that container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanMessages));
            this.ltvResult = new System.Windows.Forms.ListView();
            this.fileName = new System.Windows.Forms.ColumnHeader();
            this.subject = new System.Windows.Forms.ColumnHeader();
            this.email = new System.Windows.Forms.ColumnHeader();
            this.category = new System.Windows.Forms.ColumnHeader();
            this.type = new System.Windows.Forms.ColumnHeader();
            this.deleted = new System.Windows.Forms.ColumnHeader();
            this.action = new System.Windows.Forms.ColumnHeader();
            this.dcode = new System.Windows.Forms.ColumnHeader();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.chkDelete = new System.Windows.Forms.CheckBox();
            this.btnCustomSignature = new System.Windows.Forms.ToolStripButton();
            this.btnAbort = new System.Windows.Forms.ToolStripButton();
            this.btnScan = new System.Windows.Forms.ToolStripButton();
            this.bounceFilter = new ComponentPro.Net.Mail.BounceInspector(this.components);
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.toolbarMain = new System.Windows.Forms.ToolStrip();
            this.tsbOpen = new System.Windows.Forms.ToolStripButton();
            this.toolbarMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // ltvResult
            // 
            this.ltvResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ltvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileName,
            this.subject,
            this.email,
            this.category,
            this.type,
            this.deleted,
            this.action,
            this.dcode});
            this.ltvResult.FullRowSelect = true;
            this.ltvResult.GridLines = true;
            this.ltvResult.Location = new System.Drawing.Point(7, 100);
            this.ltvResult.Name = "ltvResult";
            this.ltvResult.Size = new System.Drawing.Size(625, 317);
            this.ltvResult.TabIndex = 10;
            this.ltvResult.UseCompatibleStateImageBehavior = false;
            this.ltvResult.View = System.Windows.Forms.View.Details;
            this.ltvResult.SelectedIndexChanged += new System.EventHandler(this.ltvResult_SelectedIndexChanged);
            this.ltvResult.DoubleClick += new System.EventHandler(this.ltvResult_DoubleClick);
            // 
            // fileName
            // 
            this.fileName.Text = "File";
            this.fileName.Width = 100;
            // 
            // subject
            // 
            this.subject.Text = "Subject";
            this.subject.Width = 120;
            // 
            // email
            // 
            this.email.Text = "Email";
            this.email.Width = 120;
            // 
            // category
            // 
            this.category.Text = "Category";
            this.category.Width = 100;
            // 
            // type
            // 
            this.type.Text = "Type";
            this.type.Width = 100;
            // 
            // deleted
            // 
            this.deleted.Text = "Deleted";
            // 
            // action
            // 
            this.action.Text = "DSN-Action";
            // 
            // dcode
            // 
            this.dcode.Text = "DSN-DiagnosticCode";
            this.dcode.Width = 140;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(604, 51);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(28, 21);
            this.btnBrowse.TabIndex = 11;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtPath
            // 
            this.txtPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPath.Location = new System.Drawing.Point(99, 52);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(499, 20);
            this.txtPath.TabIndex = 1;
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(8, 49);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(88, 26);
            this.lblName.TabIndex = 9;
            this.lblName.Text = "Path to Messages:";
            // 
            // chkDelete
            // 
            this.chkDelete.AutoSize = true;
            this.chkDelete.Location = new System.Drawing.Point(99, 77);
            this.chkDelete.Name = "chkDelete";
            this.chkDelete.Size = new System.Drawing.Size(125, 17);
            this.chkDelete.TabIndex = 3;
            this.chkDelete.Text = "Delete hard bounces";
            // 
            // btnCustomSignature
            // 
            this.btnCustomSignature.Image = ((System.Drawing.Image)(resources.GetObject("btnCustomSignature.Image")));
            this.btnCustomSignature.Name = "btnCustomSignature";
            this.btnCustomSignature.Size = new System.Drawing.Size(183, 36);
            this.btnCustomSignature.Text = "Custom Bounce Signatures...";
            this.btnCustomSignature.Click += new System.EventHandler(this.btnCustomSignature_Click);
            // 
            // btnAbort
            // 
            this.btnAbort.Enabled = false;
            this.btnAbort.Image = ((System.Drawing.Image)(resources.GetObject("btnAbort.Image")));
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(70, 36);
            this.btnAbort.Text = "Abort";
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // btnScan
            // 
            this.btnScan.Image = ((System.Drawing.Image)(resources.GetObject("btnScan.Image")));
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(116, 36);
            this.btnScan.Text = "Scan Messages";
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // bounceFilter
            // 
            this.bounceFilter.Processed += new ComponentPro.Net.Mail.ProcessedEventHandler(this.bounceFilter_Processed);
            this.bounceFilter.Progress += new ComponentPro.Net.Mail.ProgressEventHandler(this.bounceFilter_Progress);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(7, 423);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(625, 15);
            this.progressBar.TabIndex = 11;
            // 
            // toolbarMain
            // 
            this.toolbarMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnScan,
            this.btnAbort,
            this.tsbOpen,
            this.btnCustomSignature});
            this.toolbarMain.Location = new System.Drawing.Point(0, 0);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.Size = new System.Drawing.Size(639, 39);
            this.toolbarMain.TabIndex = 12;
            // 
            // tsbOpen
            // 
            this.tsbOpen.Enabled = false;
            this.tsbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpen.Image")));
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Size = new System.Drawing.Size(114, 36);
            this.tsbOpen.Text = "Open Message";
            this.tsbOpen.Click += new System.EventHandler(this.tsbOpen_Click);
            // 
            // ScanMessages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(639, 444);
            this.Controls.Add(this.ltvResult);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.chkDelete);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.toolbarMain);
            this.Name = "ScanMessages";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultimate Bounce Inspector - Scan Messages";
            this.toolbarMain.ResumeLayout(false);
            this.toolbarMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

	    private IContainer components;
        private System.Windows.Forms.TextBox txtPath;
	    private System.Windows.Forms.ToolStripButton btnScan;
	    private System.Windows.Forms.Label lblName;
	    private System.Windows.Forms.Button btnBrowse;
	    private System.Windows.Forms.ToolStripButton btnCustomSignature;
	    private System.Windows.Forms.CheckBox chkDelete;
	    /// <summary>
	    /// Created in InitializeComponent with the components container. Its Progress and Processed
	    /// handlers are wired there, and its completion handler is wired in the constructor.
	    /// </summary>
	    private BounceInspector bounceFilter;
        private System.Windows.Forms.ListView ltvResult;
        private System.Windows.Forms.ColumnHeader email;
        private System.Windows.Forms.ColumnHeader category;
        private System.Windows.Forms.ColumnHeader type;
        private System.Windows.Forms.ColumnHeader deleted;
        private System.Windows.Forms.ColumnHeader fileName;
        private System.Windows.Forms.ColumnHeader subject;
        private System.Windows.Forms.ColumnHeader dcode;
        private System.Windows.Forms.ColumnHeader action;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ToolStripButton btnAbort;
        private ToolStrip toolbarMain;
        private ToolStripButton tsbOpen;
	}

    /// <summary>
    /// Settings for one custom bounce signature.
    /// </summary>
    public class SignatureInfo
    {
        public int Index;
        public string RegexPattern;
        public int CategoryCode;
        public int TypeCode;
        public bool Delete;
        public BounceSignaturePart SignaturePart;
    }
}
