namespace MapHeroes {
    /// <summary>
    /// Keys of DataManager.mData and of its MiscData table, and the names of the hash parts.
    /// </summary>
    public class LowerCheck {
        public const string Sha1 = "sha1";
        public const string Md5 = "md5";
        public const string Score = "score";

        // The table of hero button entries: by button position, and the chosen hero's entry by Hero.
        public const string MiscData = "MiscData";
        // The chosen hero, a key of Body.psDict; SelectPara is read when SelectTrain is absent.
        public const string SelectTrain = "SelectTrain";
        public const string SelectPara = "SelectPara";
        public const string Hero = "Hero";
    }
}
