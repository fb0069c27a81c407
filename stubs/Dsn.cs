// Stand-in for the mail library's type of the same name (see the README).
using MimeKit;

namespace ComponentPro.Net.Mail
{
    public enum DsnAction
    {
        None,
        Failed,
        Delayed,
        Delivered,
        Relayed,
        Expanded
    }

    /// <summary>
    /// The per-recipient fields of a delivery status report (RFC 3464); Action None and an empty
    /// DiagnosticCode when the message holds no report.
    /// </summary>
    public class Dsn
    {
        internal Dsn(HeaderList fields)
        {
            DsnAction action;
            Action = fields != null && System.Enum.TryParse((fields["Action"] ?? "").Trim(), true, out action) ? action : DsnAction.None;
            DiagnosticCode = fields != null ? (fields["Diagnostic-Code"] ?? "").Trim() : "";
        }

        public DsnAction Action { get; }
        public string DiagnosticCode { get; }
    }
}
