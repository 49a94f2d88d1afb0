/*
 * A component that holds the settings of one input in a generated form: its kind (InputType),
 * text, hint, layout, and the callbacks that decide visibility, validity and how a model value
 * reaches its control. Most property setters store the value and then raise Changed through
 * OnChanged, but the callback properties, Visible, Valid, Readonly and the fluent helpers write
 * fields directly and raise nothing. Bind stores typed getter and setter lambdas as object-based
 * delegates, which Get and Set later call on a model. The fluent methods return this so they can
 * be chained, and ConvertTo, AsString and AsUpperCaseString each wrap the UpdateVar already
 * present, so the order of these calls decides which conversion runs outermost. The copy
 * constructor copies most settings into a new field.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Components;
using SELTARIX.Components.Interfaces;
using SELTARIX.Components.Args;
using SELTARIX.Components.Extensions;
using static SELTARIX.Components.Classes.Types;
using System.Linq;
using SELTARIX.Components.Collections;

namespace SELTARIX.Components.Classes {
    /// <summary>
    /// Text is the default property, the one a property grid selects first, and the designer
    /// neither shows the class in the toolbox nor creates it at design time.
    /// </summary>
    [Serializable]
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    [DefaultProperty("Text")]
    public class InputField:Component, ICloneable {

        //
        // Fields for properies
        //

        protected bool visible=true;
        /// <summary>
        /// Valid returns this stored flag only when no isValid callback is set.
        /// </summary>
        protected bool valid=true;
        protected bool matched=true;
        /// <summary>
        /// Defaults to true, so a new field is read-only until Readonly is set to false.
        /// </summary>
        protected bool _readonly=true;
        /// <summary>
        /// Defaults to 100 by 20; TableViewInputField starts at 500 by 200 and AsLabel sets the
        /// width to 0.
        /// </summary>
        protected int width=100;
        protected int height=20;

        protected ComboBoxStyle dropDownStyle=ComboBoxStyle.DropDown;


        protected string text;
        protected string caption;
        protected string glyph;
        protected string buttonText;
        protected string rowText;
        protected string hint;
        protected string extension;
        protected int spaceBefore;
        protected string row;
        protected bool nullable;
        protected bool multiLine;
        protected bool resumeInputs;

        protected InputGroup group;
        protected InputType inputType;
        /// <summary>
        /// Holds the kind a field had before MakeOptional turned it Optional, so that
        /// MakeOptional(false) can restore it.
        /// </summary>
        protected InputType notOptionalType;
        protected char passwordChar;
        protected InputOrientation orientation;
        
        

        /// <summary>
        /// When set, these callbacks take precedence over the stored visible and valid flags in the
        /// Visible and Valid getters.
        /// </summary>
        protected Func<bool> isVisible;
        protected Func<bool> isValid;
        protected Func<Control, bool> isEmpty;
        protected Action<object, ModifiedArgs> modified; 
        protected Action<object, Control, InputField, EventArgs> buttonClicked;
        protected Func<UpdateDirection, object, UpdateVarArgs, string, Type, object> convertVar;
        protected Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> updateVar;
        protected Func<InputField, UpdateDirection, object, Control, UpdateVarArgs, string, object> updateVarWith;
        protected Action<Control> controlCreated;
        protected Func<Control> createCustomControl;

        protected HorizontalAlignment textAlignment;
        protected bool canClear;

        protected object dataSource;






        //
        //  ToString
        //

        public override string ToString() {
            // For example, a field named Amount whose kind is TextBox gives "Amount, TextBox".
            return Name + ", " + inputType.ToString();  
        }



        /// <summary>
        /// OnChanged calls this handler with the field as sender. The designer never writes it into
        /// generated code.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChangedHandler Changed { get; set; }

        /// <summary>
        /// MakeDependent fills this collection. The copy constructor copies its entries into a new
        /// collection, so a copy does not share the list.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InputFieldCollection DependsOn { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InputFieldCollection UpdatesWith { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<InputField, Control, bool> UpdateEnabled { get; set; }


        /// <summary>
        /// Called after the setter has stored the value. It fires on every assignment, even when
        /// the value does not change, and does nothing when no handler is set.
        /// </summary>
        protected virtual void OnChanged() {
            if(Changed != null) {
                Changed(this, new EventArgs());
            }
        }



        public string Text {
            get {
                return text;
            }
            set {
                text = value;
                OnChanged();
            }
        }

        public string Caption {
            get {
                return caption;
            }
            set {
                caption = value;
                OnChanged();
            }
        }

        public string Glyph {
            get {
                return glyph;
            }
            set {
                glyph = value;
                OnChanged();
            }
        }

        public string ButtonText {
            get {
                return buttonText;
            }
            set {
                buttonText = value;
                OnChanged();
            }
        }

        public string RowText {
            get {
                return rowText;
            }
            set {
                rowText = value;
                OnChanged();
            }
        }

        public string Hint {
            get {
                return hint;
            }
            set {
                hint = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Plain auto-property; unlike most settings it raises no Changed and is not copied by the
        /// copy constructor.
        /// </summary>
        public int ColumnIndex { get; set; }

        public string Extension {
            get {
                return extension;
            }
            set {
                extension = value;
                OnChanged();
            }
        }

        public int SpaceBefore {
            get {
                return spaceBefore;
            }
            set {
                spaceBefore = value;
                OnChanged();
            }
        }

        public string Row {
            get {
                return row;
            }
            set {
                row = value;
                OnChanged();
            }
        }

        public bool Nullable {
            get {
                return nullable;
            }
            set {
                nullable = value;
                OnChanged();
            }
        }

        public bool MultiLine {
            get {
                return multiLine;
            }
            set {
                multiLine = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Unlike the neighbouring setters, this one does not raise Changed.
        /// </summary>
        public bool ResumeInputs {
            get {
                return resumeInputs;
            }
            set {
                resumeInputs = value;
            }
        }

        public bool Realized { get; set; }

        public bool ButtonClickOnTextBoxEnter { get; set; }

        /// <summary>
        /// The copy constructor does not copy this, Control or HintLabel, so a copy starts with no
        /// controls attached.
        /// </summary>
        public Control AttachedControl { get; set; }


        public InputGroup Group {
            get {
                return group;
            }
            set {
                group = value;
                OnChanged();
            }
        }

        public InputType InputType
        {
            get { return inputType; }
            set
            {
                inputType = value;
                OnChanged();
            }
        }

        /// <summary>
        /// MakeAdvanced sets this to Advanced.
        /// </summary>
        public InputMode Mode { get; set; }

        public char PasswordChar {
            get {
                return passwordChar;
            }
            set {
                passwordChar = value;
                OnChanged();
            }
        }

        public InputOrientation Orientation {
            get {
                return orientation;
            }
            set {
                orientation = value;
                OnChanged();
            }
        }







        /// <summary>
        /// The setters of the callback properties below only store the delegate and raise no
        /// Changed.
        /// </summary>
        public Func<bool> IsVisible {
            get {
                return isVisible;
            }
            set {
                isVisible = value;
            }
        }

        public Func<bool> IsValid {
            get {
                return isValid;
            }
            set {
                isValid = value;
            }
        }

        public Func<Control, bool> IsEmpty {
            get {
                return isEmpty;
            }
            set {
                isEmpty = value;
            }
        }


        public Action<object, Control, InputField, EventArgs> ButtonClicked {
            get {
                return buttonClicked;
            }
            set {
                buttonClicked = value;
            }
        }


        public Func<UpdateDirection, object, UpdateVarArgs, string, Type, object> ConvertVar {
            get {
                return convertVar;
            }
            set {
                convertVar = value;
            }
        }

        public Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> UpdateVar {
            get {
                return updateVar;
            }
            set {
                updateVar = value;
            }
        }

        public Func<InputField, UpdateDirection, object, Control, UpdateVarArgs, string, object> UpdateVarWith {
            get {
                return updateVarWith;
            }
            set {
                updateVarWith = value;
            }
        }

        public Action<object, ModifiedArgs> Modified {
            get {
                return modified;
            }
            set {
                modified = value;
            }
        }

        public Action<Control> ControlCreated {
            get {
                return controlCreated;
            }
            set {
                controlCreated = value;
            }
        }

        public Func<Control> CreateCustomControl {
            get {
                return createCustomControl;
            }
            set {
                createCustomControl = value;
            }
        }

        public HorizontalAlignment TextAlignment {
            get {
                return textAlignment;
            }
            set {
                textAlignment = value;
            }
        }


        /// <summary>
        /// An invalid field is never visible: Valid is checked first, then an isVisible callback
        /// decides. The stored flag counts only when no callback is set, so setting Visible has no
        /// effect while IsVisible is assigned.
        /// </summary>
        public bool Visible {
            get {
                if(!Valid)
                    return false;

                if(isVisible != null)
                    return isVisible();


                return visible;
            }
            set {
                visible = value;
            }
        }

        /// <summary>
        /// A set isValid callback always wins over the flag that the setter stores.
        /// </summary>
        public bool Valid {
            get {
                if(isValid != null)
                    return isValid();


                return valid;
            }  
            set {  
                valid = value;
            }
        }

        public bool Matched {
            get {
                return matched;
            }
            set {
                matched = value;
            }
        }

        public bool CanClear {
            get {
                return canClear;
            }
            set {
                canClear = value;
            }
        }

        public bool Readonly
        {
            get { return _readonly; }
            set
            {
                _readonly = value;
            }
        }

        public int Width {
            get {
                return width;
            }
            set {
                width = value;
                OnChanged();
            }
        }

        public int Height {
            get {
                return height;
            }
            set {
                height = value;
                OnChanged();
            }
        }

        public ComboBoxStyle DropDownStyle {
            get {
                return dropDownStyle;
            }
            set {
                dropDownStyle = value;
            }
        }

        public object DataSource {
            get {
                return dataSource;
            }
            set {
                dataSource = value;
                OnChanged();
            }
        }

        public object Tag { get; set; }

        public string Placeholder { get; set; }

        public bool ShowFilter { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }

        public string ControlName { get; set; }

        public InputFieldCollection Collection { get; set; }

        /// <summary>
        /// Public field that the copy constructor does not copy, so each copy starts with an empty
        /// list only if constructed fresh.
        /// </summary>
        public List<LazyUpdateVar> LazyUpdateVars = new List<LazyUpdateVar>();

        public Color? HintColor { get; set; }

        public Color? LabelColor { get; set; }


        public Control Control { get; set; }
        public Label HintLabel { get; set; }

        /// <summary>
        /// Creates the collections and the Tags dictionary so that a new field never has them null;
        /// the copy constructor relies on this through this().
        /// </summary>
        public InputField()
        {
            DependsOn = new InputFieldCollection();
            UpdatesWith = new InputFieldCollection();
            Constraints = new InputConstraintCollection();
            Tags = new Dictionary<string,object>();
        }

        /// <summary>
        /// Copies fields directly rather than through the setters, so Changed does not fire while
        /// copying. DependsOn, UpdatesWith and Constraints get their entries copied into the fresh
        /// collections from this(). Tags, delegates, DataSource, Group and Collection are assigned,
        /// so the copy uses the same objects. Placeholder, ShowFilter, ColumnIndex, LazyUpdateVars,
        /// the controls and the Bind delegates with BoundType are not copied, so a copy is unbound
        /// until Bind is called on it.
        /// </summary>
        public InputField(InputField other) : this()
        {
            Changed = other.Changed;

            foreach(var de in other.DependsOn)
                DependsOn.Add(de);

            foreach(var de in other.UpdatesWith)
                UpdatesWith.Add(de);

            UpdateEnabled = other.UpdateEnabled;

            text = other.text;
            caption = other.caption;
            glyph = other.glyph;
            buttonText = other.buttonText;
            rowText = other.rowText;
            hint = other.hint;
            extension = other.extension;
            spaceBefore = other.spaceBefore;
            row = other.row;
            nullable = other.nullable;
            multiLine = other.multiLine;
            resumeInputs = other.resumeInputs;
            Realized = other.Realized;
            ButtonClickOnTextBoxEnter = other.ButtonClickOnTextBoxEnter;
            
            group = other.group;
            inputType = other.inputType;
            notOptionalType = other.notOptionalType;
            Mode = other.Mode;
            passwordChar = other.passwordChar;
            orientation = other.orientation;

            isVisible = other.isVisible;
            isValid = other.isValid;
            isEmpty = other.isEmpty;
            buttonClicked = other.buttonClicked;
            convertVar = other.convertVar;
            updateVar = other.updateVar;
            updateVarWith = other.updateVarWith;
            modified = other.modified;
            controlCreated = other.controlCreated;
            createCustomControl = other.createCustomControl;

            textAlignment = other.textAlignment;
            visible = other.visible;
            valid = other.valid;
            matched = other.matched;
            canClear = other.canClear;
            _readonly = other._readonly;
            width = other.width;
            height = other.height;
            dropDownStyle = other.dropDownStyle;

            dataSource = other.dataSource;
            Tag = other.Tag;

            Name = other.Name;
            Key = other.Key;
            ControlName = other.ControlName;
            Collection = other.Collection;

            HintColor = other.HintColor;
            LabelColor = other.LabelColor;
            // Assigned, not copied, so tags added through either field appear on both.
            Tags = other.Tags;


            // Constraints has a public setter, so the source may hold null here.
            if (other.Constraints != null)
                foreach (var co in other.Constraints)
                    Constraints.Add(co);
        }





        /// <summary>
        /// Shared between a field and its copies after the copy constructor.
        /// </summary>
        public Dictionary<string, object> Tags { get; set; }

        public InputConstraintCollection Constraints {
            get;
            set;
        }

        /// <summary>
        /// Wraps the typed lambdas in object-based delegates and records T in BoundType. The casts
        /// to E and T happen only when Get or Set runs, so a model or value of the wrong type fails
        /// at that point, not here.
        /// </summary>
        public InputField Bind<E, T>(Func<E, T> get, Action<E, T> set ) where E:class {
            this.BoundType = typeof(T);
            this.getFunc = (object model) => {
                    return get((E)model);
                };

            this.setFunc = (object model, object value) => {
                    set((E)model, (T)value);

                };
            return this;

        }

        /// <summary>
        /// Binds the whole model as the value: the getter returns the model itself. setFunc and
        /// BoundType keep whatever an earlier Bind gave them.
        /// </summary>
        public InputField Bind<E>() where E: class {
            getFunc = (object model) => {
                return model;
            };

            return this;
        }



        /// <summary>
        /// Binds only a getter and leaves setFunc and BoundType unchanged, so BoundSet stays false
        /// on a new field.
        /// </summary>
        public InputField Bind<E,T>(Func<E,T> get) where E : class {
            this.getFunc = (object model) => {
                return get((E)model);
            };
            return this;

        }


        // Value Functions

        private Func<object, object> getFunc;
        /// <summary>
        /// Stays null until the two-lambda Bind runs; BoundSet reports this.
        /// </summary>
        private Action<object,object> setFunc;

        /// <summary>
        /// The value type given to Bind, so that the input table can convert a control's value
        /// to it before Set casts it.
        /// </summary>
        public Type BoundType { get; private set; }

        /// <summary>
        /// Needs a bound setter (BoundSet true), because setFunc is called without a null check.
        /// The type arguments do not affect the cast: the bound setter casts to the T given to
        /// Bind.
        /// </summary>
        public void Set<E,T>(E model, T value) {
            setFunc(model, value);
        }
        /// <summary>
        /// Needs a bound getter. The result is cast to the caller's T. For example, after
        /// Bind&lt;E&gt;(), Get&lt;E,E&gt;(model) returns the model itself.
        /// </summary>
        public T Get<E,T>(E model) {
            return (T)getFunc(model);
        }

        public bool BoundGet { 
            get { return getFunc != null; } 
        }

        public bool BoundSet { 
            get { return setFunc != null; } 
        }

        /// <summary>
        /// Runs func on this field right away and returns the field, so arbitrary setup can sit
        /// inside a fluent chain.
        /// </summary>
        public InputField Do(Action<InputField> func) {
            func(this);

            return this;
        }


        /// <summary>
        /// Writes the field directly, so unlike the Hint setter it raises no Changed.
        /// </summary>
        public InputField WithHint(string hint) {
            this.hint = hint;
            return this;
        }

        
        /// <summary>
        /// When condition is false, func is never called and the field is returned unchanged.
        /// </summary>
        public InputField If(bool condition, Action<InputField> func) {
            if(condition == false)
                return this;

            func(this);
            
            return this;
        }

        public InputField Constraint(Action<InputConstraintCollection> func) {
            func(Constraints);
            return this;
        }


        /// <summary>
        /// Returns the conditional object from Constraints.If instead of this, so a chain continues
        /// on the constraint rather than on the field.
        /// </summary>
        public InputConstraintConditional ConstraintIf(Func<bool> conditionFunc) {
            return Constraints.If(conditionFunc);
        }

        /// <summary>
        /// Always throws NotSupportedException; the copy constructor is what copies a field's
        /// settings.
        /// </summary>
        public object Clone() {
            throw new NotSupportedException();
        }



        /// <summary>
        /// A ListView becomes DropDownListView, and an Optional field stays Optional with the
        /// drop-down settings. Any other kind throws, but only after canClear, Placeholder,
        /// ShowFilter and width have been written. The fields are written directly, so Changed is
        /// not raised.
        /// </summary>
        public InputField AsDropDown(bool canClear = true, string placeholder = null, bool showFilter = false, int? width = null) {
            this.canClear = canClear;
            Placeholder = placeholder;
            ShowFilter = showFilter;

            if(width.HasValue)
                this.width = width.Value;

            if(this.inputType == InputType.ListView) {
                inputType = InputType.DropDownListView;
            } else if(inputType != InputType.Optional) {
                throw new Exception("Action not supported");
            }

            return this;
        }

        /// <summary>
        /// MakeNotOptional(true) calls MakeOptional(false), which turns an optional field back
        /// into the kind it had before MakeOptional.
        /// </summary>
        public InputField MakeNotOptional(bool notOptional = true) {
            return MakeOptional(!notOptional);
        }

        /// <summary>
        /// Example: a TextBox field gets MakeOptional(), which stores TextBox in notOptionalType
        /// and sets the kind to Optional. A second MakeOptional() keeps TextBox because of the
        /// guard, and MakeOptional(false) then restores TextBox. On a field that is not Optional,
        /// MakeOptional(false) changes nothing.
        /// </summary>
        public InputField MakeOptional(bool optional = true) {
            if(!optional) {
                if(inputType == InputType.Optional)
                    inputType = notOptionalType;
                return this;
            }

            if(inputType != InputType.Optional)
                notOptionalType = inputType;
            inputType = InputType.Optional;

            return this;
        }

        /// <summary>
        /// Replaces any earlier modified action instead of chaining to it.
        /// </summary>
        public InputField OnModify(Action<object, ModifiedArgs> action) {
            modified = action;
            return this;
        }

        public InputField MakeDependent(params InputField[] fields) {
            foreach(var field in fields)
                DependsOn.Add(field);
            return this;
        }

        /// <summary>
        /// Returns unchanged if every given field is Optional, which includes an empty list because
        /// All is true on no elements. Otherwise it replaces IsVisible with a check that runs on
        /// each Visible read. The check is true as soon as one field's value from inputTable is
        /// non-null and Convert.ToBoolean makes it true, for example 0 gives false and 3 gives
        /// true. A string such as "yes" makes Convert.ToBoolean throw.
        /// </summary>
        public InputField IsVisbleDependingOn<T>(InputTable inputTable, params InputField[] fields) {
            if (fields.All(m => m.InputType == InputType.Optional))
                return this;


            this.IsVisible = () => {
                foreach (var dependsOn in fields)
                {
                    if (inputTable.TryGetValueOrDefault<T>(dependsOn) != null && Convert.ToBoolean(inputTable.TryGetValueOrDefault<T>(dependsOn)))
                    {
                        return true;
                    }
                }

                return false;
            };

            return this;
        }


        /// <summary>
        /// Passing false leaves Mode as it was instead of resetting it.
        /// </summary>
        public InputField MakeAdvanced(bool advanced = true) {
            if(advanced)
                Mode = InputMode.Advanced;

            return this;
        }



        /// <summary>
        /// Chains onto the existing controlCreated: the earlier action runs first, then the color
        /// is set. If ForeColor is called twice, the last color wins. AsLabel and AsTextBoxReadOnly
        /// replace ControlCreated, so a ForeColor call made before them is lost.
        /// </summary>
        public InputField ForeColor(Color color) {
            Action<Control> oldCreated = this.controlCreated;

            controlCreated = (c) => {
                if(oldCreated != null)
                    oldCreated(c);
 
                c.ForeColor = color;
            };
            return this;
        }


        /// <summary>
        /// Needs Collection and its InputTable to be set. The group title comes from the text
        /// argument, or else from the current Text, which is read before Text is cleared to null.
        /// Both the Group and Text setters raise Changed. linkClicked is added to the group's
        /// handlers, not swapped for them.
        /// </summary>
        public InputField AsGroup(string description = null, Image image = null, string glyph = null, string text = null, string linkText = null, EventHandler linkClicked = null, bool collapsed = true) {
            Group = Collection.InputTable.Groups.Add(Name, (text ?? Text), description, image, glyph);

            Group.Collapsed = collapsed;
            this.Text = null;

            if(linkClicked != null)
                Group.LinkClicked += linkClicked;

            Group.LinkText = linkText;

            return this;
        }



        /// <summary>
        /// The InputType setter raises Changed, while the zero width is written directly.
        /// ControlCreated and UpdateVar are replaced, not chained.
        /// </summary>
        public InputField AsLabel<T>(Func<T, string> getFunc, Font font = null) {
            InputType = InputType.Label;
            this.width = 0;

            Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> oldUpdateVar = this.UpdateVar;

            this.ControlCreated = (Control c) => {
                if(font != null)
                    (c as Label).Font = font;
            };

            // Read writes getFunc(model) into the label; a null model shows as an empty string,
            // because Convert.ToString(null) returns "". Clear empties it, and any other direction
            // leaves the control alone. The untouched model is always returned, so the label never
            // changes the bound value.
            UpdateVar = (UpdateDirection dir, object o, Control c, UpdateVarArgs args, string slot) => {
                object old = o; 

                if(o != null)
                    o = getFunc((T)o);

                // The control must be a Label for the Read and Clear branches to work.
                Label ctl = c as Label;

                switch(dir) {
                    case UpdateDirection.Read: {
                        ctl.Text = Convert.ToString(o);
                        break;
                    }
                    case UpdateDirection.Clear: {
                        ctl.Text = "" ;
                        break;
                    }
                }

                return old;
            };

            return this;
        }


        /// <summary>
        /// Same pattern as AsLabel, but on a read-only TextBox with the width kept. ControlCreated
        /// and UpdateVar are replaced.
        /// </summary>
        public InputField AsTextBoxReadOnly<T>(Func<T, string> getFunc, Font font = null) {
            InputType = InputType.TextBox;
            Readonly = true;


            Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> oldUpdateVar = this.UpdateVar;

            this.ControlCreated = (Control c) => {
                if(font != null)
                    (c as System.Windows.Forms.TextBox).Font = font;
            };

            UpdateVar = (UpdateDirection dir, object o, Control c, UpdateVarArgs args, string slot) => {
                object old = o; 

                if(o != null)
                    o = getFunc((T)o);

                System.Windows.Forms.TextBox ctl = c as System.Windows.Forms.TextBox;
 
                switch(dir) {
                    case UpdateDirection.Read: {
                        ctl.Text = Convert.ToString(o);
                        break;
                    }
                    case UpdateDirection.Clear: {
                        ctl.Text = "" ;
                        break;
                    }
                }

                return old;
            };

            return this;
        }

        /// <summary>
        /// Needs an UpdateVar to exist already, because the wrapper calls it without a null check.
        /// It converts the value from S to T, passes it to the earlier UpdateVar, then converts
        /// that same value back with setFunc and returns it. Example with int to string: 5 becomes
        /// "5" for the inner call, and 5 is returned.
        /// </summary>
        public InputField ConvertTo<S, T>(Func<S, T> getFunc, Func<T, S> setFunc) {
            Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> oldUpdateVar = this.UpdateVar;

            UpdateVar = (UpdateDirection dir, object o, Control c, UpdateVarArgs args, string slot) => {
                if(o != null)
                    o = getFunc((S)o);

                oldUpdateVar(dir, o, c, args, slot);

                if(o != null)
                    o = setFunc((T)o);
                
                
                return o;
            };

            return this;
        }

        public bool IsOptional() {
            return inputType == InputType.Optional;
        }

        /// <summary>
        /// Unlike ConvertTo, the inner UpdateVar's return value goes through setFunc. Example with
        /// AsString&lt;int&gt;(int.Parse, i =&gt; i.ToString()): a model value 42 becomes "42", is
        /// parsed to 42 for the inner call, and a 42 returned by it comes back as "42". It needs an
        /// existing UpdateVar.
        /// </summary>
        public InputField AsString<T>(Func<string, T> getFunc, Func<T, string> setFunc) {
            Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> oldUpdateVar = UpdateVar;

            UpdateVar = (UpdateDirection dir, object o, Control c, UpdateVarArgs args, string slot) => {
                if (o != null)
                    o = getFunc(o.ToString());

                o = oldUpdateVar(dir, o, c, args, slot);

                if (o != null)
                    o = setFunc((T) o);

                return o;
            };

            return this;
        }

        /// <summary>
        /// Uppercases with the current culture both before the inner call and on its result. A
        /// non-string value is turned into its uppercase string form, so "abc" reaches the inner
        /// call as "ABC". Because each wrapper captures the UpdateVar present when it is called,
        /// the last wrapper added is the outermost and converts first.
        /// </summary>
        public InputField AsUpperCaseString() {
            Func<UpdateDirection, object, Control, UpdateVarArgs, string, object> oldUpdateVar = this.UpdateVar;

            UpdateVar = (UpdateDirection dir, object o, Control c, UpdateVarArgs args, string slot) => {
                if(o != null)
                    o = o.ToString()?.ToUpper();

                o = oldUpdateVar(dir, o, c, args, slot);

                if(o != null)
                    o = o.ToString()?.ToUpper();
                
                return o;
            };

            return this;
        }
    }




    }
