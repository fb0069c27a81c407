// Stand-in for the mail library's type of the same name (see the README). The stand-in has no
// licence of its own, and nothing in it throws this.
using System;

namespace ComponentPro.Licensing.BounceInspector
{
    public class UltimateLicenseException : Exception
    {
    }
}
