// Stand-in for CefSharp (the embedded Chromium browser): a WinForms control that fetches pages over HTTP, shows their
// text and, of JavaScript, runs only the page's inline statements `name.Method(literal, ...)` on the objects registered
// under that name and `location.href='...'`, in order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CefSharp.Event;
using CefSharp.JavascriptBinding;

namespace CefSharp.WinForms {
	public class ChromiumWebBrowser : Control, IWebBrowser {
		const string Literal = @"""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*'|-?\d+(?:\.\d+)?|true|false|null";
		static readonly Regex ScriptBlock = new Regex(@"<script(?![^>]*\bsrc\s*=)[^>]*>(.*?)</script\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		static readonly Regex Statement = new Regex(@"\blocation\.href\s*=\s*(?<href>""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*')"
			+ @"|\b(?<obj>[A-Za-z_]\w*)\.(?<method>[A-Za-z_]\w*)\s*\(\s*(?<args>(?:(?:" + Literal + @")\s*(?:,\s*(?:" + Literal + @")\s*)*)?)\)");
		static readonly CookieContainer Cookies = new CookieContainer();

		readonly Stack<string> history = new Stack<string>();
		readonly Repository repository = new Repository();
		string pending, address = "", text = "";
		int navigation;

		public ChromiumWebBrowser(string address) {
			this.pending = address;
			SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
		}

		public IRequestHandler RequestHandler { get; set; }
		public IRequestContext RequestContext { get; set; }
		public IKeyboardHandler KeyboardHandler { get; set; }
		public IContextMenuHandler MenuHandler { get; set; }
		public IJavascriptObjectRepository JavascriptObjectRepository => repository;
		public bool CanGoBack { get { lock (history) return history.Count > 0; } }

		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
		public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
		public event EventHandler<LoadErrorEventArgs> LoadError;

		/// <summary>
		/// Each call gives a new frame that knows only the current address, whereas CefSharp's main
		/// frame also runs scripts and loads pages.
		/// </summary>
		public IFrame GetMainFrame() => new Page(address);

		/// <summary>
		/// The body is empty, so nothing opens, whereas CefSharp opens Chromium's developer tools
		/// window.
		/// </summary>
		public void ShowDevTools() { }

		public void LoadUrl(string url) {
			if (IsHandleCreated) BeginInvoke(new Action(() => Browse(url, false)));
			else pending = url; // events need the window handle: loaded from OnHandleCreated
		}

		public void Back() {
			string url;
			lock (history) { if (history.Count == 0) return; url = history.Peek(); }
			BeginInvoke(new Action(() => Browse(url, true)));
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			if (string.IsNullOrEmpty(pending)) return;
			var url = pending;
			pending = null;
			BeginInvoke(new Action(() => Browse(url, false)));
		}

		bool Current(int id) => id == Volatile.Read(ref navigation) && !IsDisposed && !Disposing;

		// On the UI thread: ask the request handler, then fetch on a worker thread.
		void Browse(string url, bool back) {
			if (IsDisposed) return;
			try {
				if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, new Page(url), GetMainFrame(), new Page(url), false, false)) return;
			} catch (Exception ex) {
				Trace.WriteLine("ChromiumWebBrowser: OnBeforeBrowse failed, navigation cancelled: " + ex);
				return;
			}
			var id = Interlocked.Increment(ref navigation);
			new Thread(() => Fetch(url, back, id)) { IsBackground = true }.Start();
		}

		void Fetch(string url, bool back, int id) {
			try {
				Raise(LoadingStateChanged, new LoadingStateChangedEventArgs(true), id);
				Raise(FrameLoadStart, new FrameLoadStartEventArgs(url), id);
				string html, final;
				try {
					if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
						throw new UriFormatException("Invalid URL: " + url);
					var request = (HttpWebRequest)WebRequest.Create(uri);
					request.CookieContainer = Cookies;
					HttpWebResponse response;
					try { response = (HttpWebResponse)request.GetResponse(); }
					catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; } // an error page is still a page
					using (response)
					using (var reader = new StreamReader(response.GetResponseStream())) {
						html = reader.ReadToEnd();
						final = response.ResponseUri.ToString();
					}
				} catch (Exception ex) {
					Raise(LoadError, new LoadErrorEventArgs(url, ErrorCode(ex), ex.Message), id);
					Raise(LoadingStateChanged, new LoadingStateChangedEventArgs(false), id);
					return;
				}
				if (!Current(id)) return;
				lock (history) {
					if (back) { if (history.Count > 0) history.Pop(); } else if (address != "") history.Push(address);
					address = final;
				}
				var body = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				body = Regex.Replace(Regex.Replace(body, @"<(br|p|div|h\d|li|tr|title)\b[^>]*>", "\n", RegexOptions.IgnoreCase), @"<[^>]*>", "");
				text = Regex.Replace(Regex.Replace(WebUtility.HtmlDecode(body), @"[ \t\r\f]+", " "), @"\s*\n\s*", "\n").Trim();
				Raise(LoadingStateChanged, new LoadingStateChangedEventArgs(false), id);
				if (Current(id)) BeginInvoke(new Action(() => Run(html, final)));
			} catch (Exception ex) {
				Trace.WriteLine("ChromiumWebBrowser: " + ex.Message);
			}
		}

		void Raise<T>(EventHandler<T> handler, T args, int id) {
			if (Current(id)) handler?.Invoke(this, args);
		}

		static CefErrorCode ErrorCode(Exception ex) {
			switch ((ex as WebException)?.Status) {
				case WebExceptionStatus.Timeout: return CefErrorCode.TimedOut;
				case WebExceptionStatus.ConnectFailure: return CefErrorCode.ConnectionRefused;
				case WebExceptionStatus.NameResolutionFailure: return CefErrorCode.NameNotResolved;
			}
			return ex is UriFormatException ? CefErrorCode.InvalidUrl : CefErrorCode.Failed;
		}

		// On the UI thread: the page's statements in order; a failing one ends the script, as an uncaught error would.
		void Run(string html, string baseUrl) {
			Invalidate();
			foreach (Match block in ScriptBlock.Matches(html))
				foreach (Match statement in Statement.Matches(block.Groups[1].Value)) {
					if (IsDisposed) return;
					try {
						if (statement.Groups["href"].Success)
							Browse(new Uri(new Uri(baseUrl), (string)Value(statement.Groups["href"].Value)).ToString(), false);
						else if (repository.Objects.TryGetValue(statement.Groups["obj"].Value, out var target))
							Call(target, statement.Groups["method"].Value, Regex.Matches(statement.Groups["args"].Value, Literal).Cast<Match>().Select(m => Value(m.Value)).ToArray());
					} catch (Exception ex) {
						Trace.WriteLine("ChromiumWebBrowser: script stopped at '" + statement.Value + "': " + (ex.InnerException ?? ex));
						return;
					}
				}
		}

		void Call(object target, string name, object[] args) {
			var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
				(repository.NameConverter?.ConvertToJavascript(m) ?? char.ToLowerInvariant(m.Name[0]) + m.Name.Substring(1)) == name
				&& m.GetParameters().Length == args.Length);
			if (method == null) throw new MissingMethodException(target.GetType().Name, name);
			var types = method.GetParameters().Select(p => Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType).ToArray();
			method.Invoke(target, args.Select((a, i) => a == null ? null : Convert.ChangeType(a, types[i], CultureInfo.InvariantCulture)).ToArray());
		}

		static object Value(string literal) {
			if (literal[0] == '"' || literal[0] == '\'')
				return Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(u[0-9a-fA-F]{4}|.)", m => {
					var c = m.Groups[1].Value;
					return c.Length == 5 ? ((char)Convert.ToInt32(c.Substring(1), 16)).ToString() : c == "n" ? "\n" : c == "t" ? "\t" : c == "r" ? "\r" : c;
				});
			if (literal == "null") return null;
			if (literal == "true" || literal == "false") return literal == "true";
			return double.Parse(literal, CultureInfo.InvariantCulture);
		}

		protected override void OnPaint(PaintEventArgs e) {
			e.Graphics.Clear(Color.White);
			TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, Color.Black, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			Focus();
			base.OnMouseDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			e.Handled |= Key(KeyType.RawKeyDown, e);
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			base.OnKeyUp(e);
			e.Handled |= Key(KeyType.KeyUp, e);
		}

		bool Key(KeyType type, KeyEventArgs e) {
			if (KeyboardHandler == null) return false;
			var flags = (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
			var shortcut = false;
			try {
				// The native key code is always 0 here and the shortcut flag is never read
				// afterwards, whereas CefSharp passes the platform's own key code.
				return KeyboardHandler.OnPreKeyEvent(this, new Page(address), type, (int)e.KeyCode, 0, flags, e.Alt, ref shortcut)
					|| KeyboardHandler.OnKeyEvent(this, new Page(address), type, (int)e.KeyCode, 0, flags, e.Alt);
			} catch (Exception ex) {
				Trace.WriteLine("ChromiumWebBrowser: key handler failed: " + ex);
				return true;
			}
		}

		class Page : IFrame, IRequest, IBrowser {
			public Page(string url) { Url = url; }
			public string Url { get; }
		}

		class Repository : IJavascriptObjectRepository {
			public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();
			public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
			public IJavascriptNameConverter NameConverter { get; set; }
			/// <summary>
			/// isAsync and options are ignored, and every object is stored for the synchronous
			/// statement calls, whereas CefSharp uses them to choose async binding and binding
			/// options.
			/// </summary>
			public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null) => Objects[name] = objectToBind;
			/// <summary>
			/// This event is never raised in this stub, whereas CefSharp raises it when a script
			/// asks for an object that has not been registered.
			/// </summary>
			public event EventHandler<JavascriptBindingEventArgs> ResolveObject;
		}
	}
}
