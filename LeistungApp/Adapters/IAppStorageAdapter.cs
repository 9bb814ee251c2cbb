namespace LeistungApp.Adapters
{
    public interface IAppStorageAdapter
    {
        /// <summary>
        /// Full path of the given file in the app's data folder.
        /// </summary>
        string GetAppDataPath(string fileName);

        string GetBuildNumber();
    }
}
