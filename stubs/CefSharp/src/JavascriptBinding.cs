// Stand-in for CefSharp (the embedded Chromium browser): the binding of .NET objects the page calls by name.
using System;
using System.Reflection;
using CefSharp.Event;
using CefSharp.JavascriptBinding;

namespace CefSharp {
	public class BindingOptions {
		/// <summary>
		/// This stub returns options with no binder at all, unlike CefSharp, whose DefaultBinder
		/// sets Binder to a new DefaultBinder.
		/// </summary>
		public static BindingOptions DefaultBinder => new BindingOptions();
	}

	public interface IJavascriptObjectRepository {
		JavascriptBindingSettings Settings { get; }
		IJavascriptNameConverter NameConverter { get; set; }
		void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
		event EventHandler<JavascriptBindingEventArgs> ResolveObject;
	}
}

namespace CefSharp.JavascriptBinding {
	public interface IJavascriptNameConverter {
		string ConvertToJavascript(MemberInfo memberInfo);
		string ConvertReturnedObjectPropertyAndFieldToNameJavascript(MemberInfo memberInfo);
	}

	public class JavascriptBindingSettings {
		public bool LegacyBindingEnabled { get; set; }
	}
}

namespace CefSharp.Event {
	public class JavascriptBindingEventArgs : EventArgs {
		public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository) { ObjectRepository = objectRepository; }
		public IJavascriptObjectRepository ObjectRepository { get; }
	}
}
