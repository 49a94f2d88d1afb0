namespace TELSALIA.Prideren.Plugin.Args
{
    /// <summary>
    /// The search term (a plant's name) the picture selection opens with.
    /// </summary>
    public class SelectPlantPictureArgs
    {
        public string Name { get; set; }

        public SelectPlantPictureArgs(string name)
        {
            this.Name = name;
        }
    }
}
