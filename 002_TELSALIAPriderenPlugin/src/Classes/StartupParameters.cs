/*
 * Turns the host's startup arguments into one StartupParameters object in a single pass, in
 * argument order. Every argument is kept raw in Keys, and known keys also fill typed properties,
 * the Outputs list or CreateSignageArgs. A repeated key overwrites earlier single values, while
 * each repeated output argument adds another entry. Parse errors are not caught, so a bad number,
 * enum name or short output value throws out of FromParameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELTARIX.Components;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Interfaces;

namespace TELSALIA.Prideren.Plugin.Classes
{
    /// <summary>
    /// The parameters the host application starts the plug-in with, as key=value pairs:
    /// host, vendor, action, projectid, recreate, silent, parentwnd, name, forcelogin,
    /// output=TYPE;FILE[;WIDTH;HEIGHT] (repeatable), template, width, height, field.NAME=VALUE.
    /// </summary>
    public class StartupParameters : IUserSession
    {
        public enum ExitCode
        {
            Success = 0,
            UserAbort = 1,
            NoAction = 2,
            UnknownOption = 3,
            VendorNotFound = 4,
            Exception = 255
        }

        /// <summary>
        /// One requested output; Width and Height stay 0 when the argument leaves them out.
        /// </summary>
        public class Output
        {
            public OutputType Type { get; set; }
            public string Filename { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public string Host { get; set; }
        public string Vendor { get; set; }
        public string Action { get; set; }
        public long? ProjectID { get; set; }
        public bool? Recreate { get; set; }
        public bool Silent { get; set; }
        public Win32Window ParentWnd { get; set; }
        public string Name { get; set; }
        public List<Output> Outputs { get; } = new List<Output>();
        /// <summary>
        /// Case-insensitive, so host=a followed by HOST=b leaves only b, whereas the Fields
        /// dictionary compares field names exactly.
        /// </summary>
        public Dictionary<string, string> Keys { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public CreateSignageArgs CreateSignageArgs { get; } = new CreateSignageArgs { Fields = new Dictionary<string, string>() };

        public static StartupParameters FromParameters()
        {
            // Skips the first element, which is the executable path.
            return FromParameters(Environment.GetCommandLineArgs().Skip(1));
        }

        public static StartupParameters FromParameters(IEnumerable<string> args)
        {
            var result = new StartupParameters();
            foreach (var arg in args)
            {
                var pos = arg.IndexOf('=');
                // Only the text before the first '=' is the key, and every leading '/' or '-' is
                // stripped, so --field.Title=a=b gives key field.Title and value a=b.
                var key = (pos < 0 ? arg : arg.Substring(0, pos)).TrimStart('/', '-');
                // A bare flag such as /silent gets an empty value, which isTrue reads as true.
                var value = pos < 0 ? "" : arg.Substring(pos + 1);
                result.Keys[key] = value;

                // Matching on the lowered key makes the option names case-insensitive.
                switch (key.ToLowerInvariant())
                {
                    case "host": result.Host = value; break;
                    case "vendor": result.Vendor = value; break;
                    case "action": result.Action = value; break;
                    case "name": result.Name = value; break;
                    case "projectid": result.ProjectID = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "recreate": result.Recreate = isTrue(value); break;
                    case "silent": result.Silent = isTrue(value); break;
                    case "parentwnd":
                        // A value of 0x1F parses the hex digits 1F to 31; anything else is parsed
                        // as decimal under the current culture.
                        var hwnd = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                            ? long.Parse(value.Substring(2), NumberStyles.HexNumber) : long.Parse(value);
                        result.ParentWnd = new Win32Window((IntPtr)hwnd);
                        break;
                    case "output":
                        // For example, output=thumbnail;thumb.png;200;100 gives Type Thumbnail at
                        // 200x100, and fewer than two parts throws IndexOutOfRangeException.
                        var parts = value.Split(';');
                        result.Outputs.Add(new Output
                        {
                            Type = (OutputType)Enum.Parse(typeof(OutputType), parts[0], true),
                            Filename = parts[1],
                            Width = parts.Length > 2 ? int.Parse(parts[2]) : 0,
                            Height = parts.Length > 3 ? int.Parse(parts[3]) : 0
                        });
                        break;
                    case "template": result.CreateSignageArgs.Template = value; break;
                    // Invariant culture, so 297.5 always uses a dot as the decimal separator
                    // whatever the machine's locale.
                    case "width": result.CreateSignageArgs.WidthMm = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "height": result.CreateSignageArgs.HeightMm = double.Parse(value, CultureInfo.InvariantCulture); break;
                    default:
                        // For example, field.Title=Hello stores Title with the value Hello; any
                        // other unknown key lives only in Keys.
                        if (key.StartsWith("field.", StringComparison.OrdinalIgnoreCase))
                            result.CreateSignageArgs.Fields[key.Substring(6)] = value;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only an empty value, 1, or true in any case counts as true, so yes or 0 give false;
        /// Recreate stays null when its key is absent.
        /// </summary>
        private static bool isTrue(string value)
        {
            return value == "" || value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
