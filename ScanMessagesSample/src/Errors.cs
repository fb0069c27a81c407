/*
 * Fills a two-column list, file name and error message, from a scan's results, with one row for
 * each result whose Error is set. The OK button is both AcceptButton and CancelButton, so Enter
 * and Esc both close the form.
 */
using System;
using System.IO;
using System.Windows.Forms;

using ComponentPro.Net.Mail;

namespace ScanMessagesSample
{
    /// <summary>
    /// Lists the files that a scan could not read, each with the reason.
    /// </summary>
    public class Errors : System.Windows.Forms.Form
    {
        public Errors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds a row for each result whose Error is set.
        /// </summary>
        public void SetErrors(BounceResultCollection result)
        {
            foreach (BounceResult r in result)
            {
                // A result without an Error adds nothing, so a scan with no failures leaves the
                // list empty. Rows are only ever appended, so a second call lists the errors
                // again.
                if (r.Error != null)
                {
                    // Only the file name, without its folder, and only the exception's Message are
                    // shown.
                    ltvErrors.Items.Add(new ListViewItem(new string[] { Path.GetFileName(r.FilePath), r.Error.Message }));
                }
            }
        }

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
            this.ltvErrors = new System.Windows.Forms.ListView();
            this.fileName = new System.Windows.Forms.ColumnHeader();
            this.error = new System.Windows.Forms.ColumnHeader();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ltvErrors
            // 
            this.ltvErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ltvErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileName,
            this.error});
            this.ltvErrors.FullRowSelect = true;
            this.ltvErrors.GridLines = true;
            this.ltvErrors.Location = new System.Drawing.Point(7, 7);
            this.ltvErrors.Name = "ltvErrors";
            this.ltvErrors.Size = new System.Drawing.Size(470, 220);
            this.ltvErrors.TabIndex = 0;
            this.ltvErrors.UseCompatibleStateImageBehavior = false;
            this.ltvErrors.View = System.Windows.Forms.View.Details;
            // 
            // fileName
            // 
            this.fileName.Text = "File";
            this.fileName.Width = 120;
            // 
            // error
            // 
            this.error.Text = "Error";
            this.error.Width = 330;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(402, 233);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // Errors
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(484, 263);
            this.Controls.Add(this.ltvErrors);
            this.Controls.Add(this.btnOK);
            this.MinimizeBox = false;
            this.Name = "Errors";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Files that could not be read";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView ltvErrors;
        private System.Windows.Forms.ColumnHeader fileName;
        private System.Windows.Forms.ColumnHeader error;
        private System.Windows.Forms.Button btnOK;
    }
}
