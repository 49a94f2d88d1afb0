namespace SELTARIX.Library.Cor.Context.Interfaces
{
    /// <summary>
    /// Marks a repository of the service that CORContextUOW.Repository&lt;T&gt;() can build on a CORContext.
    /// </summary>
    public interface IRepository
    {
    }
}
