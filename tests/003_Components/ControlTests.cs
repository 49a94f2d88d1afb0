using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Forms;
using Xunit;
using static SELTARIX.Components.Classes.Types;
using TextBox = SELTARIX.Components.Components.TextBox;

namespace Prideren.Tests.Components
{
    public class ControlTests
    {
        // Counts the mouse wheel messages that the forwarder hands to its control's window.
        class WheelForwarder : MessageForwarder
        {
            const int WM_MOUSEWHEEL = 0x020A;
            public int Wheels;
            readonly Control control;

            public WheelForwarder(Control control, Control parent) : base(control, parent, WM_MOUSEWHEEL) { this.control = control; }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_MOUSEWHEEL && m.HWnd == control.Handle) Wheels++;
                base.WndProc(ref m);
            }
        }

        static bool waitFor(Func<bool> condition)
        {
            for (var end = DateTime.Now.AddSeconds(5); !condition() && DateTime.Now < end; ) Application.DoEvents();
            return condition();
        }

        [Fact]
        public void Input_fields()
        {
            using (var form = new Form())
            {
                // A new record: the enum combo stays empty, so writing refuses it like any invalid value.
                var table = new InputTable { Dock = DockStyle.Fill };
                var name = new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v);
                var kind = new InputField { Name = "Kind", Text = "Art", InputType = InputType.ComboBox, DropDownStyle = ComboBoxStyle.DropDownList }.Bind<Person, Kind>(p => p.Kind, (p, v) => p.Kind = v);
                table.Inputs.Add(name);
                table.Inputs.Add(kind);
                form.Controls.Add(table);
                table.Realize();
                form.Show();
                table.UpdateVar(UpdateDirection.Clear, null, new UpdateVarArgs());
                ((TextBox)table[name]).Text = "Anna";
                var args = new UpdateVarArgs();
                Assert.False(table.UpdateVar(UpdateDirection.Write, new Person(), args));
                Assert.Same(table[kind], args.Errors.Single().Control);

                // An optional field turns back into its kind; dependencies add up.
                var owner = new InputField { InputType = InputType.DropDown }.MakeOptional();
                Assert.True(owner.IsOptional());
                Assert.Equal(InputType.DropDown, owner.MakeNotOptional().InputType);
                var note = new InputField().MakeDependent(name).MakeDependent(kind);
                Assert.Equal(new[] { name, kind }, note.DependsOn);
            }
        }

        [Fact]
        public void Workers_and_timers()
        {
            using (var form = new Form())
            {
                form.Show();
                // A timer used again runs only the new action.
                var timer = new System.Windows.Forms.Timer();
                int first = 0, second = 0;
                timer.SetTimeout(() => first++, 10);
                Assert.True(waitFor(() => first == 1));
                timer.SetTimeout(() => second++, 10);
                Assert.True(waitFor(() => second == 1));
                Assert.Equal(1, first);

                // An item queued just as the worker finds its queue empty still runs.
                var worker = new MultiThreadedQueueWorker();
                var control = new Control();
                Action<bool, int> check = (ok, round) => { if (!ok) Assert.Fail("round " + round + ", still queued: " + worker.Items.Count + ", worker running: " + worker.Working); };
                for (var i = 0; i < 200; i++)
                {
                    bool handled = false, done = false;
                    worker.QueueAction(this, (s, e) => handled = true, control, "a" + i, m => { Thread.Sleep(1); return 1; });
                    for (var end = Stopwatch.GetTimestamp() + Stopwatch.Frequency * 5; !handled && Stopwatch.GetTimestamp() < end; ) { }
                    check(handled, i);
                    // Busy waits of 0 to 195 microseconds, so one lands after the worker's last look at the queue.
                    for (var end = Stopwatch.GetTimestamp() + i % 40 * Stopwatch.Frequency / 200000; Stopwatch.GetTimestamp() < end; ) { }
                    worker.QueueAction(this, (s, e) => done = true, control, "b" + i, m => { Thread.Sleep(1); return 2; });
                    check(waitFor(() => done), i);
                }

                // A null result and a null tag are reported too.
                object[] got = null;
                worker.QueueAction(this, (s, e) => got = new[] { e.Tag, e.Value }, control, null, m => null);
                Assert.True(waitFor(() => got != null));
            }

            // A mouse wheel over a list while a text box beside it has the focus goes to the list,
            // and the dialog's message loop runs on.
            using (var dialog = new Form { ClientSize = new Size(300, 200) })
            {
                var panel = new Panel { Dock = DockStyle.Fill };
                var box = new TextBox { Bounds = new Rectangle(10, 10, 100, 20) };
                var list = new ListBox { Bounds = new Rectangle(10, 50, 200, 100) };
                panel.Controls.AddRange(new Control[] { box, list });
                dialog.Controls.Add(panel);
                WheelForwarder forwarder = null;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                var ticks = 0;
                timer.Tick += (s, e) => { if (forwarder.Wheels > 0 || ++ticks > 50) dialog.Close(); };
                dialog.Shown += (s, e) =>
                {
                    forwarder = new WheelForwarder(list, panel);
                    box.Focus();
                    var at = list.PointToScreen(new Point(50, 50));
                    Process.Start("xdotool", "mousemove " + at.X + " " + at.Y + " click 5").WaitForExit();
                    timer.Start();
                };
                dialog.ShowDialog();
                timer.Dispose();
                forwarder.Dispose();
                Assert.Equal(1, forwarder.Wheels);
            }
        }

        [Fact]
        public void Items_glyphs_wizard_and_paging()
        {
            // An item without a value equals only another item without one.
            Assert.False(new ObjectItem<string>(null, "Keine").Equals("Keine"));
            Assert.True(new ObjectItem<string>(null, "Keine").Equals(new ObjectItem<string>(null)));

            // Another style or size of a glyph is another image.
            var glyphs = new GlyphImageList(16);
            var pencil = glyphs.GetGlyph("pencil", Color.Red);
            Assert.NotEqual(pencil, glyphs.GetGlyph("pencil", Color.Red, FontStyle.Bold));
            Assert.NotEqual(pencil, glyphs.GetGlyph("pencil", 8, Color.Red, FontStyle.Regular));

            // A page's longer Next text fits on the button.
            using (var wizard = new WizardForm())
            {
                wizard.Pages.Add(new WizardPage { Title = "Abo", NextButtonText = "Abo abschließen" });
                Button next = null;
                EventHandler idle = null;
                idle = (s, e) =>
                {
                    Application.Idle -= idle;
                    next = wizard.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Abo abschließen");
                    wizard.DialogResult = DialogResult.Cancel;
                };
                Application.Idle += idle;
                wizard.Execute(new object[0]);
                Assert.True(next.Width >= TextRenderer.MeasureText(next.Text, next.Font).Width, next.Width + " px");
            }

            // An index past the last page shows the first page, as the index says.
            var rows = Enumerable.Range(1, 25).Select(i => i.ToString()).ToList();
            var past = new PaginatedList<string>(rows.AsQueryable(), 5, 10);
            Assert.Equal(0, past.PageIndex);
            Assert.Equal(rows.Take(10), past);
        }
    }
}
