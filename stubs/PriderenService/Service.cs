// Stands in for the remote Prideren web service that the plug-in talks to: its routes, tokens and signages (in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriderenService
{
    public class Signage
    {
        public long SignageID { get; set; }
        public long? ProjectID { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public double WidthMm { get; set; }
        public double HeightMm { get; set; }
        public Dictionary<string, string> Fields { get; set; }
        public int Version { get; set; }
        public DateTime? Modified { get; set; }
        [JsonIgnore]
        public string Vendor { get; set; }
    }

    /// <summary>
    /// The body of create / recreate (the plug-in's CreateSignageArgs) and of the seed route (also Vendor, ProjectID, Name).
    /// </summary>
    public class SignageArgs
    {
        public string Vendor { get; set; }
        public long? ProjectID { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public double? WidthMm { get; set; }
        public double? HeightMm { get; set; }
        public Dictionary<string, string> Fields { get; set; }
    }

    public class Answer
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
    }

    public class Service
    {
        private delegate Answer Handler(HttpListenerRequest request, string[] values);

        private readonly object sync = new object();
        private readonly Dictionary<long, Signage> signages = new Dictionary<long, Signage>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> tickets = new Dictionary<string, string>();
        private readonly List<string> requests = new List<string>();
        private readonly List<Tuple<string, string[], Handler>> routes = new List<Tuple<string, string[], Handler>>();
        private long nextId = 1;
        private bool abort;

        public Service()
        {
            Route("GET", "plugin/login", Login);
            Route("GET", "plugin/editor/*", Editor);
            Route("GET", "plugin/editor/*/save", EditorSave);
            Route("GET", "plugin/photos", Photos);
            Route("GET", "plugin/photos/details/*", PhotoDetails);
            Route("GET", "plugin/photos/*", PhotoPng);
            Route("GET", "plugin/ordersystem", (r, v) => SignageList(r, "Bestellsystem"));
            Route("GET", "plugin/printsystem", (r, v) => SignageList(r, "Drucksystem"));
            Route("GET", "plugin/search", (r, v) => SignageList(r, "Projektverwaltung"));
            Route("POST", "api/signages", Seed);
            Route("POST", "api/signages/dialogs/create", (r, v) => EditorDialog(r, Create(Vendor(r), Body<SignageArgs>(r))));
            Route("GET", "api/signages/dialogs/edit", (r, v) => EditorDialog(r, FindProject(Vendor(r), r.QueryString["projectId"])));
            Route("POST", "api/signages/dialogs/recreate", (r, v) => EditorDialog(r, Recreate(FindProject(Vendor(r), r.QueryString["projectId"]), Body<SignageArgs>(r))));
            Route("POST", "api/signages/dialogs/search", (r, v) => PageDialog(r, "plugin/search"));
            Route("GET", "api/signages/*", (r, v) => Json(Find(Vendor(r), v[0])));
            Route("GET", "api/signages/*/dialogs/edit", (r, v) => EditorDialog(r, Find(Vendor(r), v[0])));
            Route("POST", "api/signages/*/dialogs/recreate", (r, v) => EditorDialog(r, Recreate(Find(Vendor(r), v[0]), Body<SignageArgs>(r))));
            Route("GET", "api/signages/*/pdf", (r, v) => Bytes("application/pdf", Render.Pdf(Find(Vendor(r), v[0]))));
            Route("GET", "api/signages/*/thumbnail", Thumbnail);
            Route("POST", "api/ordersystem/dialog", (r, v) => PageDialog(r, "plugin/ordersystem"));
            Route("POST", "api/printsystem/dialog", (r, v) => PageDialog(r, "plugin/printsystem"));
            Route("POST", "api/plantpictures/dialogs/select", SelectPicture);
            Route("POST", "test/behaviour", Behaviour);
            Route("GET", "test/log", (r, v) => Json(requests));
        }

        private void Route(string method, string pattern, Handler handler)
        {
            routes.Add(Tuple.Create(method, pattern.Split('/'), handler));
        }

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Answer answer;
            try
            {
                lock (sync)
                {
                    requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
                    answer = Dispatch(request);
                }
            }
            catch (Exception ex)
            {
                answer = Error(ex);
            }
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {answer.Status}");
            try
            {
                var response = context.Response;
                response.StatusCode = answer.Status;
                response.ContentType = answer.ContentType;
                foreach (var header in answer.Headers)
                    response.AddHeader(header.Key, header.Value);
                response.ContentLength64 = answer.Body.Length;
                response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Answer not sent: " + ex.Message);
            }
        }

        private Answer Dispatch(HttpListenerRequest request)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/');
            foreach (var route in routes)
            {
                var pattern = route.Item2;
                if (route.Item1 != request.HttpMethod || pattern.Length != segments.Length)
                    continue;
                var values = new List<string>();
                bool match = true;
                for (int i = 0; i < pattern.Length && match; i++)
                {
                    if (pattern[i] == "*") values.Add(Uri.UnescapeDataString(segments[i]));
                    else match = string.Equals(pattern[i], segments[i], StringComparison.OrdinalIgnoreCase);
                }
                if (match)
                    return route.Item3(request, values.ToArray());
            }
            throw new KeyNotFoundException($"No route for {request.HttpMethod} {request.Url.AbsolutePath}");
        }

        // ---- answers ----

        private static string BaseUrl(HttpListenerRequest request) => request.Url.GetLeftPart(UriPartial.Authority) + "/";

        private static Answer Bytes(string contentType, byte[] body) => new Answer { ContentType = contentType, Body = body };

        private static Answer Json(object value) => Bytes("application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        /// <summary>
        /// The error body the plug-in reads as RemoteException, with the status the exception's kind stands for.
        /// </summary>
        private static Answer Error(Exception ex)
        {
            var answer = Json(new
            {
                Message = "An error has occurred.",
                ExceptionMessage = ex.Message,
                ExceptionType = ex.GetType().FullName,
                StackTrace = ex.StackTrace
            });
            answer.Status = ex is KeyNotFoundException ? 404
                : ex is UnauthorizedAccessException ? 401
                : ex is ArgumentException || ex is FormatException || ex is JsonException ? 400
                : 500;
            return answer;
        }

        /// <summary>
        /// A page of the plug-in's browser window. Its script is a list of plain statements
        /// (external.Method(literal, ...) and location.href='...'); with the abort switch on, every page only answers Finish(true).
        /// </summary>
        private Answer Page(string title, string body, params string[] script)
        {
            if (abort) script = new[] { "external.Finish(true)" };
            var html = "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head>\n<body>\n<h1>"
                + WebUtility.HtmlEncode(title) + "</h1>\n" + body + "\n<script>\n" + string.Join(";\n", script) + ";\n</script>\n</body></html>\n";
            return Bytes("text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        private static string Js(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n").Replace("</", "<\\/") + "\"";
        }

        private static string Href(string url) => "location.href='" + url.Replace("'", "%27") + "'";

        private static string Q(string value) => Uri.EscapeDataString(value ?? "").Replace("'", "%27");

        private static string FieldsTable(Signage signage)
        {
            return "<table>" + string.Concat(signage.Fields.Select(f => "<tr><th>" + WebUtility.HtmlEncode(f.Key) + "</th><td>"
                + WebUtility.HtmlEncode(f.Value) + "</td></tr>")) + "</table>";
        }

        // ---- sessions ----

        private static T Body<T>(HttpListenerRequest request) where T : new()
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                return string.IsNullOrWhiteSpace(text) ? new T() : JsonConvert.DeserializeObject<T>(text);
            }
        }

        private string Vendor(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            if (!tokens.TryGetValue(token, out var vendor))
                throw new UnauthorizedAccessException("Authorization has been denied for this request.");
            return vendor;
        }

        private string TicketVendor(HttpListenerRequest request)
        {
            if (!tickets.TryGetValue(request.QueryString["ticket"] ?? "", out var vendor))
                throw new UnauthorizedAccessException("Unknown ticket.");
            return vendor;
        }

        private string NewTicket(string vendor)
        {
            var ticket = Guid.NewGuid().ToString("N");
            tickets[ticket] = vendor;
            return ticket;
        }

        private Answer Login(HttpListenerRequest request, string[] values)
        {
            var vendor = request.QueryString["vendor"];
            if (string.IsNullOrEmpty(vendor))
                throw new ArgumentException("No vendor given.", "vendor");
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = vendor;
            var title = request.QueryString["force"] == "1" ? "Benutzerkonto" : "Anmeldung";
            return Page(title, "<p>" + WebUtility.HtmlEncode(vendor) + " (" + WebUtility.HtmlEncode(request.QueryString["provider"]) + ")</p>",
                "external.SetToken(" + Js(token) + ")", "external.Finish(false)");
        }

        private Answer Behaviour(HttpListenerRequest request, string[] values)
        {
            var body = Body<JObject>(request);
            abort = (bool?)body.GetValue("abort", StringComparison.OrdinalIgnoreCase) ?? false;
            return Json(new { abort });
        }

        // ---- signages ----

        private static string NameOf(Dictionary<string, string> fields, string fallback)
        {
            var key = fields.Keys.FirstOrDefault(k => k.Equals("Name", StringComparison.OrdinalIgnoreCase))
                ?? fields.Keys.FirstOrDefault(k => k.Equals("Title", StringComparison.OrdinalIgnoreCase));
            return key != null ? fields[key] : fallback;
        }

        private Signage Add(Signage signage)
        {
            if (signage.WidthMm <= 0 || signage.HeightMm <= 0)
                throw new ArgumentOutOfRangeException("WidthMm", "Width and height must be positive.");
            signage.SignageID = nextId++;
            signage.Modified = DateTime.UtcNow;
            if (signage.Name == null) signage.Name = NameOf(signage.Fields, "Schild " + signage.SignageID);
            signages[signage.SignageID] = signage;
            return signage;
        }

        private Signage Create(string vendor, SignageArgs args)
        {
            return Add(new Signage
            {
                Vendor = vendor,
                ProjectID = args.ProjectID,
                Name = args.Name,
                Template = args.Template ?? "standard",
                WidthMm = args.WidthMm ?? 105,
                HeightMm = args.HeightMm ?? 148,
                Fields = new Dictionary<string, string>(args.Fields ?? new Dictionary<string, string>()),
                Version = 1
            });
        }

        /// <summary>
        /// A new signage from the old one: its fields overlaid with the new ones, the same project, the next version.
        /// </summary>
        private Signage Recreate(Signage old, SignageArgs args)
        {
            var fields = new Dictionary<string, string>(old.Fields);
            foreach (var field in args.Fields ?? new Dictionary<string, string>())
                fields[field.Key] = field.Value;
            return Add(new Signage
            {
                Vendor = old.Vendor,
                ProjectID = old.ProjectID,
                Name = NameOf(args.Fields ?? fields, old.Name),
                Template = args.Template ?? old.Template,
                WidthMm = args.WidthMm ?? old.WidthMm,
                HeightMm = args.HeightMm ?? old.HeightMm,
                Fields = fields,
                Version = old.Version + 1
            });
        }

        private Signage Find(string vendor, string id)
        {
            if (!signages.TryGetValue(long.Parse(id), out var signage) || signage.Vendor != vendor)
                throw new KeyNotFoundException($"Signage {id} not found.");
            return signage;
        }

        /// <summary>
        /// The newest signage of a project.
        /// </summary>
        private Signage FindProject(string vendor, string projectId)
        {
            var id = long.Parse(projectId ?? "");
            return signages.Values.Where(s => s.Vendor == vendor && s.ProjectID == id).OrderByDescending(s => s.SignageID).FirstOrDefault()
                ?? throw new KeyNotFoundException($"No signage for project {id}.");
        }

        private Answer Seed(HttpListenerRequest request, string[] values)
        {
            var args = Body<SignageArgs>(request);
            var vendor = request.Headers["Authorization"] != null ? Vendor(request) : args.Vendor;
            if (string.IsNullOrEmpty(vendor))
                throw new UnauthorizedAccessException("No token and no Vendor given.");
            return Json(Create(vendor, args));
        }

        private Answer EditorDialog(HttpListenerRequest request, Signage signage)
        {
            return Json(new { signage.SignageID, Url = BaseUrl(request) + "plugin/editor/" + signage.SignageID + "?ticket=" + NewTicket(signage.Vendor) });
        }

        private Answer PageDialog(HttpListenerRequest request, string page)
        {
            return Json(new { SignageID = 0, Url = BaseUrl(request) + page + "?ticket=" + NewTicket(Vendor(request)) });
        }

        private Answer Thumbnail(HttpListenerRequest request, string[] values)
        {
            var signage = Find(Vendor(request), values[0]);
            int width = int.Parse(request.QueryString["width"] ?? ""), height = int.Parse(request.QueryString["height"] ?? "");
            var answer = Bytes("image/png", Render.Png(width, height, signage.Name, signage.Fields.Select(f => f.Key + ": " + f.Value)));
            answer.Headers["X-Thumbnail-Hash"] = Render.Sha1(JsonConvert.SerializeObject(signage) + width + height);
            return answer;
        }

        // ---- pages ----

        private Signage TicketSignage(HttpListenerRequest request, string id)
        {
            return Find(TicketVendor(request), id);
        }

        private Answer Editor(HttpListenerRequest request, string[] values)
        {
            var signage = TicketSignage(request, values[0]);
            return Page("Editor: " + signage.Name, FieldsTable(signage),
                "external.SetTitle(" + Js("Editor: " + signage.Name) + ")",
                "external.SetWindowSize(1024, 768, true)",
                Href(BaseUrl(request) + "plugin/editor/" + signage.SignageID + "/save?ticket=" + Q(request.QueryString["ticket"])));
        }

        /// <summary>
        /// Saving stamps the signage (Modified, next Version) and ends the dialog.
        /// </summary>
        private Answer EditorSave(HttpListenerRequest request, string[] values)
        {
            var signage = TicketSignage(request, values[0]);
            if (!abort)
            {
                signage.Version++;
                signage.Modified = DateTime.UtcNow;
            }
            return Page("Gespeichert: " + signage.Name, FieldsTable(signage), "external.Finish(false)");
        }

        private Answer SignageList(HttpListenerRequest request, string title)
        {
            var vendor = TicketVendor(request);
            var list = signages.Values.Where(s => s.Vendor == vendor).OrderBy(s => s.SignageID)
                .Select(s => "<li>" + s.SignageID + ": " + WebUtility.HtmlEncode(s.Name) + " (Version " + s.Version + ")</li>");
            return Page(title + " " + vendor, "<ul>" + string.Concat(list) + "</ul>",
                "external.SetTitle(" + Js(title + " " + vendor) + ")", "external.Finish(false)");
        }

        private Answer SelectPicture(HttpListenerRequest request, string[] values)
        {
            var args = Body<SignageArgs>(request);
            return Json(new { SignageID = 0, Url = BaseUrl(request) + "plugin/photos?name=" + Q(args.Name) + "&ticket=" + NewTicket(Vendor(request)) });
        }

        /// <summary>
        /// The selection: it opens the first picture's details page (a child window in the plug-in), then ends.
        /// </summary>
        private Answer Photos(HttpListenerRequest request, string[] values)
        {
            TicketVendor(request);
            var name = request.QueryString["name"] ?? "";
            var details = BaseUrl(request) + "plugin/photos/details/1?name=" + Q(name) + "&ticket=" + Q(request.QueryString["ticket"]);
            return Page("Bilder: " + name, "<a href=\"" + WebUtility.HtmlEncode(details) + "\">" + WebUtility.HtmlEncode(name) + " 1</a>",
                Href(details), "external.Finish(false)");
        }

        /// <summary>
        /// Buying a picture: hands its address to the plug-in, then ends.
        /// </summary>
        private Answer PhotoDetails(HttpListenerRequest request, string[] values)
        {
            TicketVendor(request);
            var number = int.Parse(values[0]);
            var name = request.QueryString["name"] ?? "";
            var picture = BaseUrl(request) + "plugin/photos/" + number + ".png?name=" + Q(name);
            return Page("Bild " + number + ": " + name, "<img src=\"" + WebUtility.HtmlEncode(picture) + "\">",
                "external.PictureBought(" + Js(picture) + ")", "external.Finish(false)");
        }

        private Answer PhotoPng(HttpListenerRequest request, string[] values)
        {
            if (!values[0].EndsWith(".png"))
                throw new KeyNotFoundException($"No picture {values[0]}.");
            var number = int.Parse(values[0].Substring(0, values[0].Length - 4));
            var name = request.QueryString["name"] ?? "";
            return Bytes("image/png", Render.Png(640, 480, name, new[] { "Bild " + number }));
        }
    }
}
