using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace MapHeroes {
    /// <summary>
    /// The hero buttons' data, read from the HeroButtons text asset on first use: mData by
    /// LowerCheck key (an absent key gives null) and the heroes of Body.psDict.
    /// </summary>
    public class DataManager {
        static DataManager shared;

        public static DataManager Shared {
            get {
                if (shared == null) {
                    shared = new DataManager();
                    shared.Load();
                }
                return shared;
            }
        }

        // True while the data file is being read.
        public bool inProgress;
        public Hashtable mData;

        void Load() {
            inProgress = true;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Resources.Load<TextAsset>("HeroButtons").text);
            XmlElement root = doc.DocumentElement;

            mData = new Hashtable();
            foreach (XmlAttribute attribute in root.Attributes) {
                mData[attribute.Name] = attribute.Value;
            }
            // The entries by button position, and the chosen hero's entry by LowerCheck.Hero.
            XmlElement misc = root[LowerCheck.MiscData];
            Dictionary<object, object> entries = new Dictionary<object, object>();
            entries[LowerCheck.Hero] = misc.GetAttribute(LowerCheck.Hero);
            foreach (XmlElement button in misc.GetElementsByTagName("Button")) {
                entries[int.Parse(button.GetAttribute("position"))] = button.InnerText;
            }
            mData[LowerCheck.MiscData] = entries;

            foreach (XmlElement body in root.GetElementsByTagName("Body")) {
                Body.psDict[body.GetAttribute("name")] = new Dictionary<string, object> { { "MiscType", int.Parse(body.GetAttribute("MiscType")) } };
            }
            inProgress = false;
            Data.mIsLoaded = true;
        }
    }
}
