/*
 * Renders a RestSharp request as a curl command line from the request's method, headers, JSON body
 * and full URI.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library.Extensions
{
    public static class RequestExtensions
    {
        public static string WriteCurl(this IRestRequest request, IRestClient client)
        {
            // Union merges the request's parameters with the client's default parameters and drops
            // duplicates, so a header set on both appears once.
            var resultingParameters = request.Parameters.Union(client.DefaultParameters);
            List<string> l = new List<string>();
            try
            {
                l.Add("curl");
                l.Add("--request");
                l.Add(request.Method.ToString());
                // Only header and body parameters get flags here; other parameter types are left
                // to the URI appended at the end.
                foreach (var p in resultingParameters)
                {
                    switch (p.Type)
                    {
                        case ParameterType.HttpHeader:
                            l.Add("-H");
                            l.Add(
                                "\"" + p.Name + ": "
                                + (p.Value != null ? (p.Name == "token" ? p.Value.ToString().Replace("\"", "\\\"") + "=-" : p.Value.ToString().Replace("\"", "\\\"")) : null)
                                + "\"");
                            break;
                        case ParameterType.RequestBody:
                            l.Add("-d");
                            // The body is serialized to JSON and its double quotes are escaped, so
                            // it stays intact inside the quoted -d argument.
                            l.Add("\"" + Newtonsoft.Json.JsonConvert.SerializeObject(p.Value).Replace("\"", "\\\"") + "\"");
                            break;
                    }
                }

                l.Add("\"" + client.BuildUri(request)?.ToString() + "\"");
            }
            catch { }
            return Strings.ListStringCombine(l, (a) => a, " ");
        }
    }
}
