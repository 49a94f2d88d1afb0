/*
 * Alias that applies to one type only: CanHandle requires the full name of the object's type,
 * taken from GetTypeNoProxy, to equal the stored type string exactly.
 */
using TELSALIA.Clone.Extensions;

namespace TELSALIA.Clone.Attributes
{
    public class NameAliasExAttribute : NameAliasAttribute
    {
        public string type { get; set; }

        public NameAliasExAttribute(string type, string name)
            : base()
        {
            Names = new string[] { name };
            this.type = type;
        }

        public override bool CanHandle(object from)
        {
            return from.GetTypeNoProxy().FullName == type;

        }
    }
}
