using System;
using System.Collections.Generic;

namespace TELSALIA.Prideren.Plugin.Classes
{
    /// <summary>
    /// A signage of the service, as it answers it (and as the plug-in writes it to a status output).
    /// </summary>
    public class Signage
    {
        /// <summary>
        /// An editor or selection page of the service that the browser window shows.
        /// </summary>
        public class Dialog
        {
            public long SignageID { get; set; }
            public string Url { get; set; }
        }

        public long SignageID { get; set; }
        public long? ProjectID { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public double WidthMm { get; set; }
        public double HeightMm { get; set; }
        public Dictionary<string, string> Fields { get; set; }
        public int Version { get; set; }
        public DateTime? Modified { get; set; }
    }
}
