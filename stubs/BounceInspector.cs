// Stand-in for the mail library's BounceInspector (see the README): it reads a folder of saved
// messages through MimeKit and finds bounces by their delivery status report or by custom
// signatures.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MimeKit;

namespace ComponentPro.Net.Mail
{
    public class BounceInspector : Component
    {
        private const int Hard = 1;
        private const int Soft = 2;
        private const int General = 1;
        private const int UserUnknown = 2;
        private const int MailboxFull = 3;

        private class CustomSignature
        {
            public Regex Regex;
            public BounceSignaturePart Part;
            public int CategoryCode;
            public int TypeCode;
            public bool Delete;
            public bool CheckFirst;
        }

        private readonly List<CustomSignature> _signatures = new List<CustomSignature>();
        private volatile bool _cancel;

        public BounceInspector(IContainer container)
        {
            container.Add(this);
            BounceCategories = new Dictionary<int, BounceCategory>();
            BounceTypes = new Dictionary<int, BounceType>();
            AddBounceCategory(Hard, "Hard");
            AddBounceCategory(Soft, "Soft");
            AddBounceType(General, "General");
            AddBounceType(UserUnknown, "UserUnknown");
            AddBounceType(MailboxFull, "MailboxFull");
        }

        public Dictionary<int, BounceCategory> BounceCategories { get; }
        public Dictionary<int, BounceType> BounceTypes { get; }

        /// <summary>
        /// When set, the files of hard bounces and of custom matches marked delete are deleted.
        /// </summary>
        public bool AllowDelete { get; set; }

        public event ProcessedEventHandler Processed;
        public event ProgressEventHandler Progress;
        public event EventHandler<ExtendedAsyncCompletedEventArgs<BounceResultCollection>> ProcessMessagesCompleted;

        public void AddBounceCategory(int code, string name)
        {
            BounceCategories.Add(code, new BounceCategory(code, name));
        }

        public void AddBounceType(int code, string name)
        {
            BounceTypes.Add(code, new BounceType(code, name));
        }

        /// <summary>
        /// Signatures added with checkFirst are tried before the delivery status report, the others
        /// after it. Returns the index that UpdateSignature takes.
        /// </summary>
        public int AddSignature(string pattern, BounceSignaturePart part, int categoryCode, int typeCode, bool delete, bool checkFirst)
        {
            _signatures.Add(new CustomSignature { CheckFirst = checkFirst });
            UpdateSignature(_signatures.Count - 1, pattern, part, categoryCode, typeCode, delete);
            return _signatures.Count - 1;
        }

        public void UpdateSignature(int index, string pattern, BounceSignaturePart part, int categoryCode, int typeCode, bool delete)
        {
            CustomSignature signature = _signatures[index];
            signature.Regex = new Regex(pattern, RegexOptions.IgnoreCase);
            signature.Part = part;
            signature.CategoryCode = categoryCode;
            signature.TypeCode = typeCode;
            signature.Delete = delete;
        }

        /// <summary>
        /// Reads every file of the folder on a worker thread and raises the events on the caller's
        /// thread, waiting for each to be handled.
        /// </summary>
        public void ProcessMessagesAsync(string path)
        {
            _cancel = false;
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            ThreadPool.QueueUserWorkItem(delegate { ProcessMessages(path, operation); });
        }

        /// <summary>
        /// Stops the running scan before its next file.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        private void ProcessMessages(string path, AsyncOperation operation)
        {
            BounceResultCollection results = new BounceResultCollection();
            Exception error = null;
            try
            {
                string[] files = Directory.GetFiles(path);
                Array.Sort(files, StringComparer.Ordinal);
                for (int i = 0; i < files.Length; i++)
                {
                    if (_cancel)
                    {
                        results.CancelledIndex = i;
                        break;
                    }
                    BounceResult result = ProcessMessage(files[i]);
                    results.Add(result);
                    ProgressEventArgs e = new ProgressEventArgs(result, i + 1, files.Length);
                    // Sent, not posted: the scan keeps pace with the window, so a cancel stops it in time.
                    if (result.MailMessage != null)
                    {
                        operation.SynchronizationContext.Send(delegate { Processed?.Invoke(this, new ProcessedEventArgs(result, e.Current, e.Total)); }, null);
                    }
                    operation.SynchronizationContext.Send(delegate { Progress?.Invoke(this, e); }, null);
                }
            }
            catch (Exception ex)
            {
                error = ex;
                results = null;
            }
            ExtendedAsyncCompletedEventArgs<BounceResultCollection> completed = new ExtendedAsyncCompletedEventArgs<BounceResultCollection>(
                results, error, results != null && results.CancelledIndex != -1);
            operation.PostOperationCompleted(delegate { ProcessMessagesCompleted?.Invoke(this, completed); }, null);
        }

