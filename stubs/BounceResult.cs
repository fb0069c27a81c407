// Stand-in for the mail library's type of the same name (see the README).
using System;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// What a scan found in one file. MailMessage is null and Error set when the file did not parse.
    /// </summary>
    public class BounceResult
    {
        internal BounceResult(string filePath)
        {
            FilePath = filePath;
            Addresses = new string[0];
            Dsn = new Dsn(null);
        }

        public string FilePath { get; }
        public MailMessage MailMessage { get; internal set; }
        public bool Identified { get; internal set; }
        public string[] Addresses { get; internal set; }
        public BounceCategory BounceCategory { get; internal set; }
        public BounceType BounceType { get; internal set; }
        public bool FileDeleted { get; internal set; }
        public Dsn Dsn { get; internal set; }
        public Exception Error { get; internal set; }
    }
}
