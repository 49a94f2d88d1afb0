using System;
using System.Windows.Forms;
using SELTARIX.Components.Forms;

namespace SELTARIX.Components.Components {
  /// <summary>
  /// WizardForm Seite
  /// </summary>
  public partial class WizardPage: UserControl, Interfaces.IModifyable, Interfaces.IWizardPage {
    #region Member variables
    /// <summary>
    /// Soll beim Seiten wechsel auf Dialog gesetzt werden
    /// </summary>
    protected bool activateDialogControl = false;
    /// <summary>
    /// Wie oft schon geladeden (Lock)
    /// </summary>
    protected int inLoading = 0;

    protected object[] data;
    #endregion

    #region Public methods

    #region Events
    /// <summary>
    /// Bei änderungen
    /// </summary>
    public event Delegates.ModifiedHandler Modified;
    /// <summary>
    /// Bei Variablen zuweisen
    /// </summary>
    public event Delegates.UpdateVarHandler UpdateVar;
    #endregion

    #region IWizardPage
    /// <summary>
    /// Element das den Fokus bekommt beim wechseln der Seite
    /// </summary>
    public Control DialogControl { get; set; }
    /// <summary>
    /// Titel
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// Untertitel
    /// </summary>
    public string Subtitle { get; set; }
    /// <summary>
    /// Text für den nächsten Button
    /// </summary>
    public string NextButtonText { get; set; }

    /// <summary>
    /// bei änderungen sagen ob valid
    /// </summary>
    public bool Valid { get; set; }
    /// <summary>
    /// Wizardform über ausglesen des parents
    /// </summary>
    public WizardForm WizardForm {
      // Walks up the parent chain. Null when the page is not hosted inside a WizardForm.
      get {
        Control p = this.Parent;

        while (p != null && !(p is WizardForm)) {
          p = p.Parent;
        }

        return p as WizardForm;
      }
    }
    #endregion
    #endregion

    #region overrides
    /// <summary>
    /// data is passed by ref, so a handler may replace the array the caller sees.
    /// </summary>
    public virtual void OnUpdateVar(Classes.Types.UpdateDirection direction, ref object[] data, Args.UpdateVarArgs args) {
      if (this.UpdateVar != null) {
        this.UpdateVar(this, direction, ref data, args);
      }
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public WizardPage() {
      this.InitializeComponent();
      this.TranslateComponents();
      // Pages count as valid until set otherwise.
      this.Valid = true;
    }

    /// <summary>
    /// bevor klick events, kann weiterzugehen verzögert werden wenn false, kann jedoch nicht abschliesst werden danach CanLeave()
    /// </summary>
    public virtual bool OnBeforeEnter() {
      // Focus is deferred to the next Paint, since Focus has no effect on a control that is not
      // yet visible.
      this.activateDialogControl = true;

      return true;
    }

    /// <summary>
    /// Seite wurde frisch geladen
    /// </summary>
    public virtual void OnPrepare() {
      // bind all modified events
      foreach (Control c in this.Controls) {
        // Only controls present now are bound. Calling this again binds them again, and each
        // change then reports more than once.
        this.addModifiedListeners(c);
      }
    }

    /// <summary>
    /// bevor die seite verlassen wird
    /// </summary>
    public virtual void OnBeforeLeave() {
    }

    /// <summary>
    /// nächste Seite, Fenster muss überschrieben werden bei verzögerung 
    /// </summary>
    public virtual bool OnNext() {
      return true;
    }

    /// <summary>
    /// data is not used here; overrides may check it.
    /// </summary>
    public virtual bool OnIsValid(object[] data) {
      return this.Valid;
    }

    /// <summary>
    /// kann zur nächsten gesprungen werden
    /// </summary>
    public virtual bool CanGoNext() {
      // Next, back and close all route through CanLeave, so overriding it alone governs all three.
      return this.CanLeave();
    }

    /// <summary>
    /// kann zur vorherigen gesprungen werden
    /// </summary>
    public virtual bool CanGoPrev() {
      return this.CanLeave();
    }

    public virtual bool CanLeave() {
      return true;
    }

    /// <summary>
    /// kann geschlossen werden
    /// </summary>
    public virtual bool CanClose() {
      return this.CanLeave();
    }

    #endregion

    #region Member methods
    /// <summary>
    /// beginnt zu laden
    /// </summary>
    protected void beginLoading() {
      // Pair each call with endLoading; the counter has no lower bound.
      this.inLoading++;
    }

    /// <summary>
    /// fertig geladen
    /// </summary>
    protected void endLoading() {
      this.inLoading--;
    }

    /// <summary>
    /// bindet alle änderungs events
    /// </summary>
    /// <param name="c"></param>
    private void addModifiedListeners(Control c) {
      // Children are searched even below modifyable controls, so nested ones report separately.
      if (c is Interfaces.IModifyable) {
        (c as Interfaces.IModifyable).Modified += new Delegates.ModifiedHandler(this.FormDialog_Modified);
      }

      foreach (Control con in c.Controls) {
        this.addModifiedListeners(con);
      }
    }

    private void FormDialog_Modified(object sender, Args.ModifiedArgs args) {
      // The original sender is dropped; listeners always see the page.
      this.OnModified(this);
    }
    #endregion

    #region Events
    /// <summary>
    /// event feuert nach einem Change
    /// </summary>
    protected virtual void OnModified(object sender) {
      if (this.Modified != null) {
        this.Modified(this, new Args.ModifiedArgs());
      }
    }
    #endregion


    #region ControlEvents
    private void WizardPage_Load(object sender, EventArgs e) {

    }

    private void WizardPage_Paint(object sender, PaintEventArgs e) {
      // Focus is set at most once per OnBeforeEnter, and only if DialogControl is set by the first
      // paint after it.
      if (this.DialogControl != null && this.activateDialogControl) {
        this.DialogControl.Focus();
      }

      this.activateDialogControl = false;
    }
    #endregion

    #region ITranslateControl Members

    public void TranslateComponents() {

    }

    #endregion
  }
}
