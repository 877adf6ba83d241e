using System.Collections.Generic;

namespace MapHeroes {
    /// <summary>
    /// The heroes that can be chosen, by name, as DataManager reads them. An entry's "MiscType" is
    /// the position, less one, of the hero button that takes the chosen hero's entry.
    /// </summary>
    public class Body {
        public static Dictionary<string, Dictionary<string, object>> psDict = new Dictionary<string, Dictionary<string, object>>();
    }
}
