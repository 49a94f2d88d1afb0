/*
 * Collects the outcome of reading or writing dialog values. Success starts true, and any AddError
 * or Cancel turns it false, so a handler can record several errors before the caller checks the
 * result. Each UpdateVarError ties a message to an optional control, input table and tag.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SELTARIX.Components.Components;
using SELTARIX.Components.Interfaces;
using SELTARIX.Locale;

namespace SELTARIX.Components.Args
{
    public class UpdateVarError
    {
        public UpdateVarError(Control control, string text)
        {
            Control = control;
            Text = text;
        }

        /// <summary>
        /// Message-only error; Control stays null.
        /// </summary>
        public UpdateVarError(string text)
        {
            Text = text;
        }

        public Control Control { get; set; }
        public InputTable InputTable { get; set; }

        public string Text { get; set; }
        public object Tag { get; set; }
    }

    public class UpdateVarArgs
    {
        public UpdateVarArgs()
        {
            Success = true;
            Errors = new List<UpdateVarError>();
        }

        public IDialog Dialog { get; set; }
        public IDialogInPlace InplaceDialog { get; set; }

        public bool Success { get; set; }
        public bool Nullable { get; set; }
        public bool Cancelled { get; set; }

        public int Index { get; set; }
        public bool HasMore { get; set; }

        public InputTable InputTable { get; set; }
        /// <summary>
        /// Created empty in the constructor and replaceable only inside the assembly, so callers
        /// add entries through AddError, which keeps Success in step.
        /// </summary>
        public List<UpdateVarError> Errors { get; internal set; }
        public Dictionary<string, object> ViewData { get; set; }

        public void AddError(Control control, string text, object tag = null)
        {
            Errors.Add(new UpdateVarError(control, text) { Tag = tag });
            Success = false;
        }

        public void AddError(InputTable inputTable, Control control, string text, object tag = null)
        {
            Errors.Add(new UpdateVarError(control, text) { Tag = tag, InputTable = inputTable });
            Success = false;
        }

        public void AddError(string text, object tag = null)
        {
            Errors.Add(new UpdateVarError(text) { Tag = tag });
            Success = false;
        }

        /// <summary>
        /// Marks the update as both cancelled and failed without adding an error, so Errors can be
        /// empty while Success is false.
        /// </summary>
        public void Cancel()
        {
            this.Cancelled = true;
            this.Success = false;
        }
    }
}
