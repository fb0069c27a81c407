// Stand-in for the mail library's type of the same name (see the README).
using System;

namespace ComponentPro.Net.Mail
{
    public delegate void ProcessedEventHandler(object sender, ProcessedEventArgs e);

    /// <summary>
    /// Raised for each file that parsed; Current counts the files done, from 1 to Total.
    /// </summary>
    public class ProcessedEventArgs : EventArgs
    {
        internal ProcessedEventArgs(BounceResult result, int current, int total)
        {
            Result = result;
            Current = current;
            Total = total;
        }

        public BounceResult Result { get; }
        public int Current { get; }
        public int Total { get; }
    }
}
