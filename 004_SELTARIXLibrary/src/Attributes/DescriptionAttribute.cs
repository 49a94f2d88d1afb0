/*
 * Redeclares the framework description attribute under this library's namespace, keeping both
 * constructors.
 */
namespace SELTARIX.Library.Attributes
{
    public class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public DescriptionAttribute() { }

        public DescriptionAttribute(string description) : base(description) { }
    }
}
