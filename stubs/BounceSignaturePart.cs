// Stand-in for the mail library's type of the same name (see the README).
using System;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// The parts of a message that a custom signature's pattern is tried on.
    /// </summary>
    [Flags]
    public enum BounceSignaturePart
    {
        NoPart = 0,
        Subject = 1,
        BodyText = 2,
        BodyHtml = 4,
        Headers = 8,
        AttachmentName = 16,
        AttachmentContents = 32
    }
}
