// Stand-in for the mail library's type of the same name (see the README).
namespace ComponentPro.Net.Mail
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// Raised for every file, parsed or not.
    /// </summary>
    public class ProgressEventArgs : ProcessedEventArgs
    {
        internal ProgressEventArgs(BounceResult result, int current, int total) : base(result, current, total)
        {
        }
    }
}
