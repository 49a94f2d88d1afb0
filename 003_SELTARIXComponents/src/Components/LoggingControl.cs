/*
 * Keeps a list of timestamped messages and paints them console-style on black, with the newest at
 * the bottom. Log and LogError only append entries. Each change to the collection sets a dirty
 * flag, and a one-second timer invalidates the control while that flag is set. Painting also trims
 * the oldest entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Locale;


namespace SELTARIX.Components.Components
{
	public class LoggingControl : UserControl
	{
		/// <summary>
		/// One log entry. ToString returns Text, which is what gets painted. A null Color selects
		/// the default green text and gray date.
		/// </summary>
		public class LogInfo
		{
			public string Text { get; set; }
			public DateTime Date { get; set; }
			public Color? Color { get; set; }

			public override string ToString()
			{
				return Text;
			}
		}

		protected bool showSeconds;
		protected bool dirty;
		protected ObservableCollection<object> log;

		private IContainer components;
		private Timer timer1;

		public bool ShowSeconds
		{
			get { return showSeconds; }
			set { showSeconds = value; }
		}

		public LoggingControl()
		{
			this.InitializeComponent();
			this.TranslateComponents();

			this.log = new ObservableCollection<object>();
			this.log.CollectionChanged += this.Log_CollectionChanged;
			// Every paint redraws the whole client area, so double buffering keeps it from
			// flickering.
			this.DoubleBuffered = true;

		}

		private void Log_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.dirty = true;
		}

		public void Log(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return;
			}

			// The prefix is tested after lowercasing, so "Fehler:" and "FEHLER:" also turn the
			// entry red. Null or empty input was already dropped above.
			if (s.ToLower().StartsWith("fehler:"))
			{
				this.log.Add(new LogInfo() { Text = s, Date = DateTime.Now, Color = Color.Red });
				return;
			}

			this.log.Add(new LogInfo() { Text = s, Date = DateTime.Now });
		}

		public void LogError(string s)
		{
			this.log.Add(new LogInfo() { Text = s, Date = DateTime.Now, Color = Color.Red });
		}

		private void LoggingControl_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.Black, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));

			var font = new Font("Consolas", 10.0f);
			var cr = new SolidBrush(Color.FromArgb(0, 255, 33));
			var leftMargin = 8;

			var x = leftMargin;
			var charheight = (int)e.Graphics.MeasureString("Q|", font).Height;
			var charWidth = (int)e.Graphics.MeasureString("B", font).Width;
			var y = this.ClientSize.Height - 8;
			var numLines = this.ClientSize.Height / charheight;
			var lineWidth = this.ClientSize.Width - x - 20;

			var numCols = lineWidth / charWidth;

			// Removes the oldest entries until at most twice the visible row count remain. For
			// example, a 200-pixel client with 16-pixel rows gives 12 rows and keeps 24 entries.
			while (this.log.Count > numLines * 2)
			{
				this.log.RemoveAt(0);
			}
			
			// The count from one "B" is only an estimate. The string of Q's grows until its
			// measured width reaches lineWidth, so numCols ends at the first count that is not
			// narrower.
			var s = "";
			for (var i = 0; i < numCols; i++)
			{
				s += "Q";
			}

			var measured = e.Graphics.MeasureString(s, font);
			while (measured.Width < lineWidth)
			{
				s += "Q";
				numCols++;
				measured = e.Graphics.MeasureString(s, font);
			}

			// Walks from the newest entry backwards, raising y by each entry's wrapped height.
			// Rows drawn after half the visible rows turn silver.
			var lineCounter = 0;
			for (var i = this.log.Count - 1; i >= 0 && y > 0; i--)
			{
				var logInfo = this.log[i] as LogInfo;
				var s1 = logInfo?.ToString() ?? "";
				// A line holds the columns right of the date, which takes 14 character widths with
				// seconds and 4 without, and one more.
				var nc = logInfo == null ? numCols : numCols - (showSeconds ? 15 : 5);
				// Wrapped line count is the ceiling of length over the line's columns. For
				// example, 95 characters at 40 columns gives 3 lines.
				var linecount = s1.Length / nc;
				if ((s1.Length % nc) != 0)
				{
					linecount++;
				}

				var ox = x;
				y -= charheight * linecount;

				if (logInfo != null)
				{
					// With seconds on, the date uses the default DateTime format and the text
					// starts 14 widths right. Otherwise only HH:mm is shown and the text starts 4
					// widths right.
					if (showSeconds)
					{
						e.Graphics.DrawString(logInfo.Date.ToString(), font, logInfo.Color.HasValue ? new SolidBrush(logInfo.Color.Value) : Brushes.Gray, new Point(ox + 2, y + 2));
						ox += charWidth * 14;
					} else
					{
						e.Graphics.DrawString(logInfo.Date.ToString("HH:mm"), font, logInfo.Color.HasValue ? new SolidBrush(logInfo.Color.Value) : Brushes.Gray, new Point(ox + 2, y + 2));
						ox += charWidth * 4;
					}
				}

				// Each pass cuts up to nc characters off the front of s1 and draws them one row
				// lower.
				for (var j = 0; j < linecount; j++)
				{
					var ss = s1;
					if (ss.Length > nc)
					{
						ss = ss.Substring(0, nc);
					}

					s1 = s1.Remove(0, ss.Length);
					e.Graphics.DrawString(ss, font, (lineCounter >= numLines / 2) ? Brushes.Silver : (logInfo.Color.HasValue ? new SolidBrush(logInfo.Color.Value) : cr), new Point(ox + 2, y + j * charheight + 2));
					lineCounter++;
				}
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			if (this.dirty)
			{
				this.Invalidate();
			}
		}

		public void Clear()
		{
			this.log.Clear();
			this.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The timer is owned by components, so Dispose releases it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.timer1 = new Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// LoggingControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "LoggingControl";
			this.Paint += new PaintEventHandler(this.LoggingControl_Paint);
			this.ResumeLayout(false);
		}

		public void TranslateComponents()
		{
		}

		
	}
}
