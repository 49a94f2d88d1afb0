/*
 * Calls the signage endpoints of the service through the shared CORContext. Each method builds a
 * request with context.Request from a relative path, an HTTP method and an optional body, fills
 * the {id} segment or query values, and runs it with context.Execute. Typed Execute<T> returns the
 * deserialised dialog or signage, while the untyped call hands back the raw response. The _PD
 * methods address the dialog by a projectId query value instead of a signage id in the path.
 */
using System.IO;
using System.Linq;
using RestSharp;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Classes;
using TELSALIA.Prideren.Plugin.Context.Interfaces;

namespace SELTARIX.Library.Cor.Context
{
    public class CORSignagesRepository : CORRepository, ISignagesRepository
    {
        public CORSignagesRepository(CORContext context) : base(context) { }

        public Signage.Dialog CreateDialog(CreateSignageArgs args)
        {
            return context.Execute<Signage.Dialog>(context.Request("api/signages/dialogs/create", Method.POST, args));
        }

        public Signage.Dialog EditDialog(long signageId)
        {
            var request = context.Request("api/signages/{id}/dialogs/edit", Method.GET);
            // For example, EditDialog(42) requests api/signages/42/dialogs/edit.
            request.AddUrlSegment("id", signageId);
            return context.Execute<Signage.Dialog>(request);
        }

        public Signage.Dialog EditDialog_PD(long projectId)
        {
            var request = context.Request("api/signages/dialogs/edit", Method.GET);
            request.AddQueryParameter("projectId", projectId.ToString());
            return context.Execute<Signage.Dialog>(request);
        }

        public Signage.Dialog RecreateDialog(long signageId, CreateSignageArgs args)
        {
            var request = context.Request("api/signages/{id}/dialogs/recreate", Method.POST, args);
            request.AddUrlSegment("id", signageId);
            return context.Execute<Signage.Dialog>(request);
        }

        public Signage.Dialog RecreateDialog_PD(long projectId, CreateSignageArgs args)
        {
            var request = context.Request("api/signages/dialogs/recreate", Method.POST, args);
            request.AddQueryParameter("projectId", projectId.ToString());
            return context.Execute<Signage.Dialog>(request);
        }

        public Signage Get(long id)
        {
            var request = context.Request("api/signages/{id}", Method.GET);
            request.AddUrlSegment("id", id);
            return context.Execute<Signage>(request);
        }

        public Stream DownloadPdf(long id, DownloadPdfArgs args)
        {
            var request = context.Request("api/signages/{id}/pdf", Method.GET);
            request.AddUrlSegment("id", id);
            // MaxImageDPI is sent as given, so args left unset send maxImageDpi=0.
            request.AddQueryParameter("maxImageDpi", args.MaxImageDPI.ToString());
            // The whole body is read before returning and wrapped in a MemoryStream, so callers
            // get a seekable stream that needs no open connection.
            return new MemoryStream(context.Execute(request).RawBytes);
        }

        public Stream Thumbnail(long id, int width, int height, out string hash)
        {
            var request = context.Request("api/signages/{id}/thumbnail", Method.GET);
            request.AddUrlSegment("id", id);
            request.AddQueryParameter("width", width.ToString());
            request.AddQueryParameter("height", height.ToString());
            var response = context.Execute(request);
            // The header name is matched case-insensitively, and hash is null when the header is
            // missing.
            hash = response.Headers.FirstOrDefault(h => string.Equals(h.Name, "X-Thumbnail-Hash", System.StringComparison.OrdinalIgnoreCase))?.Value?.ToString();
            return new MemoryStream(response.RawBytes);
        }

        /// <summary>
        /// The order, print and search dialogs all post OrderSystemArgs, which has no properties,
        /// as the body; only the path differs.
        /// </summary>
        public Signage.Dialog OrderSystemDialog(OrderSystemArgs args)
        {
            return context.Execute<Signage.Dialog>(context.Request("api/ordersystem/dialog", Method.POST, args));
        }

        public Signage.Dialog PrintSystemDialog(OrderSystemArgs args)
        {
            return context.Execute<Signage.Dialog>(context.Request("api/printsystem/dialog", Method.POST, args));
        }

        public Signage.Dialog SearchDialog(OrderSystemArgs args)
        {
            return context.Execute<Signage.Dialog>(context.Request("api/signages/dialogs/search", Method.POST, args));
        }
    }
}
