/*
 * Declares nothing but a public parameterless constructor, so instances carry no data.
 */
namespace TELSALIA.Clone.Classes
{
    public class NullValue
    {
        public NullValue()
        {
        }
    }
}
