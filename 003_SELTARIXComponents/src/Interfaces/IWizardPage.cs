using System.Windows.Forms;

namespace SELTARIX.Components.Interfaces
{
    /// <summary>
    /// A page of a WizardForm, as the form drives it.
    /// </summary>
    public interface IWizardPage
    {
        string Title { get; }
        string Subtitle { get; }
        string NextButtonText { get; }

        void OnPrepare();
        bool OnBeforeEnter();
        void OnBeforeLeave();
        bool OnNext();
        bool OnIsValid(object[] data);
        bool CanGoNext();
        bool CanGoPrev();
        bool CanClose();
        void OnUpdateVar(Classes.Types.UpdateDirection direction, ref object[] data, Args.UpdateVarArgs args);
    }
}
