/*
 * Keeps three things in step: the BounceInspector's custom signatures, the caller's list of
 * SignatureInfo records, and the rows of the list view. The constructor adds one row for each
 * record already in the list. Add registers the signature with the inspector first, stores the
 * returned index in a new record, then appends the record and its row. Modify sends the dialog's
 * values to the inspector under that stored index, then overwrites the record and replaces its
 * row. Removing, sorting or inserting rows without doing the same to the list would make Modify
 * edit the wrong record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentPro.Net.Mail;
using ScanImapSample;

namespace ScanMessagesSample {
    /// <summary>
    /// Lists the custom bounce signatures added so far and adds or modifies them through the
    /// Signature dialog. Each row stands at the same index as its SignatureInfo in the list, and
    /// SignatureInfo.Index is the signature's index on the BounceInspector.
    /// </summary>
    public class CustomSignatures : System.Windows.Forms.Form {
        // required designer variable
        private System.ComponentModel.Container components;
        private ListView ltvSignatures;
        private ColumnHeader pattern;
        private ColumnHeader category;
        private ColumnHeader type;
        private ColumnHeader parts;
        private ColumnHeader delete;
        private Button btnAdd;
        private Button btnModify;
        private Button btnClose;
        /// <summary>
        /// Passed on to each Signature dialog; its BounceCategories and BounceTypes give the names
        /// shown in the Category and Type columns.
        /// </summary>
        private BounceInspector _filter;
        /// <summary>
        /// The caller's own list, not a copy, so signatures added here are still in it after the
        /// form closes.
        /// </summary>
        private List<SignatureInfo> _signatures;

        public CustomSignatures( BounceInspector filter, List<SignatureInfo> signatures ) {
            InitializeComponent();
            this._filter = filter;
            this._signatures = signatures;
            foreach ( SignatureInfo info in signatures ) {
                this.ltvSignatures.Items.Add( this.CreateItem( info ) );
            }
        }

        /// <summary>
        /// Cells follow the column order Pattern, Category, Type, Parts, Delete, and the category
        /// and type codes are shown by their names, looked up through the inspector.
        /// </summary>
        private ListViewItem CreateItem( SignatureInfo info ) {
            return new ListViewItem( new string[] {
                info.RegexPattern,
                this._filter.BounceCategories[info.CategoryCode].Name,
                this._filter.BounceTypes[info.TypeCode].Name,
                info.SignaturePart.ToString(),
                info.Delete.ToString() } );
        }

        /// <summary>
        /// Takes the values that the Signature dialog closed with.
        /// </summary>
        private static void CopyFromDialog( SignatureInfo info, Signature f ) {
            // CheckFirst is not taken here. It reaches the inspector only through AddSignature in
            // btnAdd_Click, and UpdateSignature is called without it.
            info.RegexPattern = f.Pattern;
            info.SignaturePart = f.Part;
            info.CategoryCode = f.CategoryCode;
            info.TypeCode = f.TypeCode;
            info.Delete = f.Delete;
        }

        private void btnAdd_Click( object sender, EventArgs e ) {
            using ( Signature f = new Signature( this._filter, false ) ) {
                if ( f.ShowDialog( this ) == DialogResult.OK ) {
                    SignatureInfo info = new SignatureInfo();
                    // CheckFirst is read from the dialog's checkbox, so it is read before the dialog is disposed.
                    info.Index = this._filter.AddSignature( f.Pattern, f.Part, f.CategoryCode, f.TypeCode, f.Delete, f.CheckFirst );
                    // Index was set just above from AddSignature and is not among the copied
                    // values, so it keeps that value.
                    CopyFromDialog( info, f );
                    // Record and row are both appended, so they land at the same position: the
                    // fourth signature goes to list index 3 and to row 3.
                    this._signatures.Add( info );
                    this.ltvSignatures.Items.Add( this.CreateItem( info ) );
                }
            }
        }

        private void btnModify_Click( object sender, EventArgs e ) {
            // With nothing selected the click does nothing. MultiSelect is off, so at most one row
            // can be selected.
            if ( this.ltvSignatures.SelectedIndices.Count == 0 ) {
                return;
            }
            int row = this.ltvSignatures.SelectedIndices[0];
            SignatureInfo info = this._signatures[row];
            using ( Signature f = new Signature( this._filter, true ) ) {
                // The dialog starts from the record's values, so pressing OK without edits writes
                // the same values back.
                f.CategoryCode = info.CategoryCode;
                f.TypeCode = info.TypeCode;
                f.Pattern = info.RegexPattern;
                f.Part = info.SignaturePart;
                f.Delete = info.Delete;
                if ( f.ShowDialog( this ) == DialogResult.OK ) {
                    // The inspector's signature is found by the Index kept in the record, while
                    // the row is used only to find the record.
                    this._filter.UpdateSignature( info.Index, f.Pattern, f.Part, f.CategoryCode, f.TypeCode, f.Delete );
                    CopyFromDialog( info, f );
                    // The item is replaced at the same row, so rows and records stay at matching
                    // positions.
                    this.ltvSignatures.Items[row] = this.CreateItem( info );
                }
            }
        }

        /// <remarks>Form overrides dispose to clean up the component list.</remarks>
        protected override void Dispose( bool disposing ) {
            if ( disposing ) {
                if ( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region " Windows Form Designer generated code "
        /// <summary>
        /// btnClose has no Click handler. Because its DialogResult is Cancel and it is the
        /// CancelButton, a click or Esc closes the form when it is shown as a dialog.
        /// </summary>
        private void InitializeComponent() {
            this.ltvSignatures = new System.Windows.Forms.ListView();
            this.pattern = new System.Windows.Forms.ColumnHeader();
            this.category = new System.Windows.Forms.ColumnHeader();
            this.type = new System.Windows.Forms.ColumnHeader();
            this.parts = new System.Windows.Forms.ColumnHeader();
            this.delete = new System.Windows.Forms.ColumnHeader();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnModify = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ltvSignatures
            // 
            this.ltvSignatures.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pattern,
            this.category,
            this.type,
            this.parts,
            this.delete});
            this.ltvSignatures.FullRowSelect = true;
            this.ltvSignatures.GridLines = true;
            this.ltvSignatures.HideSelection = false;
            this.ltvSignatures.Location = new System.Drawing.Point(8, 8);
            this.ltvSignatures.MultiSelect = false;
            this.ltvSignatures.Name = "ltvSignatures";
            this.ltvSignatures.Size = new System.Drawing.Size(520, 220);
            this.ltvSignatures.TabIndex = 0;
            this.ltvSignatures.UseCompatibleStateImageBehavior = false;
            this.ltvSignatures.View = System.Windows.Forms.View.Details;
            // 
            // pattern
            // 
            this.pattern.Text = "Pattern";
            this.pattern.Width = 170;
            // 
            // category
            // 
            this.category.Text = "Category";
            this.category.Width = 80;
            // 
            // type
            // 
            this.type.Text = "Type";
            this.type.Width = 80;
            // 
            // parts
            // 
            this.parts.Text = "Parts";
            this.parts.Width = 130;
            // 
            // delete
            // 
            this.delete.Text = "Delete";
            this.delete.Width = 55;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(291, 234);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnModify
            // 
            this.btnModify.Location = new System.Drawing.Point(372, 234);
            this.btnModify.Name = "btnModify";
            this.btnModify.Size = new System.Drawing.Size(75, 23);
            this.btnModify.TabIndex = 2;
            this.btnModify.Text = "Modify...";
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(453, 234);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            // 
            // CustomSignatures
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(536, 265);
            this.Controls.Add(this.ltvSignatures);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnModify);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomSignatures";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Bounce Signatures";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
