namespace MapHeroes {
    /// <summary>
    /// Whether the hero buttons' data has been read.
    /// </summary>
    public class Data {
        // Set by DataManager once it has read the data file.
        public static bool mIsLoaded;
    }
}
