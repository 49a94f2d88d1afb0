using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using TELSALIA.Prideren.Plugin.Interfaces;

namespace SELTARIX.Library.Cor.Context
{
    /// <summary>
    /// REST client of the remote Prideren service at the session's Host. Every request carries the
    /// token as bearer; a failed call throws an Exception whose InnerException.Message is the
    /// service's answer (its error JSON).
    /// </summary>
    public class CORContext
    {
        protected IUserSession session;
        protected string token;
        protected string name;

        public int TimeOut { get; set; } = 100000;
        public IUserSession Session { get => session; set => session = value; }

        public CORContext(IUserSession session, string token, string name)
        {
            this.session = session;
            this.token = token;
            this.name = name;
        }

        /// <summary>
        /// The service's address, ending with a slash.
        /// </summary>
        public string Host => (session.Host ?? "").TrimEnd('/') + "/";

        public string LoginUrl(bool force, string vendor, string provider)
        {
            return Host + "plugin/login?vendor=" + Uri.EscapeDataString(vendor ?? "")
                + "&provider=" + Uri.EscapeDataString(provider ?? "")
                + "&force=" + (force ? "1" : "0")
                + "&client=" + Uri.EscapeDataString(name ?? "");
        }

        public string Files(long fileId, int width, int height, StretchMode? stretchMode)
        {
            return Files(fileId) + "?width=" + width + "&height=" + height
                + (stretchMode == null ? "" : "&stretch=" + stretchMode);
        }

        public string Files(long fileId)
        {
            return Host + "api/files/" + fileId;
        }

        /// <summary>
        /// The neutral language of a culture: "de-AT" gives "de".
        /// </summary>
        public string FallbackLanguage(string iso)
        {
            return iso?.Split('-', '_').First().ToLowerInvariant();
        }

        /// <summary>
        /// The specific culture of a language: "de" gives "de-DE"; unknown codes stay as they are.
        /// </summary>
        public string UnFallbackLanguage(string iso)
        {
            try
            {
                return CultureInfo.CreateSpecificCulture(iso).Name;
            }
            catch (CultureNotFoundException)
            {
                return iso;
            }
        }

        /// <summary>
        /// A value (a field or resource name) bound to the language: "Name" and "de-AT" give "Name_de".
        /// </summary>
        public string MakeLanguageSpecific(string iso, string value)
        {
            return string.IsNullOrEmpty(iso) ? value : value + "_" + FallbackLanguage(iso);
        }

        public RestRequest Request(string resource, Method method, object body = null)
        {
            var request = new RestRequest(resource, method);
            request.AddHeader("Authorization", "Bearer " + token);
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return request;
        }

        public IRestResponse Execute(RestRequest request)
        {
            var client = new RestClient(Host) { Timeout = TimeOut };
            var response = client.Execute(request);
            if (!response.IsSuccessful)
                throw new Exception($"{request.Method} {request.Resource}: {(int)response.StatusCode} {response.StatusDescription ?? response.ErrorMessage}",
                    new Exception(response.ErrorException != null && string.IsNullOrEmpty(response.Content) ? response.ErrorMessage : response.Content));
            return response;
        }

        public T Execute<T>(RestRequest request)
        {
            return JsonConvert.DeserializeObject<T>(Execute(request).Content);
        }
    }
}
