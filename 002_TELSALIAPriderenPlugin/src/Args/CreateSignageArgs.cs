using System.Collections.Generic;

namespace TELSALIA.Prideren.Plugin.Args
{
    /// <summary>
    /// What a new (or recreated) signage is made of: its template, size in mm and field values.
    /// </summary>
    public class CreateSignageArgs
    {
        public string Template { get; set; }
        public double? WidthMm { get; set; }
        public double? HeightMm { get; set; }
        public Dictionary<string, string> Fields { get; set; }
    }
}
