namespace SELTARIX.Components.Classes
{
    /// <summary>
    /// An UpdateVar call kept on a field for later (InputField.LazyUpdateVars). Nothing fills the
    /// list yet, so it has no members.
    /// </summary>
    public class LazyUpdateVar
    {
    }
}
