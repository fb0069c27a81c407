// Stand-in for the mail library's type of the same name (see the README).
using System.Collections.Generic;
using System.Linq;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// One result for each file read. CancelledIndex is the index of the first file not read after
    /// a cancel, else -1.
    /// </summary>
    public class BounceResultCollection : List<BounceResult>
    {
        public BounceResultCollection()
        {
            CancelledIndex = -1;
        }

        public int BounceCount
        {
            get { return this.Count(r => r.Identified); }
        }

        public bool HasErrors
        {
            get { return this.Any(r => r.Error != null); }
        }

        public int CancelledIndex { get; internal set; }
    }
}
