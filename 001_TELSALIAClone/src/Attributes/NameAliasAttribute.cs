/*
 * Repeatable attribute that lists alternative names; the single-name constructor wraps its
 * argument in a one-element array. Subclasses narrow where it applies by overriding CanHandle,
 * which here accepts every object.
 */
namespace TELSALIA.Clone.Attributes
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public class NameAliasAttribute : System.Attribute
    {
        public string[] Names { get; set; }

        public NameAliasAttribute(string name)
        {
            Names = new string[] { name };
        }

        public NameAliasAttribute(params string[] names)
        {
            Names = names;
        }

        /// <summary>
        /// Can this attribute handle this object?
        /// </summary>
        public virtual bool CanHandle(object from)
        {
            return true;
        }
    }
}
