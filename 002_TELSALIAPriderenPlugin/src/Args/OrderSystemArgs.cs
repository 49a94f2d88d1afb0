/*
 * Request body type with no properties, used for the order, print and search dialog calls.
 */
namespace TELSALIA.Prideren.Plugin.Args
{
    public class OrderSystemArgs
    {
    }
}
