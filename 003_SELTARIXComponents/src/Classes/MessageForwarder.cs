/*
 * Redirects chosen window messages to a control while the mouse is over it, even when keyboard
 * focus is elsewhere inside the parent control. It attaches to the control's handle as a
 * NativeWindow. It registers itself as an application message filter only while the control has a
 * parent, adding or removing the filter as the parent changes, and Dispose removes the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using SELTARIX.Components.Extensions;

namespace SELTARIX.Components.Classes
{
	public class MessageForwarder : NativeWindow, IMessageFilter, IDisposable
	{
		[DllImport("user32.dll")]
		private static extern IntPtr GetFocus();
		private Control _Control;
		private Control _ParentControl;
		private Control _PreviousParent;
		private HashSet<int> _Messages;

		public MessageForwarder(Control control, Control parentControl, int message)
			: this(control, parentControl, new[] { message })
		{
		}

		/// <summary>
		/// Reading control.Handle creates the handle if it does not exist yet, which AssignHandle
		/// needs.
		/// </summary>
		public MessageForwarder(Control control, Control parentControl, IEnumerable<int> messages)
		{
			this._Control = control;
			this._ParentControl = parentControl;
			AssignHandle(control.Handle);
			this._Messages = new HashSet<int>(messages);
			this._PreviousParent = control.Parent;
			control.ParentChanged += control_ParentChanged;

			if (control.Parent != null) Application.AddMessageFilter(this);
		}
		protected bool isChildFocused()
		{
			// Check if any child control of the parent owns the window with input focus (user32
			// GetFocus, or the managed fallback where user32 is missing).
			for (Control owner = _ParentControl.GetFocusedControl(); owner != null; owner = owner.Parent)
				if (owner == _ParentControl)
					return true;
			return false;
		}

		public bool PreFilterMessage(ref Message m)
		{
			// All of these must hold: the message is in the set, the control can take focus but
			// does not have it, the cursor is over the control, and focus lies within the parent.
			if (_Messages.Contains(m.Msg))
				if (_Control.CanFocus)
					if (!_Control.Focused)
						if (isMouseOverControl())
							if (isChildFocused())
							{
								// Retargeting HWnd and returning true delivers the message to this
								// control instead of its original target.
								m.HWnd = _Control.Handle;
								WndProc(ref m);
								return true;
							}
			return false;
		}

		public bool isMouseOverControl()
		{
			Point pos = Cursor.Position;
			// Control bounds are relative to its parent, so they are mapped through that parent.
			return _Control.Parent.RectangleToScreen(_Control.Bounds).Contains(pos);
		}

		private void control_ParentChanged(object sender, EventArgs e)
		{
			if (_Control.Parent == null)
				Application.RemoveMessageFilter(this);
			else if (_PreviousParent == null)
				Application.AddMessageFilter(this);
			_PreviousParent = _Control.Parent;
		}

		public void Dispose()
		{
			Application.RemoveMessageFilter(this);
		}
	}
}