        private BounceResult ProcessMessage(string file)
        {
            BounceResult result = new BounceResult(file);
            MimeMessage message;
            try
            {
                message = MimeMessage.Load(file);
            }
            catch (Exception ex)
            {
                result.Error = ex;
                return result;
            }
            result.MailMessage = new MailMessage(message);
            MessageDeliveryStatus report = message.BodyParts.OfType<MessageDeliveryStatus>().FirstOrDefault();
            HeaderList fields = report == null ? null : report.StatusGroups.FirstOrDefault(g => g.Contains("Action") || g.Contains("Status"));
            result.Dsn = new Dsn(fields);
            string recipient = fields == null ? null : fields["Final-Recipient"];
            recipient = recipient == null ? "" : recipient.Substring(recipient.IndexOf(';') + 1).Trim();

            bool delete;
            if (!MatchSignatures(message, recipient, true, result, out delete) && !MatchReport(fields, recipient, result, out delete))
            {
                MatchSignatures(message, recipient, false, result, out delete);
            }
            if (AllowDelete && delete)
            {
                File.Delete(file);
                result.FileDeleted = true;
            }
            return result;
        }

        /// <summary>
        /// Action failed or a 5.x.x status is a hard bounce, delayed or 4.x.x a soft one; the
        /// status's middle digit gives the type.
        /// </summary>
        private bool MatchReport(HeaderList fields, string recipient, BounceResult result, out bool delete)
        {
            delete = false;
            string status = fields == null ? "" : (fields["Status"] ?? "").Trim();
            int category = result.Dsn.Action == DsnAction.Failed || status.StartsWith("5.") ? Hard
                : result.Dsn.Action == DsnAction.Delayed || status.StartsWith("4.") ? Soft : 0;
            if (category == 0)
            {
                return false;
            }
            string[] digits = status.Split('.');
            string subject = digits.Length > 1 ? digits[1] : "";
            Identify(result, category, subject == "1" ? UserUnknown : subject == "2" ? MailboxFull : General, recipient);
            delete = category == Hard;
            return true;
        }

        /// <summary>
        /// The first signature whose pattern matches one of its parts wins. Its first group gives
        /// the address, else the report's recipient.
        /// </summary>
        private bool MatchSignatures(MimeMessage message, string recipient, bool checkFirst, BounceResult result, out bool delete)
        {
            delete = false;
            foreach (CustomSignature signature in _signatures.Where(s => s.CheckFirst == checkFirst))
            {
                foreach (string text in Parts(message, signature.Part).Where(t => t != null))
                {
                    Match match = signature.Regex.Match(text);
                    if (match.Success)
                    {
                        Identify(result, signature.CategoryCode, signature.TypeCode, match.Groups.Count > 1 && match.Groups[1].Success ? match.Groups[1].Value : recipient);
                        delete = signature.Delete;
                        return true;
                    }
                }
            }
            return false;
        }

        private void Identify(BounceResult result, int categoryCode, int typeCode, string address)
        {
            result.Identified = true;
            result.BounceCategory = BounceCategories[categoryCode];
            result.BounceType = BounceTypes[typeCode];
            result.Addresses = new[] { address };
        }

        private static IEnumerable<string> Parts(MimeMessage message, BounceSignaturePart part)
        {
            if ((part & BounceSignaturePart.Subject) != 0)
            {
                yield return message.Subject;
            }
            if ((part & BounceSignaturePart.BodyText) != 0)
            {
                yield return message.TextBody;
            }
            if ((part & BounceSignaturePart.BodyHtml) != 0)
            {
                yield return message.HtmlBody;
            }
            if ((part & BounceSignaturePart.Headers) != 0)
            {
                yield return string.Join("\r\n", message.Headers.Select(h => h.Field + ": " + h.Value));
            }
            foreach (MimeEntity attachment in message.Attachments)
            {
                if ((part & BounceSignaturePart.AttachmentName) != 0)
                {
                    yield return attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name;
                }
                if ((part & BounceSignaturePart.AttachmentContents) != 0)
                {
                    yield return Contents(attachment);
                }
            }
        }

        private static string Contents(MimeEntity attachment)
        {
            if (attachment is MessagePart)
            {
                return ((MessagePart)attachment).Message?.ToString();
            }
            if (attachment is TextPart)
            {
                return ((TextPart)attachment).Text;
            }
            MimePart part = (MimePart)attachment;
            if (part.Content == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                part.Content.DecodeTo(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
