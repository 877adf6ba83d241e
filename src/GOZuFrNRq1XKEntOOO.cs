namespace tEmJcLITC8aeWAqhPA {
    /// <summary>
    /// The game's string table by id; this build gives each id's digits as the text.
    /// </summary>
    public class GOZuFrNRq1XKEntOOO {
        public static string RKjsGMCY9(int id) {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
