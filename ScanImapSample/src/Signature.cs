/*
 * Provides a modal dialog for entering a regex bounce signature: the pattern text, which message
 * parts it checks, whether matching messages are deleted, and the bounce category and type it
 * reports. The constructor fills the category and type combo boxes with names from the
 * BounceInspector's collections. OnLoad copies the caller's property values into the controls, but
 * only in modify mode. The OK handler validates the input and turns the checkboxes back into a
 * combined part value. Category or type names that match no existing entry are added to the
 * inspector under codes from a counter shared by all instances, so OK can change the inspector as
 * well as the dialog's properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Net.Mail;

namespace ScanImapSample {
    /// <summary>
    /// Dialog that adds or edits one custom bounce signature on the given BounceInspector. Callers
    /// set the code, pattern, part and delete properties before showing it and read them back after
    /// it closes with OK.
    /// </summary>
    public class Signature : System.Windows.Forms.Form {
        // required designer variable
        private System.ComponentModel.Container components;
        private Button btnOK;
        private Button btnCancel;
        private GroupBox grbSignature;
        private GroupBox grbGeneral;
        private Label lblExample;
        private CheckBox chkContent;
        private CheckBox chkSubject;
        private TextBox txtPattern;
        private Label lblPattern;
        /// <summary>
        /// The OK handler adds new categories and types through this reference, so those additions
        /// are made on the inspector the caller passed in.
        /// </summary>
        private ComponentPro.Net.Mail.BounceInspector _filter;
        private CheckBox chkAnalyzeFirst;
        //the initial mode is add
        private bool _modifyMode = false;
        private CheckBox chkDelete;
        /// <summary>
        /// Shared by every instance of this dialog and by both categories and types. It is
        /// incremented before each use, so the first new code is 1001, and a new category and a new
        /// type added in one click get 1001 and 1002.
        /// </summary>
        private static int _uniqueCode = 1000; //this will only be used when adding a brand new pattern to the sets so that the pattern will have unique codes
        #region " Windows Form Designer generated code "
        /// <summary>
        /// Codes are compared against _categoryCode and _typeCode as they stand when the
        /// constructor runs, which is before any property setter can be called on this instance. In
        /// modify mode, OnLoad later reselects both names by code.
        /// </summary>
        public Signature( ComponentPro.Net.Mail.BounceInspector filter, bool modifyMode ) {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // populate the ddl for the category and type
            this._filter = filter;
            // Only names go into the combo box. OK maps the chosen text back to a code by name.
            foreach ( BounceCategory c in this._filter.BounceCategories.Values ) {
                // Both combo boxes have Sorted set in the designer, so names appear alphabetically
                // whatever the collection order.
                this.cbxCategory.Items.Add( c.Name );
                if ( c.Code == this._categoryCode ) {
                    this.cbxCategory.Text = c.Name;
                }
            }
            foreach ( BounceType t in this._filter.BounceTypes.Values ) {
                this.cbxType.Items.Add( t.Name );
                if ( t.Code == this._typeCode ) {
                    this.cbxType.Text = t.Name;
                }
            }
            // OnLoad reads this flag, so it must be set before the form is first shown.
            this._modifyMode = modifyMode;
        }

        /// <summary>
        /// In add mode the controls keep their designer defaults, so Pattern, Part and Delete
        /// values set by the caller are not shown.
        /// </summary>
        protected override void OnLoad( EventArgs e ) {
            base.OnLoad( e );
            // on the first load of this form, change the value of the controls based on the values of the
            // properties
            if ( this._modifyMode ) {
                this.Text = "Modify custom signature";
                this.txtPattern.Text = this._pattern;
                // Each box is ticked only if its flag is set in the combined part value. This
                // overrides the designer default of Body Text ticked.
                this.chkContent.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.BodyText ) == ComponentPro.Net.Mail.BounceSignaturePart.BodyText;
                this.chkSubject.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.Subject ) == ComponentPro.Net.Mail.BounceSignaturePart.Subject;
                this.chkBodyHtml.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.BodyHtml ) == ComponentPro.Net.Mail.BounceSignaturePart.BodyHtml;
                this.chkHeaders.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.Headers ) == ComponentPro.Net.Mail.BounceSignaturePart.Headers;
                this.chkAttachmentsName.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.AttachmentName ) == ComponentPro.Net.Mail.BounceSignaturePart.AttachmentName;
                this.chkAttachmentsContent.Checked = ( this._part & ComponentPro.Net.Mail.BounceSignaturePart.AttachmentContents ) == ComponentPro.Net.Mail.BounceSignaturePart.AttachmentContents;
                this.chkDelete.Checked = this._delete;
                // Disabled when editing, so CheckFirst keeps the checkbox's current state,
                // unticked by default.
                this.chkAnalyzeFirst.Enabled = false;
                // The lookup is by code, so in modify mode CategoryCode and TypeCode must hold
                // codes present in the inspector's collections before the form loads. This also
                // replaces any name chosen in the constructor.
                this.cbxCategory.Text = this._filter.BounceCategories[this._categoryCode].Name;
                this.cbxType.Text = this._filter.BounceTypes[this._typeCode].Name;
            }
            else {
                this.Text = "Add a new custom signature";
            }
        }

        public bool ModifyMode {
            get { return this._modifyMode; }
            set { this._modifyMode = value; }
        }
        /// <summary>
        /// The OK handler writes this back with the code of the matched or newly added category.
        /// </summary>
        public int CategoryCode {
            get { return this._categoryCode; }
            set { this._categoryCode = value; }
        }
        public int TypeCode {
            get { return this._typeCode; }
            set { this._typeCode = value; }
        }
        public string Pattern {
            get { return this._pattern; }
            set { this._pattern = value; }
        }

        /// <summary>
        /// This is set from the Delete Messages checkbox only when OK succeeds. In add mode that
        /// box starts unticked whatever this value is.
        /// </summary>
        public bool Delete {
            get { return this._delete; }
            set { this._delete = value; }
        }

        /// <summary>
        /// After OK this holds at least one flag, because an empty selection is rejected.
        /// </summary>
        public BounceSignaturePart Part {
            get { return this._part; }
            set { this._part = value; }
        }
        /// <summary>
        /// Read straight from the checkbox and not copied on OK, so it is only meaningful while the
        /// form still exists.
        /// </summary>
        public bool CheckFirst {
            get { return this.chkAnalyzeFirst.Checked; }
        }


        /// <remarks>Form overrides dispose to clean up the component list.</remarks>
        protected override void Dispose( bool disposing ) {
            // components is never assigned in this class, so the null check stops this branch from
            // failing. The child controls are disposed through the base call.
            if ( disposing ) {
                if ( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out two group boxes and the buttons. btnOK has DialogResult.None and btnCancel has
        /// Cancel, and they are the form's AcceptButton and CancelButton. So Enter runs the
        /// validating handler and Escape closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent() {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grbSignature = new System.Windows.Forms.GroupBox();
            this.chkHeaders = new System.Windows.Forms.CheckBox();
            this.chkAttachmentsContent = new System.Windows.Forms.CheckBox();
            this.chkAttachmentsName = new System.Windows.Forms.CheckBox();
            this.chkBodyHtml = new System.Windows.Forms.CheckBox();
            this.lblExample = new System.Windows.Forms.Label();
            this.chkContent = new System.Windows.Forms.CheckBox();
            this.chkSubject = new System.Windows.Forms.CheckBox();
            this.txtPattern = new System.Windows.Forms.TextBox();
            this.lblPattern = new System.Windows.Forms.Label();
            this.grbGeneral = new System.Windows.Forms.GroupBox();
            this.chkAnalyzeFirst = new System.Windows.Forms.CheckBox();
            this.chkDelete = new System.Windows.Forms.CheckBox();
            this.lblCategory = new System.Windows.Forms.Label();
            this.cbxCategory = new System.Windows.Forms.ComboBox();
            this.cbxType = new System.Windows.Forms.ComboBox();
            this.lblType = new System.Windows.Forms.Label();
            this.grbSignature.SuspendLayout();
            this.grbGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOK.Location = new System.Drawing.Point(248, 257);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 22;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(329, 257);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = "Cancel";
            // 
            // grbSignature
            // 
            this.grbSignature.Controls.Add(this.chkHeaders);
            this.grbSignature.Controls.Add(this.chkAttachmentsContent);
            this.grbSignature.Controls.Add(this.chkAttachmentsName);
            this.grbSignature.Controls.Add(this.chkBodyHtml);
            this.grbSignature.Controls.Add(this.lblExample);
            this.grbSignature.Controls.Add(this.chkContent);
            this.grbSignature.Controls.Add(this.chkSubject);
            this.grbSignature.Controls.Add(this.txtPattern);
            this.grbSignature.Controls.Add(this.lblPattern);
            this.grbSignature.Location = new System.Drawing.Point(8, 1);
            this.grbSignature.Name = "grbSignature";
            this.grbSignature.Size = new System.Drawing.Size(396, 156);
            this.grbSignature.TabIndex = 0;
            this.grbSignature.TabStop = false;
            this.grbSignature.Text = "Signature Regex Pattern";
            // 
            // chkHeaders
            // 
            this.chkHeaders.AutoSize = true;
            this.chkHeaders.Location = new System.Drawing.Point(244, 84);
            this.chkHeaders.Name = "chkHeaders";
            this.chkHeaders.Size = new System.Drawing.Size(115, 17);
            this.chkHeaders.TabIndex = 5;
            this.chkHeaders.Text = "Check on Headers";
            // 
            // chkAttachmentsContent
            // 
            this.chkAttachmentsContent.AutoSize = true;
            this.chkAttachmentsContent.Location = new System.Drawing.Point(69, 130);
            this.chkAttachmentsContent.Name = "chkAttachmentsContent";
            this.chkAttachmentsContent.Size = new System.Drawing.Size(175, 17);
            this.chkAttachmentsContent.TabIndex = 7;
            this.chkAttachmentsContent.Text = "Check on Attachments\' content";
            // 
            // chkAttachmentsName
            // 
            this.chkAttachmentsName.AutoSize = true;
            this.chkAttachmentsName.Location = new System.Drawing.Point(69, 107);
            this.chkAttachmentsName.Name = "chkAttachmentsName";
            this.chkAttachmentsName.Size = new System.Drawing.Size(165, 17);
            this.chkAttachmentsName.TabIndex = 6;
            this.chkAttachmentsName.Text = "Check on Attachments\' name";
            // 
            // chkBodyHtml
            // 
            this.chkBodyHtml.AutoSize = true;
            this.chkBodyHtml.Location = new System.Drawing.Point(69, 84);
            this.chkBodyHtml.Name = "chkBodyHtml";
            this.chkBodyHtml.Size = new System.Drawing.Size(132, 17);
            this.chkBodyHtml.TabIndex = 4;
            this.chkBodyHtml.Text = "Check on Body HTML";
            // 
            // lblExample
            // 
            this.lblExample.AutoSize = true;
            this.lblExample.Location = new System.Drawing.Point(66, 39);
            this.lblExample.Name = "lblExample";
            this.lblExample.Size = new System.Drawing.Size(200, 13);
            this.lblExample.TabIndex = 20;
            this.lblExample.Text = "e.g. <(\\S+@\\S+\\w)>.*recipient unknown";
            // 
            // chkContent
            // 
            this.chkContent.AutoSize = true;
            this.chkContent.Checked = true;
            this.chkContent.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkContent.Location = new System.Drawing.Point(244, 61);
            this.chkContent.Name = "chkContent";
            this.chkContent.Size = new System.Drawing.Size(123, 17);
            this.chkContent.TabIndex = 3;
            this.chkContent.Text = "Check on Body Text";
            // 
            // chkSubject
            // 
            this.chkSubject.AutoSize = true;
            this.chkSubject.Location = new System.Drawing.Point(69, 61);
            this.chkSubject.Name = "chkSubject";
            this.chkSubject.Size = new System.Drawing.Size(111, 17);
            this.chkSubject.TabIndex = 2;
            this.chkSubject.Text = "Check on Subject";
            // 
            // txtPattern
            // 
            this.txtPattern.Location = new System.Drawing.Point(69, 16);
            this.txtPattern.Name = "txtPattern";
            this.txtPattern.Size = new System.Drawing.Size(317, 20);
            this.txtPattern.TabIndex = 1;
            // 
            // lblPattern
            // 
            this.lblPattern.AutoSize = true;
            this.lblPattern.Location = new System.Drawing.Point(11, 19);
            this.lblPattern.Name = "lblPattern";
            this.lblPattern.Size = new System.Drawing.Size(49, 13);
            this.lblPattern.TabIndex = 19;
            this.lblPattern.Text = "Patterns:";
            // 
            // grbGeneral
            // 
            this.grbGeneral.Controls.Add(this.chkAnalyzeFirst);
            this.grbGeneral.Controls.Add(this.chkDelete);
            this.grbGeneral.Controls.Add(this.lblCategory);
            this.grbGeneral.Controls.Add(this.cbxCategory);
            this.grbGeneral.Controls.Add(this.cbxType);
            this.grbGeneral.Controls.Add(this.lblType);
            this.grbGeneral.Location = new System.Drawing.Point(8, 158);
            this.grbGeneral.Name = "grbGeneral";
            this.grbGeneral.Size = new System.Drawing.Size(396, 93);
            this.grbGeneral.TabIndex = 4;
            this.grbGeneral.TabStop = false;
            this.grbGeneral.Text = "General";
            // 
            // chkAnalyzeFirst
            // 
            this.chkAnalyzeFirst.AutoSize = true;
            this.chkAnalyzeFirst.Location = new System.Drawing.Point(69, 68);
            this.chkAnalyzeFirst.Name = "chkAnalyzeFirst";
            this.chkAnalyzeFirst.Size = new System.Drawing.Size(85, 17);
            this.chkAnalyzeFirst.TabIndex = 13;
            this.chkAnalyzeFirst.Text = "Analyze First";
            // 
            // chkDelete
            // 
            this.chkDelete.AutoSize = true;
            this.chkDelete.Location = new System.Drawing.Point(69, 46);
            this.chkDelete.Name = "chkDelete";
            this.chkDelete.Size = new System.Drawing.Size(108, 17);
            this.chkDelete.TabIndex = 12;
            this.chkDelete.Text = "Delete Messages";
            // 
            // lblCategory
            // 
            this.lblCategory.AutoSize = true;
            this.lblCategory.Location = new System.Drawing.Point(11, 21);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Size = new System.Drawing.Size(52, 13);
            this.lblCategory.TabIndex = 13;
            this.lblCategory.Text = "Category:";
            // 
            // cbxCategory
            // 
            this.cbxCategory.FormattingEnabled = true;
            this.cbxCategory.Location = new System.Drawing.Point(69, 18);
            this.cbxCategory.Name = "cbxCategory";
            this.cbxCategory.Size = new System.Drawing.Size(121, 21);
            this.cbxCategory.Sorted = true;
            this.cbxCategory.TabIndex = 10;
            // 
            // cbxType
            // 
            this.cbxType.FormattingEnabled = true;
            this.cbxType.Location = new System.Drawing.Point(265, 18);
            this.cbxType.Name = "cbxType";
            this.cbxType.Size = new System.Drawing.Size(121, 21);
            this.cbxType.Sorted = true;
            this.cbxType.TabIndex = 11;
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(213, 21);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(34, 13);
            this.lblType.TabIndex = 3;
            this.lblType.Text = "Type:";
            // 
            // Signature
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(410, 288);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grbSignature);
            this.Controls.Add(this.grbGeneral);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Signature";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Signature";
            this.grbSignature.ResumeLayout(false);
            this.grbSignature.PerformLayout();
            this.grbGeneral.ResumeLayout(false);
            this.grbGeneral.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The designer ticks only Body Text, so in add mode an untouched dialog yields BodyText
        /// alone.
        /// </summary>
        private ComponentPro.Net.Mail.BounceSignaturePart _part;
        private CheckBox chkBodyHtml;
        private CheckBox chkHeaders;
        private CheckBox chkAttachmentsContent;
        private CheckBox chkAttachmentsName;
        private Label lblCategory;
        private ComboBox cbxCategory;
        private ComboBox cbxType;
        private Label lblType;
        private string _pattern;
        private bool _delete;
        private int _categoryCode;
        private int _typeCode;

        /// <summary>
        /// The button carries no DialogResult of its own (under Mono a button's result closes the
        /// dialog even when this handler resets it), so the dialog stays open when validation
        /// fails, and OK is set only after every check passes.
        /// </summary>
        private void btnOK_Click( object sender, EventArgs e ) {
            //revert to no default behavior
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            //check for errors
            if ( this.txtPattern.Text.Length == 0 ) {
                // Checks run in the order pattern, category, type, part. The first failure shows a
                // message and returns with DialogResult still None, so the dialog stays open for
                // correction.
                MessageBox.Show( "Please enter signature regex pattern", "BounceInspector", MessageBoxButtons.OK );
                return;
            }
            // Only emptiness is checked, because the combo box accepts typed text. A name not in
            // the list is added further down.
            if ( this.cbxCategory.Text.Length == 0 ) {
                MessageBox.Show( "Please choose a category", "BounceInspector", MessageBoxButtons.OK );
                return;
            }
            if ( this.cbxType.Text.Length == 0 ) {
                MessageBox.Show( "Please choose a type", "BounceInspector", MessageBoxButtons.OK );
                return;
            }
            // Starts empty and ORs in one flag per ticked box. For example, Subject plus Headers
            // gives both flags, and nothing ticked stays NoPart and is rejected.
            this._part = ComponentPro.Net.Mail.BounceSignaturePart.NoPart;
            if ( this.chkContent.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.BodyText; }
            if ( this.chkSubject.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.Subject; }
            if ( this.chkBodyHtml.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.BodyHtml; }
            if ( this.chkHeaders.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.Headers; }
            if ( this.chkAttachmentsName.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.AttachmentName; }
            if ( this.chkAttachmentsContent.Checked ) { this._part |= ComponentPro.Net.Mail.BounceSignaturePart.AttachmentContents; }
            if ( this._part == ComponentPro.Net.Mail.BounceSignaturePart.NoPart ) {
                MessageBox.Show( "Please choose at least one part (body text, html, subject,...)", "BounceInspector", MessageBoxButtons.OK );
                return;
            }
            //no error found
            //check for the actual category and type code to pass on to the list
            bool isExisting = false;
            // The loop stops at the first case-insensitive match, so if two names differ only in
            // case, the first one enumerated wins.
            foreach ( BounceCategory c in this._filter.BounceCategories.Values ) {
                // Names are matched case-insensitively, so "Hard" reuses an existing "hard" entry
                // instead of creating a duplicate.
                if ( String.Compare( c.Name, this.cbxCategory.Text, true ) == 0 ) {
                    isExisting = true;
                    this._categoryCode = c.Code;
                    break;
                }
            }
            if ( !isExisting ) {
                // Unknown text typed into the combo box becomes a new category with the next
                // shared code.
                this._filter.AddBounceCategory( Signature._uniqueCode += 1, this.cbxCategory.Text );
                // The counter is read after the increment above, so the stored code equals the one
                // just passed to AddBounceCategory.
                this._categoryCode = Signature._uniqueCode;
            }
            // This reset is required. Left true from the category search, it would make an
            // unmatched type name skip AddBounceType and keep the old _typeCode.
            isExisting = false;
            foreach ( BounceType t in this._filter.BounceTypes.Values ) {
                if ( String.Compare( t.Name, this.cbxType.Text, true ) == 0 ) {
                    isExisting = true;
                    this._typeCode = t.Code;
                    break;
                }
            }
            if ( !isExisting ) {
                // This draws from the same counter as categories. With a starting value of 1000
                // and one new category already added in this click, the new type gets 1002.
                this._filter.AddBounceType( Signature._uniqueCode += 1, this.cbxType.Text );
                this._typeCode = Signature._uniqueCode;
            }
            // These two are copied only after every check passes, so on Cancel or a failed check
            // they keep the caller's values.
            this._delete = this.chkDelete.Checked;
            this._pattern = this.txtPattern.Text;
            // Setting DialogResult on a form shown with ShowDialog closes it and returns OK to the
            // caller.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
