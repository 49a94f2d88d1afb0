namespace SELTARIX.Library
{
    /// <summary>
    /// One validation message, stored under the key of the field it belongs to.
    /// </summary>
    public class ValidationItem
    {
        public string Key { get; set; }
        public string Error { get; set; }

        public ValidationItem(string key, string error)
        {
            Key = key;
            Error = error;
        }
    }
}
