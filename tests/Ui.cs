using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScanMessagesSample.Tests
{
    /// <summary>
    /// Runs the main window on one shared STA thread, hands each modal dialog that opens to the
    /// test from a timer, and reads the window's private controls.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// The text of each modal dialog shown in the current run: a message box's message, else the
        /// form's type name.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();

        /// <summary>
        /// Mono marshals the scan's events through a control of the first UI thread, so every
        /// window runs on this one thread.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static string Temp()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Shows a new ScanMessages window, runs the test on it and closes it, which saves its
        /// settings. Dialogs go to handle, or are closed.
        /// </summary>
        public static void Run(Action<ScanMessages> test, Action<Form> handle = null)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Work.Add(() =>
            {
                try
                {
                    Seen.Clear();
                    HashSet<Form> handled = new HashSet<Form>();
                    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
                    using (ScanMessages form = new ScanMessages())
                    {
                        timer.Tick += delegate
                        {
                            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && handled.Add(f)).ToList())
                            {
                                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                Seen.Add(text != null ? (string)text.GetValue(f) : f.GetType().Name);
                                f.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        (handle ?? (d => d.Close()))(f);
                                    }
                                    catch (Exception ex)
                                    {
                                        error = error ?? ex;
                                        f.Close();
                                    }
                                }));
                            }
                        };
                        timer.Start();
                        form.Show();
                        test(form);
                        form.Close();
                    }
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                }
                done.Set();
            });
            done.WaitOne();
            if (error != null)
            {
                throw new Exception(error.ToString());
            }
        }

        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "Timed out: " + string.Join(", ", Seen) + " / " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + f.Modal)));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Scans the folder through the toolbar and returns the dialogs shown until the last one
        /// closed.
        /// </summary>
        public static List<string> Scan(ScanMessages form, string path, bool delete, Action<ScanMessages> whileScanning = null)
        {
            int before = Seen.Count;
            Get<TextBox>(form, "txtPath").Text = path;
            Get<CheckBox>(form, "chkDelete").Checked = delete;
            Get<ToolStripButton>(form, "btnScan").PerformClick();
            whileScanning?.Invoke(form);
            Until(() => Seen.Count > before && !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
            return Seen.Skip(before).ToList();
        }

        /// <summary>
        /// The sample messages that the program ships, copied beside the tests.
        /// </summary>
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        public static string CopyData()
        {
            string dir = Temp();
            foreach (string file in Directory.GetFiles(Data))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            return dir;
        }

        /// <summary>
        /// The cells of the result row of the named file, or null.
        /// </summary>
        public static string[] Row(ScanMessages form, string fileName)
        {
            ListViewItem item = Get<ListView>(form, "ltvResult").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == fileName);
            return item == null ? null : item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }
    }
}
