/*
 * Three operation kinds; the name clashes with System.Action when both namespaces are imported.
 */
namespace SELTARIX.Library.Types
{
    public enum Action
    {
        Create,
        Edit,
        Delete
    }
}
