/*
 * Groups web helpers together with some shared static state. Two query builders turn a base Uri
 * plus key/value pairs into a new Uri: UriBuilder keeps an ordered list appended to whatever query
 * the base already has, while UriBuilderEx parses the base query into a lower-cased dictionary and
 * rebuilds the query from it. User-agent checks read the static crawler, nocrawler and badBots
 * arrays; Crawler and NoCrawler must be called first for their lists to take part, and they
 * replace the arrays for every caller. The rest are small string helpers for quotes, Base64 and
 * URL paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;

namespace SELTARIX.Library
{
    public static class Web
    {
        /// <summary>
        /// Keeps parameters as an ordered list, so the same key can appear several times and pairs
        /// are written in insertion order.
        /// </summary>
        public class UriBuilder
        {
            protected List<KeyValuePair<string, string>> par = new List<KeyValuePair<string, string>>();
            protected Uri path;

            public UriBuilder(Uri path)
            {
                this.path = path;
            }

            /// <summary>
            /// Replaces the value of an existing key in place, keeping its position. Single throws
            /// InvalidOperationException when no pair or more than one pair has the key, so this
            /// works only after exactly one AddParam for that key. Bools become "true" or "false";
            /// null is stored as null.
            /// </summary>
            public void SetParam(string key, object value)
            {
                if (value is bool)
                    par[par.IndexOf(par.Single(m => m.Key == key))] = new KeyValuePair<string, string>(key, value.ToString().ToLower());
                else
                    par[par.IndexOf(par.Single(m => m.Key == key))] = new KeyValuePair<string, string>(key, value == null ? null : value.ToString());
            }

            /// <summary>
            /// Appends without checking for an existing key. A bool's ToString gives "True" or
            /// "False", which is lowered here so the query reads "true" or "false"; null is kept
            /// and later written as an empty value.
            /// </summary>
            public void AddParam(string key, object value)
            {
                if (value is bool)
                    par.Add(new KeyValuePair<string, string>(key, value.ToString().ToLower()));
                else
                    par.Add(new KeyValuePair<string, string>(key, value == null ? null : value.ToString()));
            }

            /// <summary>
            /// A null value adds nothing. A bool is lower-cased, as in AddParam.
            /// </summary>
            public void AddParamIfNoNull(string key, object value)
            {
                if (value == null)
                    return;
                AddParam(key, value);
            }

            /// <summary>
            /// Joins pairs with '&amp;', escaping values with Uri.EscapeDataString but leaving keys
            /// unchanged; a null value yields "key=". The result follows the base's existing query:
            /// base p?x=1 with (a,"b c") and (n,null) builds p?x=1&amp;a=b%20c&amp;n=, while a base
            /// without '?' gets '?' first. With no pairs the base string is used as is.
            /// </summary>
            public Uri ToUri()
            {
                var builder = new StringBuilder();
                foreach (var p in par)
                {
                    if (builder.Length > 0)
                        builder.Append("&");
                    if(p.Value == null)
                        builder.Append(string.Format("{0}=", p.Key));
                    else
                        builder.Append(string.Format("{0}={1}", p.Key, Uri.EscapeDataString(p.Value)));
                }

                var url = path.ToString();
                if (builder.Length > 0)
                {
                    if (url.Contains("?"))
                        url += "&";
                    else
                        url += "?";
                    url += builder.ToString();
                }

                // The kind follows the base, so a relative base gives a relative Uri.
                return new Uri(url, path.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
            }

            public override string ToString()
            {
                return ToUri().ToString();
            }
        }

        /// <summary>
        /// Holds parameters in a dictionary keyed by lower-cased name, so each key appears once and
        /// a later value replaces an earlier one; the base's own query is rebuilt from it rather
        /// than kept.
        /// </summary>
        public class UriBuilderEx
        {
            protected Uri path;
            public Dictionary<string, string> Parameters
            {
                get;
                internal set;
            }

            public Uri Path 
            { 
                get { return path; }
                set { path = value; }
            }

            /// <summary>
            /// Parses the base query, taken from Query for an absolute Uri or from the first '?'
            /// onward for a relative one. Each '&amp;'-separated piece is split at its first '=',
            /// with the key lower-cased and the value unescaped. Pieces without '=' are dropped,
            /// and a repeated key keeps its last value. Example: ?A=1&amp;b=x%20y&amp;c gives a=1
            /// and b=x y.
            /// </summary>
            public UriBuilderEx(Uri path)
            {
                this.path = path;
                Parameters = new Dictionary<string,string>();

                var query = path.IsAbsoluteUri ? path.Query
                    : (path.OriginalString.Contains("?") ? path.OriginalString.Substring(path.OriginalString.IndexOf('?')) : string.Empty);
                if (!string.IsNullOrEmpty(query))
                {
                    foreach (var p in query.Substring(1).Split('&'))
                    {
                        var parts = p.Split(new[] { '=' }, 2);
                        if (parts.Length > 1)
                            Parameters[parts[0].ToLower()] = Uri.UnescapeDataString(parts[1]);
                    }
                }
            }

            /// <summary>
            /// Copies the other builder's dictionary, so later edits to one do not show in the
            /// other; the Uri itself is shared.
            /// </summary>
            public UriBuilderEx(UriBuilderEx other)
            {
                this.path = other.Path;
                this.Parameters = new Dictionary<string,string>(other.Parameters);
            }

            /// <summary>
            /// Extra pairs overwrite equal keys; their keys are lower-cased like the parsed ones.
            /// </summary>
            public UriBuilderEx(UriBuilderEx other, params KeyValuePair<string, string>[] additionalParams)
                : this(other)
            {
                foreach (var p in additionalParams)
                {
                    this.Parameters[p.Key.ToLower()] = p.Value;
                }
            }

            /// <summary>
            /// Runs the parsing constructor, then discards its result and uses the given dictionary
            /// itself, not a copy, so changes through either reference show in both. Its keys are
            /// used as given, without lower-casing.
            /// </summary>
            public UriBuilderEx(Uri path, Dictionary<string, string> parameters)
                : this(path)
            {
                this.Parameters = parameters;
            }

            /// <summary>
            /// Writes each entry as key=escaped value, or key= for null, in the dictionary's
            /// enumeration order. The base is cut at its first '?', so only Parameters form the
            /// query: base p?x=1 plus b="c d" gives a query holding x=1 and b=c%20d.
            /// </summary>
            public Uri ToUri()
            {
                var builder = new StringBuilder();
                foreach (var k in this.Parameters.Keys)
                {
                    if (builder.Length > 0)
                        builder.Append("&");
                    if (this.Parameters[k] == null)
                        builder.Append(string.Format("{0}=", k));
                    else
                        builder.Append(string.Format("{0}={1}", k, Uri.EscapeDataString(this.Parameters[k])));
                }

                var url = path.ToString().Split('?')[0];
                if (builder.Length > 0)
                {
                    if (url.Contains("?"))
                        url += "&";
                    else
                        url += "?";
                    url += builder.ToString();
                }

                return new Uri(url, path.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
            }

            public override string ToString()
            {
                return ToUri().ToString();
            }
        }

        /// <summary>
        /// Null until Crawler is called; while it is null, IsCrawler counts only the fixed markers
        /// and badBots.
        /// </summary>
        public static string[] crawler = null;
        /// <summary>
        /// Null until NoCrawler is called; until then IsBrowser returns false for every agent.
        /// </summary>
        public static Regex[] nocrawler = null;
        /// <summary>
        /// Matched by case-insensitive substring in IsCrawler, so an entry counts wherever it
        /// occurs in the agent string; entries are lower-cased on each check.
        /// </summary>
        public static string[] badBots = new string[] { "EasouSpider", "Add Catalog", "PaperLiBot", "Spiceworks", "semrush", "SemrushBot", "serpstatbot", "ZumBot", "RU_Bot", "Wget", "Java/1.7.0_25", "FunWebProducts", "80legs", "Aboundex", "AcoiRobot", "Acoon Robot", "AhrefsBot", "aihit", "AlkalineBOT", "AnzwersCrawl", "Arachnoidea", "ArchitextSpider", "archive", "Autonomy Spider", "Baiduspider", "BecomeBot", "benderthewebrobot", "BlackWidow", "Bork-edition", "botje", "catchbot", "changedetection", "Charlotte", "ChinaClaw", "commoncrawl", "ConveraCrawler", "Covario", "curl", "Custo", "DigExt", "DISCo", "discobot", "discoveryengine", "DOC", "DoCoMo", "DotBot", "Download Demon", "Download Ninja", "eCatch", "EirGrabber", "EmailSiphon", "EmailWolf", "eurobot", "Exabot", "Express WebPictures", "ExtractorPro", "EyeNetIE", "Ezooms", "Fetch", "Fetch API", "filterdb", "findfiles", "findlinks", "FlashGet", "flightdeckreports", "FollowSite Bot", "Gaisbot", "genieBot", "GetRight", "GetWeb!", "gigablast", "Gigabot", "Go-Ahead-Got-It", "Go!Zilla", "GrabNet", "Grafula", "GT::WWW", "hailoo", "heritrix", "HMView", "houxou", "HTTP::Lite", "HTTrack", "ia_archiver", "IBM EVV", "id-search", "IDBot", "Image Stripper", "Image Sucker", "InterGET", "Internet Ninja", "internetmemory", "ISC Systems iRc Search 2.1", "JetCar", "JOC Web Spider", "k2spider", "larbin", "LeechFTP", "libghttp", "libwww", "libwww-perl", "linko", "LinkWalker", "lwp-trivial", "Mass Downloader", "metadatalabs", "MFC_Tear_Sample", "Microsoft URL Control", "MIDown tool", "Missigua", "Missigua Locator", "Mister PiX", "MJ12bot", "MOREnet", "MSIECrawler", "msnbot", "naver", "Navroad", "NearSite", "Net Vampire", "NetAnts", "NetSpider", "NetZIP", "NextGenSearchBot", "NPBot", "Nutch", "Octopus", "Offline Explorer", "Offline Navigator", "omni-explorer", "PageGrabber", "panscient", "panscient.com", "Papa Foto", "pavuk", "pcBrowser", "PECL::HTTP", "PHP/", "PHPCrawl", "picsearch", "pipl", "pmoz", "PredictYourBabySearchToolbar", "RealDownload", "Referrer Karma", "ReGet", "reverseget", "rogerbot", "ScoutJet", "SearchBot", "seexie", "seoprofiler", "Servage Robot", "SeznamBot", "shopwiki", "sindice", "SiteSnagger", "SiteSnagger", "smart.apnoti.com", "SmartDownload", "Snoopy", "Sosospider", "spbot", "suggybot", "SuperBot", "SuperHTTP", "SuperPagesUrlVerifyBot", "Surfbot", "SurveyBot", "SurveyBot", "swebot", "Synapse", "Tagoobot", "tAkeOut", "Teleport", "Teleport Pro", "TeleportPro", "TweetmemeBot", "TwengaBot", "twiceler", "UbiCrawler", "URI::Fetch", "urllib", "VoidEYE", "VoilaBot", "WBSearchBot", "Web Image Collector", "Web Sucker", "WebAuto", "WebCopier", "WebFetch", "WebGo IS", "WebLeacher", "WebReaper", "WebSauger", "Website eXtractor", "Website Quester", "WebStripper", "WebStripper", "WebWhacker", "WebZIP", "WebZIP", "Wells Search II", "WEP Search", "Widow", "WWWOFFLE", "Xaldon WebSpider", "Xenu", "yacybot", "yandex", "YandexBot", "YandexImages", "YesupBot", "YodaoBot", "yolinkBot", "youdao", "Zao", "Zealbot", "Zeus", "ZyBORG", "petalbot", "zoominfobot" };

        /// <summary>
        /// Stores lower-cased copies to match the lower-cased agent that IsCrawler searches; a null
        /// array makes ToList throw ArgumentNullException.
        /// </summary>
        public static void Crawler(string[] s)
        {
            crawler = s.ToList().ConvertAll<string>((string m) => { return m.ToLower(); }).ToArray();
        }

        /// <summary>
        /// Lower-cases each string and compiles it into a Regex, so an invalid pattern throws
        /// ArgumentException here rather than at match time.
        /// </summary>
        public static void NoCrawler(string[] s)
        {
            nocrawler = s.ToList().ConvertAll<Regex>((string m) => { return new Regex(m.ToLower()); }).ToArray();
        }

        /// <summary>
        /// Returns false for null or empty input. Otherwise the agent is lower-cased and counts as
        /// a crawler if it contains any fixed marker below, any configured crawler string or any
        /// badBots entry. Example: "MySearchBot/2.0" becomes "mysearchbot/2.0", which contains
        /// "searchbot", so the method returns true; an agent matching nothing returns false.
        /// </summary>
        public static bool IsCrawler(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
                return false; // bad user agent

            var lowerUserAgent = userAgent.ToLower();
            // Markers are compared against the lower-cased agent, so only lower-case markers can
            // match.
            if (!lowerUserAgent.Contains("http://www.uptimerobot.com/")
                && !lowerUserAgent.Contains("http://www.google.com/bot.html")
                && !lowerUserAgent.Contains("http://www.trendiction.de/bot")
                && !lowerUserAgent.Contains("http://www.veinteractive.com/vebot")
                && !lowerUserAgent.Contains("http://www.veinteractive.com/vebot")
                && !lowerUserAgent.Contains("http://www.bing.com/bingbot.htm")
                && !lowerUserAgent.Contains("http://www.googlebot.com/bot.htm")
                && !lowerUserAgent.Contains("http://help.yahoo.com/help/us/ysearch/slurp")
                && !lowerUserAgent.Contains("http://crawler.sistrix.net/")
                && !lowerUserAgent.Contains("mozilla/5.0+(compatible;+optimizer)")
                && !lowerUserAgent.Contains("sistrix+optimizer")
                && !lowerUserAgent.Contains("sistrix")
                && !lowerUserAgent.Contains("https://developers.google.com/webmasters/apis-google.html")
                && !lowerUserAgent.Contains("http://www.google.com/mobile/adsbot.html")
                && !lowerUserAgent.Contains("googlebot-image/1.0")
                && !lowerUserAgent.Contains("googlebot-news")
                && !lowerUserAgent.Contains("googlebot-video/1.0")
                && !lowerUserAgent.Contains("adsbot-google-mobile-apps")
                && !lowerUserAgent.Contains("http://www.google.com/feedfetch.html")
                && !lowerUserAgent.Contains("google-read-aloud")
                && !lowerUserAgent.Contains("google favicon")
                && !lowerUserAgent.Contains("googlewebligh")
                && !lowerUserAgent.Contains("zoominfobot")
                && !lowerUserAgent.Contains("seobility")
                && !lowerUserAgent.Contains("petalbot")
                && !lowerUserAgent.Contains("rytebot")
                && !lowerUserAgent.Contains("pinterestbot")
                && !lowerUserAgent.Contains("mozilla/5.0+(compatible;+adbot")
                && !lowerUserAgent.Contains("compatible;+batzobot")
                && !lowerUserAgent.Contains("http://www.google.com/adsbot.html")
                && !lowerUserAgent.Contains("+duckduckgo-favicons-bot")
                && !lowerUserAgent.Contains("http://www.opensiteexplorer.org/dotbot,+help@moz.com)")
                )
            {
                // Reached only when no fixed marker matched; returns false only when neither list
                // has an entry found in the agent.
                if ((crawler == null || !crawler.Any((m) => lowerUserAgent.Contains(m)))
                    && !(badBots != null && badBots.Any((m) => lowerUserAgent.Contains(m.ToLower())))
                    )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True when any NoCrawler pattern matches the lower-cased agent. There is no null check on
        /// userAgent here, so once patterns are set a null agent throws NullReferenceException.
        /// </summary>
        public static bool IsBrowser(string userAgent)
        {
            if (nocrawler == null) return false;

            var lowerUserAgent = userAgent.ToLower();
            return nocrawler.Any((m) => m.IsMatch(lowerUserAgent));
        }

        /// <summary>
        /// Removes every single quote, so "it's" becomes "its"; null and empty are returned
        /// unchanged.
        /// </summary>
        public static string GetValidText(string value)
        {
            if(!String.IsNullOrEmpty(value)) return value.Replace("'", null);
            return value;
        }

        /// <summary>
        /// Uses Encoding.Default, whose code page depends on the platform, so DecodeFrom64 must run
        /// with the same default for the text to round-trip.
        /// </summary>
        public static string EncodeTo64(string toEncode)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(toEncode));
        }

        /// <summary>
        /// Throws FormatException when the input is not valid Base64.
        /// </summary>
        public static string DecodeFrom64(string encodedData)
        {
            byte[] data = System.Convert.FromBase64String(encodedData);
            return System.Text.Encoding.Default.GetString(data);
        }

        /// <summary>
        /// Adds a trailing slash to each path and lower-cases both before a culture-sensitive
        /// String.Compare, so "/a/B" and "/A/b/" compare equal (0). Returns negative, zero or
        /// positive like String.Compare; a null path throws.
        /// </summary>
        public static int CompareUrlPath(string path1, string path2)
        {
            if (!path1.EndsWith("/")) path1 += "/";
            if (!path2.EndsWith("/")) path2 += "/";

            return String.Compare(path1.ToLower(), path2.ToLower());
        }

        /// <summary>
        /// Adds a slash only when the endpoint lacks one and leaves resource untouched: "api" and
        /// "x" give "api/x", while "api/" and "/x" give "api//x".
        /// </summary>
        public static string Combine(string endpoint, string resource)
        {
            if (!endpoint.EndsWith("/")) endpoint += "/";
            return endpoint + resource;
        }
    }
}
