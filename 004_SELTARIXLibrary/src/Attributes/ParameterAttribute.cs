using System;

namespace SELTARIX.Library.Attributes
{
    /// <summary>
    /// Help text for one parameter of a console command, matched to the parameter by Name.
    /// Named shows the optional parameter's switch in the usage line.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Named { get; set; }
    }
}
