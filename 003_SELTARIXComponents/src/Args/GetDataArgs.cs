namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Tells the GetData handler what the data of a list item is fetched for.
    /// </summary>
    public class GetDataArgs
    {
        public enum GetDataContext
        {
            Activate,
            Datas,
            Delete,
            Export,
            Update,
            View
        }

        public GetDataContext Context { get; set; }
    }
}
