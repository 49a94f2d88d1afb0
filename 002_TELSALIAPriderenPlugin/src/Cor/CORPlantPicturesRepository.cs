/*
 * Opens the plant-picture selection dialog: Select posts its args as the body to the select
 * endpoint through the shared CORContext and returns the reply as a Signage.Dialog.
 */
using RestSharp;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Classes;
using TELSALIA.Prideren.Plugin.Context.Interfaces;

namespace SELTARIX.Library.Cor.Context
{
    public class CORPlantPicturesRepository : CORRepository, IPlantPicturesRepository
    {
        public CORPlantPicturesRepository(CORContext context) : base(context) { }

        public Signage.Dialog Select(SelectPlantPictureArgs args)
        {
            return context.Execute<Signage.Dialog>(context.Request("api/plantpictures/dialogs/select", Method.POST, args));
        }
    }
}
