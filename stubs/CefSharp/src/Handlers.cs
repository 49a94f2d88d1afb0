// Stand-in for CefSharp (the embedded Chromium browser): the handler interfaces, event arguments and enums the program uses.
using System;

namespace CefSharp {
	/// <summary>
	/// These interfaces carry no members or only Url, whereas CefSharp's IWebBrowser, IBrowser,
	/// IFrame and IRequest declare many more.
	/// </summary>
	public interface IWebBrowser { }
	public interface IBrowser { }
	public interface IFrame { string Url { get; } }
	public interface IRequest { string Url { get; } }

	public interface IRequestHandler {
		bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
	}

	public enum KeyType { RawKeyDown, KeyDown, KeyUp, Char }

	[Flags]
	public enum CefEventFlags { None = 0, ShiftDown = 2, ControlDown = 4, AltDown = 8 }

	public interface IKeyboardHandler {
		bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
		bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
	}

	public interface IContextMenuParams { }
	public interface IRunContextMenuCallback { }
	public interface IMenuModel { bool Clear(); }
	public enum CefMenuCommand { NotFound = -1 }

	public interface IContextMenuHandler {
		void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
		bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
		void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
		bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
	}

	public enum CefErrorCode { None = 0, Failed = -2, TimedOut = -7, ConnectionRefused = -102, NameNotResolved = -105, InvalidUrl = -300 }

	public class LoadingStateChangedEventArgs : EventArgs {
		public LoadingStateChangedEventArgs(bool isLoading) { IsLoading = isLoading; }
		public bool IsLoading { get; }
	}

	public class FrameLoadStartEventArgs : EventArgs {
		public FrameLoadStartEventArgs(string url) { Url = url; }
		public string Url { get; }
	}

	public class LoadErrorEventArgs : EventArgs {
		public LoadErrorEventArgs(string failedUrl, CefErrorCode errorCode, string errorText) {
			FailedUrl = failedUrl; ErrorCode = errorCode; ErrorText = errorText;
		}
		public string FailedUrl { get; }
		public CefErrorCode ErrorCode { get; }
		public string ErrorText { get; }
	}
}

namespace CefSharp.Handler {
	/// <summary>
	/// Only OnBeforeBrowse can be overridden here, whereas CefSharp's RequestHandler offers many
	/// more virtual methods.
	/// </summary>
	public class RequestHandler : IRequestHandler {
		bool IRequestHandler.OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
			=> OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);

		protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) => false;
	}
}
