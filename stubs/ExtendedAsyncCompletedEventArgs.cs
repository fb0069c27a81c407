// Stand-in for the mail library's type of the same name (see the README).
using System;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Result can be read after a cancel too; it is null when Error is set.
    /// </summary>
    public class ExtendedAsyncCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        internal ExtendedAsyncCompletedEventArgs(T result, Exception error, bool cancelled) : base(error, cancelled, null)
        {
            Result = result;
        }

        public T Result { get; }
    }
}
