/*
 * An empty public class with no members.
 */
namespace VD_Locale
{
    public class Class1
    {
    }
}
