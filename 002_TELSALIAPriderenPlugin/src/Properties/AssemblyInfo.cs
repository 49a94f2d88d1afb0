using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("TELSALIA.Prideren.Plugin")]
[assembly: AssemblyProduct("TELSALIA.Prideren.Plugin")]
[assembly: AssemblyCompany("TELSALIA")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
