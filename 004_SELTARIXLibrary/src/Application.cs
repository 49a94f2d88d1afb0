/*
 * Returns the directory holding the entry assembly of the running process.
 */
using System.IO;
using System.Reflection;
using System.Web.UI;

namespace SELTARIX.Library
{
	public static class Application
	{
		public static string GetPath()
		{
			return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
		}			
	}
}
