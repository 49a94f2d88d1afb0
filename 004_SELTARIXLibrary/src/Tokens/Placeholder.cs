using System.Collections.Generic;

namespace SELTARIX.Library.Tokens
{
    /// <summary>
    /// A {name,param,...} placeholder of a template; Document.Set fills its Value.
    /// </summary>
    public class Placeholder : Item
    {
        public List<Parameter> Params { get; } = new List<Parameter>();
    }
}
