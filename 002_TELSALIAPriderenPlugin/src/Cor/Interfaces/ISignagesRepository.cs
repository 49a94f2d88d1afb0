/*
 * Declares the signage calls the plug-in makes against the service. CORSignagesRepository
 * implements them over HTTP, so callers depend only on this contract.
 */
using System.IO;
using SELTARIX.Library.Cor.Context.Interfaces;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Classes;

namespace TELSALIA.Prideren.Plugin.Context.Interfaces
{
    /// <summary>
    /// The vendor's signages on the service: the editor dialogs, the signage itself, its PDF and thumbnail.
    /// </summary>
    public interface ISignagesRepository : IRepository
    {
        Signage.Dialog CreateDialog(CreateSignageArgs args);
        Signage.Dialog EditDialog(long signageId);
        /// <summary>
        /// The _PD overloads take a project id rather than a signage id.
        /// </summary>
        Signage.Dialog EditDialog_PD(long projectId);
        Signage.Dialog RecreateDialog(long signageId, CreateSignageArgs args);
        Signage.Dialog RecreateDialog_PD(long projectId, CreateSignageArgs args);
        Signage Get(long id);
        Stream DownloadPdf(long id, DownloadPdfArgs args);
        /// <summary>
        /// Besides the image stream, passes out through hash the value the service sends for the
        /// thumbnail; CORSignagesRepository leaves it null when none is sent.
        /// </summary>
        Stream Thumbnail(long id, int width, int height, out string hash);
        Signage.Dialog OrderSystemDialog(OrderSystemArgs args);
        Signage.Dialog PrintSystemDialog(OrderSystemArgs args);
        Signage.Dialog SearchDialog(OrderSystemArgs args);
    }
}
