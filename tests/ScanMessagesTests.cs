/*
 * Drives the ScanMessages window end to end through Ui: each test runs inside Ui.Run on the shared
 * UI thread, sets private controls found by name, clicks buttons, and waits in Ui.Scan until a
 * scan's dialogs have been shown and closed. The dialog texts Ui records are the main thing
 * asserted, along with rows read by Ui.Row and files left on disk. Tests that open more dialogs
 * pass a second callback that Ui's timer calls once for each new modal form. That callback must
 * close the form, or leave a way for it to close, or the wait in Ui.Scan runs until it times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComponentPro.Net.Mail;
using Microsoft.Win32;
using ScanImapSample;
using Xunit;

namespace ScanMessagesSample.Tests
{
    public class ScanMessagesTests
    {
        [Fact]
        public void Start_shows_the_Data_folder_then_the_settings_saved_on_close()
        {
            // Clears the saved settings so the window starts from its defaults; false means a key
            // that does not exist is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\ComponentPro\Samples\SampleScanImap", false);
            // A fresh folder used only as a distinct path that must survive the settings being
            // saved when Ui.Run closes the window.
            string saved = Ui.Temp();
            Ui.Run(form =>
            {
                Assert.Equal(form.DataDir, Ui.Get<TextBox>(form, "txtPath").Text);
                // This depends on the environment the tests are launched with, not on the window.
                Assert.StartsWith("/tmp/scanmessages-tests-home", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                Assert.False(Ui.Get<CheckBox>(form, "chkDelete").Checked);
                Ui.Get<TextBox>(form, "txtPath").Text = saved;
                Ui.Get<CheckBox>(form, "chkDelete").Checked = true;
            });
            // A new window: the first one was closed by Ui.Run, which saved the edited path and
            // the delete flag.
            Ui.Run(form =>
            {
                Assert.Equal(saved, Ui.Get<TextBox>(form, "txtPath").Text);
                Assert.True(Ui.Get<CheckBox>(form, "chkDelete").Checked);
            });
        }

        [Fact]
        public void Scan_lists_each_report_and_counts_the_bounces()
        {
            Ui.Run(form =>
            {
                // Only the summary dialog appears; it counts identified results against all
                // results, 2 of the 4 sample files, and only those 2 get rows.
                Assert.Equal(new[] { "2/4 bounced e-mails found." }, Ui.Scan(form, Ui.CopyData(), false));
                // Cells in order: file, subject, addresses, category, type, deleted flag, DSN
                // action, DSN diagnostic code.
                Assert.Equal(new[] { "failed.eml", "Undelivered Mail Returned to Sender", "jane@example.org", "Hard", "UserUnknown", "False", "Failed", "smtp; 550 5.1.1 No such user" },
                    Ui.Row(form, "failed.eml"));
                Assert.Equal(new[] { "delayed.eml", "Delayed Mail (still being retried)", "bob@example.net", "Soft", "MailboxFull", "False", "Delayed", "smtp; 452 4.2.2 Mailbox full" },
                    Ui.Row(form, "delayed.eml"));
                Assert.Equal(2, Ui.Get<ListView>(form, "ltvResult").Items.Count);
                Assert.True(Ui.Get<ToolStripButton>(form, "btnScan").Enabled);
            });
        }

        [Fact]
        public void Scan_refuses_an_empty_path_and_can_scan_again_after_a_missing_folder()
        {
            Ui.Run(form =>
            {
                // An empty path is refused with a prompt before any scan starts.
                Assert.Equal(new[] { "Please enter path to messages to scan" }, Ui.Scan(form, "", false));
                // A folder that does not exist makes the scan fail; the checks that follow confirm
                // the controls are restored, so the next scan can run.
                List<string> seen = Ui.Scan(form, Path.Combine(Ui.Temp(), "missing"), false);
                Assert.StartsWith("An error occurred: ", Assert.Single(seen));
                Assert.True(Ui.Get<ToolStripButton>(form, "btnScan").Enabled);
                Assert.False(Ui.Get<ToolStripButton>(form, "btnAbort").Enabled);
                Assert.True(Ui.Get<TextBox>(form, "txtPath").Enabled);
                Assert.Equal(new[] { "2/4 bounced e-mails found." }, Ui.Scan(form, Ui.CopyData(), false));
            });
        }

        [Fact]
        public void Abort_stops_a_running_scan()
        {
            Ui.Run(form =>
            {
                string dir = Ui.Temp();
                // 300 copies, named 000 to 299, make the scan long enough for the abort to land
                // before it ends.
                for (int i = 0; i < 300; i++)
                {
                    File.Copy(Path.Combine(Ui.Data, "failed.eml"), Path.Combine(dir, i.ToString("000") + ".eml"));
                }
                // whileScanning runs right after the scan button's click and before Ui.Scan starts
                // pumping messages, so Abort is clicked while the scan is running.
                List<string> seen = Ui.Scan(form, dir, false, f => Ui.Get<ToolStripButton>(f, "btnAbort").PerformClick());
                // Only the cancel dialog appears, with no summary, and fewer than 300 rows proves
                // that some files were never read.
                Assert.StartsWith("Operation has been cancelled by user. ", Assert.Single(seen));
                Assert.True(Ui.Get<ListView>(form, "ltvResult").Items.Count < 300);
            });
        }

        [Fact]
        public void Delete_hard_bounces_removes_the_failed_report_only()
        {
            Ui.Run(form =>
            {
                string dir = Ui.CopyData();
                // With delete on, the hard report's file is removed and its deleted cell reads
                // True, while the soft report's file stays.
                Ui.Scan(form, dir, true);
                Assert.Equal("True", Ui.Row(form, "failed.eml")[5]);
                Assert.False(File.Exists(Path.Combine(dir, "failed.eml")));
                Assert.Equal("False", Ui.Row(form, "delayed.eml")[5]);
                Assert.True(File.Exists(Path.Combine(dir, "delayed.eml")));
            });
        }

        [Fact]
        public void Errors_window_lists_the_files_that_did_not_parse()
        {
            List<string> errors = new List<string>();
            Ui.Run(form =>
            {
                string dir = Ui.Temp();
                // One empty file and one file that is not a message both fail to parse; plain.eml
                // parses but is no bounce, so the count is 0 of 3.
                File.WriteAllText(Path.Combine(dir, "empty.eml"), "");
                File.WriteAllText(Path.Combine(dir, "notes.txt"), "just some words\n");
                File.Copy(Path.Combine(Ui.Data, "plain.eml"), Path.Combine(dir, "plain.eml"));
                // Errors is the type name of the form, recorded because it is not a message box;
                // it appears before the summary.
                Assert.Equal(new[] { "Errors", "0/3 bounced e-mails found." }, Ui.Scan(form, dir, false));
            }, f =>
            {
                // Every modal form reaches this callback, the summary message box included, and
                // each one must be closed.
                if (f is Errors)
                {
                    errors.AddRange(Ui.Get<ListView>(f, "ltvErrors").Items.Cast<ListViewItem>().Select(i => i.Text + ": " + i.SubItems[1].Text));
                }
                f.Close();
            });
            Assert.Equal(new[] { "empty.eml: End of stream.", "notes.txt: Failed to parse message headers." }, errors);
        }

        [Fact]
        public void Open_Message_and_double_click_show_the_selected_message()
        {
            List<string> shown = new List<string>();
            Ui.Run(form =>
            {
                // Scans the shipped folder directly because nothing is deleted; from the expected
                // order, Items[1] is the failed report and Items[0] the delayed one.
                Ui.Scan(form, Ui.Data, false);
                ListView list = Ui.Get<ListView>(form, "ltvResult");
                list.Items[1].Selected = true;
                Ui.Get<ToolStripButton>(form, "tsbOpen").PerformClick();
                list.Items[1].Selected = false;
                list.Items[0].Selected = true;
                // OnDoubleClick is protected, so it is invoked by reflection to raise the list's
                // DoubleClick as a user would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
            }, f =>
            {
                if (f is MessageViewer)
                {
                    shown.Add(string.Join("|", new[] { "txtFrom", "txtTo", "txtSubject", "txtBody" }.Select(n => Ui.Get<TextBox>(f, n).Text.Trim())));
                }
                f.Close();
            });
            Assert.Equal(new[]
            {
                "\"Mail Delivery System\" <MAILER-DAEMON@mail.example.com>|sender@example.com|Undelivered Mail Returned to Sender|Your message could not be delivered to one or more recipients.",
                "\"Mail Delivery System\" <MAILER-DAEMON@mail.example.com>|sender@example.com|Delayed Mail (still being retried)|Delivery to the following recipient has been delayed."
            }, shown);
        }

        [Fact]
        public void Custom_signature_added_then_modified_in_the_dialogs_identifies_the_next_scans()
        {
            // opened counts how often the signature list dialog is shown; stayedOpen records
            // whether the Signature dialog was still visible after its refusals.
            int opened = 0;
            bool stayedOpen = false;
            Ui.Run(form =>
            {
                string dir = Ui.CopyData();
                // On the first click the callback adds a body-text signature, which also
                // identifies returned.eml, giving 3 of 4.
                Ui.Get<ToolStripButton>(form, "btnCustomSignature").PerformClick();
                Assert.Equal(new[] { "3/4 bounced e-mails found." }, Ui.Scan(form, dir, false));
                // The pattern's capture group fills the address cell; with no report, the action
                // is None and the diagnostic code is empty.
                Assert.Equal(new[] { "returned.eml", "Returned mail", "mike@example.org", "Unknown", "Recipient", "False", "None", "" }, Ui.Row(form, "returned.eml"));
                // On the second click the signature is changed to match a subject starting with
                // Lunch, so returned.eml drops out and plain.eml matches, with no address.
                Ui.Get<ToolStripButton>(form, "btnCustomSignature").PerformClick();
                Ui.Scan(form, dir, false);
                Assert.Null(Ui.Row(form, "returned.eml"));
                Assert.Equal(new[] { "plain.eml", "Lunch on Friday", "", "Unknown", "Recipient", "False", "None", "" }, Ui.Row(form, "plain.eml"));
            }, f =>
            {
                if (f is CustomSignatures)
                {
                    ListView list = Ui.Get<ListView>(f, "ltvSignatures");
                    // The count is compared before opened is incremented: 0 at the first showing
                    // and 1 at the second, which proves the added signature persisted.
                    Assert.Equal(opened++, list.Items.Count);
                    if (opened == 2)
                    {
                        list.Items[0].Selected = true;
                    }
                    // Add and Modify show the Signature dialog modally, so the Signature branches
                    // below run inside this call; afterwards the part column shows the chosen
                    // part.
                    Ui.Get<Button>(f, opened == 1 ? "btnAdd" : "btnModify").PerformClick();
                    Assert.Equal(opened == 1 ? "BodyText" : "Subject", list.Items[0].SubItems[3].Text);
                }
                else if (f is Signature && opened == 1)
                {
                    // Four OK presses, with one more field filled in before each, raise the four
                    // refusals in order; Skip(2) passes over the list dialog and the Signature
                    // dialog recorded before them.
                    Button ok = Ui.Get<Button>(f, "btnOK");
                    ok.PerformClick();
                    Ui.Get<TextBox>(f, "txtPattern").Text = @"<(\S+@\S+\w)>.*recipient unknown";
                    ok.PerformClick();
                    Ui.Get<ComboBox>(f, "cbxCategory").Text = "Unknown";
                    ok.PerformClick();
                    Ui.Get<ComboBox>(f, "cbxType").Text = "Recipient";
                    Ui.Get<CheckBox>(f, "chkContent").Checked = false;
                    ok.PerformClick();
                    Assert.Equal(new[] { "Please enter signature regex pattern", "Please choose a category", "Please choose a type", "Please choose at least one part (body text, html, subject,...)" },
                        Ui.Seen.Skip(2));
                    // The refusals must leave the dialog open once its modal loop has run again.
                    Timer later = new Timer { Interval = 300, Enabled = true };
                    // Once the modal loop is running again, this records whether the dialog is
                    // still shown, then re-checks the body-text part and presses OK to accept.
                    later.Tick += delegate
                    {
                        later.Dispose();
                        stayedOpen = f.Visible;
                        Ui.Get<CheckBox>(f, "chkContent").Checked = true;
                        ok.PerformClick();
                    };
                    // Returns so that f.Close() is skipped and the dialog closes only through OK.
                    return;
                }
                else if (f is Signature)
                {
                    // The second opening is filled from the selected signature, so the first
                    // pattern appears.
                    Assert.Equal(@"<(\S+@\S+\w)>.*recipient unknown", Ui.Get<TextBox>(f, "txtPattern").Text);
                    Ui.Get<TextBox>(f, "txtPattern").Text = "^Lunch";
                    Ui.Get<CheckBox>(f, "chkContent").Checked = false;
                    Ui.Get<CheckBox>(f, "chkSubject").Checked = true;
                    Ui.Get<Button>(f, "btnOK").PerformClick();
                }
                f.Close();
            });
            Assert.Equal(2, opened);
            Assert.True(stayedOpen);
        }

        [Fact]
        public void Custom_signatures_run_before_or_after_the_report_and_delete_when_marked()
        {
            Ui.Run(form =>
            {
                BounceInspector filter = Ui.Get<BounceInspector>(form, "bounceFilter");
                filter.AddBounceCategory(2001, "Custom");
                filter.AddBounceType(2002, "Matched");
                // From the checks below, the fifth argument marks matches for deletion and the
                // sixth runs the signature before the report analysis.
                filter.AddSignature("Undelivered", BounceSignaturePart.Subject, 2001, 2002, false, true);
                filter.AddSignature("Delayed", BounceSignaturePart.Subject, 2001, 2002, true, false);
                filter.AddSignature("recipient unknown", BounceSignaturePart.BodyText, 2001, 2002, true, false);
                string dir = Ui.CopyData();
                Ui.Scan(form, dir, true);
                // Analyzed first, it wins over the hard report, and its unmarked delete keeps the file.
                Assert.Equal("Custom", Ui.Row(form, "failed.eml")[3]);
                Assert.Equal("False", Ui.Row(form, "failed.eml")[5]);
                Assert.True(File.Exists(Path.Combine(dir, "failed.eml")));
                // Analyzed after, it loses to the soft report.
                Assert.Equal("Soft", Ui.Row(form, "delayed.eml")[3]);
                Assert.True(File.Exists(Path.Combine(dir, "delayed.eml")));
                // The category and type names come from the registered codes; the address is empty
                // because this pattern has no capture group.
                Assert.Equal(new[] { "returned.eml", "Returned mail", "", "Custom", "Matched", "True", "None", "" }, Ui.Row(form, "returned.eml"));
                Assert.False(File.Exists(Path.Combine(dir, "returned.eml")));
            });
        }

        [Fact]
        public void Browse_sets_the_chosen_folder()
        {
            string chosen = null;
            Ui.Run(form =>
            {
                // Starts from a temporary folder; the callback picks the tree's first node, whose
                // path must end up in txtPath.
                Ui.Get<TextBox>(form, "txtPath").Text = Ui.Temp();
                Ui.Get<Button>(form, "btnBrowse").PerformClick();
                Assert.Equal(chosen, Ui.Get<TextBox>(form, "txtPath").Text);
            }, f =>
            {
                TreeView tree = f.Controls.OfType<TreeView>().Single();
                tree.SelectedNode = tree.Nodes[0];
                // The node keeps its path in a private realPath field of its type, which is read
                // by reflection.
                chosen = (string)tree.Nodes[0].GetType().GetField("realPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree.Nodes[0]);
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            // Catches a dialog that was never handled or a node that has no path.
            Assert.NotNull(chosen);
        }
    }
}
