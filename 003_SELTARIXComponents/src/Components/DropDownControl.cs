/*
 * A user control that shows a value as read-only text beside a browse button, with optional clear
 * and copy buttons docked to its right. The browse button, the space key in a read-only box,
 * Browse() and, when ButtonClickOnTextBoxEnter is set, entering the box all lead to
 * OnButtonClicked, whose handlers are expected to set Value and Text. UpdateVar moves a nullable
 * long between a caller's getter and setter and this control, keeping an optional null selector in
 * step. Each change to Value re-runs updateEnabled, and every size or button change re-runs
 * arrangeControls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Interfaces;
using SELTARIX.Locale;
using static SELTARIX.Locale.Texts;

namespace SELTARIX.Components.Components
{
    public partial class DropDownControl : UserControl, IModifyable, INullableInput
    {

        /// <summary>
        /// Backing field of Value; writing it directly skips the button enablement refresh that the
        /// Value setter does.
        /// </summary>
        public object value;

        public DropDownControl()
        {
            // Translation must follow InitializeComponent, because it writes to the buttons
            // created there.
            InitializeComponent();
            TranslateComponents();
            textBox1.Modified += textBox1_Modified;
            arrangeControls();

        }

        public bool ButtonClickOnTextBoxEnter { get; set; } = false;

        public INullableSelector nullableSelector = null;

        public INullableSelector NullableSelector
        {
            get => nullableSelector;
            set
            {
                nullableSelector = value;
                if (nullableSelector != null)
                {
                    nullableSelector.Modified += nullableSelector_Modified;
                    // Runs the handler once straight away so the selector's current state is
                    // applied without waiting for its first change.
                    nullableSelector_Modified(value, new ModifiedArgs());
                }
            }
        }


        public event ModifiedHandler Modified;

        public event EventHandler ButtonClicked;

        public event EventHandler TextChanged;

        public bool MultiLine
        {
            get
            {
                return textBox1.Multiline;
            }
            set
            {
                textBox1.Multiline = value;
            }
        }
        
        public Color TextBoxBackColor
        {
            get
            {
                return textBox1.BackColor;
            }
            set
            {
                // Forces alpha to 255, since WinForms text boxes reject transparent background
                // colours.
                textBox1.BackColor = Color.FromArgb(255, value);
            }
        }
        public Image Image
        {
            get
            {
                return button1.Image;
            }
            set
            {
                button1.Image = value;
            }
        }

        public string ButtonText
        {
            get
            {
                return button1.Text;
            }
            set
            {
                button1.Text = value;
                DropDownControl_Resize(this, new System.EventArgs());
            }
        }

        public int ButtonWidth
        {
            get
            {
                return button1.Width;
            }
            set
            {
                button1.Width = value;
                // AutoSize is turned off so the set width is kept rather than recomputed from the
                // text.
                button1.AutoSize = false;
                DropDownControl_Resize(this, new EventArgs());
            }
        }

        public bool ClearButton
        {
            get
            {
                return buttonDelete.Visible;
            }
            set
            {
                buttonDelete.Visible = value;
                arrangeControls();
            }
        }

        public bool CopyButton
        {
            get
            {
                return btnCopy.Visible;
            }
            set
            {
                btnCopy.Visible = value;
                arrangeControls();
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            updateEnabled();
        }

        private void updateEnabled()
        {
            textBox1.Enabled = Enabled;
            button1.Enabled = Enabled;
            // Clear needs a value and copy needs a string value; for example Value = 42L enables
            // clear but not copy.
            buttonDelete.Enabled = Enabled && value != null;
            btnCopy.Enabled = Enabled && value != null && value is string;
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            if (textBox1 != null)
            {
                textBox1.Text = Text;

            }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                updateEnabled();
            }
        }

        public bool Readonly
        {
            get
            {
                return textBox1.ReadOnly;
            }
            set
            {
                textBox1.ReadOnly = value;

            }
        }


        /// <summary>
        /// Every path returns true. Read calls get() up to three times, once for Value, once for
        /// the text and once for the selector, so all three reflect whatever the getter returns at
        /// each call.
        /// </summary>
        public bool UpdateVar(
         UpdateDirection dir, Func<long?> get, Action<long?> set, Func<long, string> getText, UpdateVarArgs args
     ){
            switch (dir)
            {
                
                case UpdateDirection.Clear:
                    Value = null;
                    // Empty values show the localized "<leer>" text rather than an empty string.
                    Text = _("<leer>");
                    if (nullableSelector != null)
                    {
                        nullableSelector.IsNull = true;
                    }

                    break;
                case UpdateDirection.Read:
                                    Value = get();
                    if (Value == null)
                    {

                        Text = _("<leer>");
                    }
                    else {
                        Text = getText(get().Value);

                    }

                    if (nullableSelector != null)
                    {
                        nullableSelector.IsNull = get() == null;
                    }
                    break;
                case UpdateDirection.Write:
                    // A selector marked null wins over any Value: null is written and the method
                    // returns early.
                    if (nullableSelector != null && nullableSelector.IsNull) {
                        set(null);
                        return true;
                    }
                    set(Value == null ? (long?)null : Convert.ToInt64(Value));
                    break;

            }
            return true;
        }

        public void PerformModified()
        {
            OnModified();
        }
        private void textBox1_Modified(object sender, ModifiedArgs args)
        {

            OnModified();
        }

        private void nullableSelector_Modified(object sender, ModifiedArgs args)
        {
   
        }
            

        private void DropDownControl_Resize(object sender, EventArgs e)
        {
            arrangeControls();
        }
        private void arrangeControls()
        {
          
            // Centres the box vertically before stretching it; with a client height of 24 and a
            // box height of 20, Top becomes 12 - 10 = 2, then Height is set to 24.
            textBox1.Top = (ClientSize.Height / 2) - (textBox1.Height / 2);
            textBox1.Left = 0;

            // The buttons are docked right, so the box fills the space up to the browse button;
            // with button1 at its designer position of 412, the box is 408 wide.
            textBox1.Width = button1.Left - 4;
            textBox1.Height = ClientSize.Height;


        }
        private void DropDownControl_Load(object sender, EventArgs e)
        {
            if (textBox1 != null)
            {
                textBox1.Text = Text;

            }
            arrangeControls();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            OnButtonClicked();
        }


        /// <summary>
        /// Listeners are notified first; afterwards a non-null Value clears the selector's null
        /// flag, while a null Value leaves it as it is.
        /// </summary>
        protected virtual void OnModified()
        {
            if (Modified != null)
            {
                Modified(this, new ModifiedArgs());
            }

            if (nullableSelector != null)
            {
                if (Value != null)
                {
                    nullableSelector.IsNull = false;
                }
            }

        }
        protected virtual void OnButtonClicked()
        {
            if (ButtonClicked != null)
            {
                ButtonClicked(this, new EventArgs());
            }

            // Handlers may have set Value, so the clear and copy buttons are re-evaluated here.
            updateEnabled();
            // Cleared so that giving focus back to the text box does not raise Enter and click the
            // button again through textBox1_Enter.
            ButtonClickOnTextBoxEnter = false;

          
            // Focus is returned through a 100 ms SetTimeout call on a new Forms timer rather than
            // directly.
            new System.Windows.Forms.Timer().SetTimeout(() => {
                textBox1.Focus();
            }, 100);


        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
            // The comparison stops this handler and OnTextChanged from writing the same text back
            // and forth.
            if (Text != textBox1.Text) {
                Text = textBox1.Text;
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Space on a read-only box acts like a click on the browse button.
            if (Readonly && e.KeyChar == ' ')
            {
                button1.PerformClick();
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            Value = null;
            // Clearing leaves an empty string, unlike UpdateVar's "<leer>".
            Text = "";
            updateEnabled();
        }

        private void textBox1_Enter(object sender, EventArgs e)
        {
            if (ButtonClickOnTextBoxEnter)
            {
                button1.PerformClick();
            }
        }
        public void Browse()
        {
            // Lets code open the browse action as if the user clicked; ButtonClicked is raised
            // through button1_Click.
            button1.PerformClick();
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(this.value.ToString());
            arrangeControls();
        }
    }

}
