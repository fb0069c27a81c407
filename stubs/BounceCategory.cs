// Stand-in for the mail library's type of the same name (see the README).
namespace ComponentPro.Net.Mail
{
    public class BounceCategory
    {
        internal BounceCategory(int code, string name)
        {
            Code = code;
            Name = name;
        }

        public int Code { get; }
        public string Name { get; }
    }
}
