using SELTARIX.Library.Cor.Context.Interfaces;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Classes;

namespace TELSALIA.Prideren.Plugin.Context.Interfaces
{
    /// <summary>
    /// The plant pictures the service sells.
    /// </summary>
    public interface IPlantPicturesRepository : IRepository
    {
        Signage.Dialog Select(SelectPlantPictureArgs args);
    }
}
