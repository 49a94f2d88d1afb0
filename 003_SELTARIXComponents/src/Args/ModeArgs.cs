using System.Collections.Generic;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the BeginMode handler before a CRUD mode starts; Cancel stops it.
    /// </summary>
    public class BeginModeArgs
    {
        public BeginModeArgs(Dictionary<object, object> context)
        {
            Context = context;
        }

        public Dictionary<object, object> Context { get; set; }
        public object Path { get; set; }
        public object[] Pathes { get; set; }
        public object Filter { get; set; }
        public bool Cancel { get; set; }
        public bool Activated { get; set; }
        public bool Explcit { get; set; }
    }

    /// <summary>
    /// Passed to the EndMode handler after a CRUD mode.
    /// </summary>
    public class EndModeArgs
    {
        public EndModeArgs(Dictionary<object, object> context)
        {
            Context = context;
        }

        public Dictionary<object, object> Context { get; set; }
        public object Path { get; set; }
        public object[] Pathes { get; set; }
        public object Filter { get; set; }
        public object AdvancedSearch { get; set; }
        public bool Cancel { get; set; }
    }
}
