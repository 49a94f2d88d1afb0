// Stand-in for CefSharp (the embedded Chromium browser): settings, start-up and request context, no engine behind them.
namespace CefSharp {
	public class CefSettings {
		public string CachePath { get; set; }
	}

	public static class Cef {
		public static bool Initialize(CefSettings settings) => true;
	}

	public static class CefSharpSettings {
		public static bool WcfEnabled { get; set; }
	}

	public class RequestContextSettings {
		public string CachePath { get; set; }
	}

	public interface IRequestContext { }

	public class RequestContext : IRequestContext {
		public RequestContext(RequestContextSettings settings) { }
	}
}
