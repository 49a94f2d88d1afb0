using System.Windows.Forms;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// A widget of a WidgetsContainer. Only the type is used so far (WidgetDialogHandler); its
    /// members come with the container (Components issue 11).
    /// </summary>
    public class WidgetControl : UserControl
    {
    }
}
