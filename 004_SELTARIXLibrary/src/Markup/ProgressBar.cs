/*
 * Markup element for a titled progress bar with a percentage and a state name; both constructors
 * set State to "Default" when no state is given.
 */
namespace SELTARIX.Library.Markup
{
    public class ProgressBar : Element
    {
        public ProgressBar() => State = "Default";

        public ProgressBar(string title, double percent, string state = null)
        {
            State = state ?? "Default";
            Title = title; Percent = percent;
        }

        public string Title { get; set; }

        public double Percent { get; set; }

        public string State { get; set; }
    }
}
