/*
 * Describes a control that shows a markup Document and exposes a read-only Filter. It also offers
 * a Reload event with a settable CanReload flag.
 */
using System;
using SELTARIX.Library.Markup;

namespace SELTARIX.Components.Interfaces
{
    public interface IMarkupViewerControl
    {
        bool CanReload { get; set; }
        event EventHandler Reload;

        Document Document { get; set; }
        object Filter { get; }
    }
}
