/*
 * Maps an XML document of power strikes, each with numbered ranks, onto plain objects through
 * XmlSerializer, and writes it back. Load reads a file, LoadFromText parses a string and Save
 * overwrites a file. After loading, the lookups search the arrays linearly by name or rank id and
 * return null when nothing matches.
 */
using System.Xml.Serialization;

public class PowerStrikeCollection
{
    /// <summary>
    /// Reads and writes a PowerStrikes element holding one PowerStrike element per entry, so the
    /// data files must use these element names.
    /// </summary>
    [XmlArray("PowerStrikes")]
    [XmlArrayItem("PowerStrike")]
    public PowerStrikeContainer[] powerStrikes;
    
    public void Save(string path)
    {
        var serializer = new XmlSerializer(typeof(PowerStrikeCollection));

        // FileMode.Create truncates an existing file, so a save fully replaces its earlier
        // content.
        using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Create))
        {
            serializer.Serialize(stream, this);
            stream.Close();
        }
    }
    
    public static PowerStrikeCollection Load(string path)
    {
        var serializer = new XmlSerializer(typeof(PowerStrikeCollection));
        
        using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open))
        {
           
            // The as cast gives null rather than an exception for a wrong type, while malformed
            // XML makes Deserialize throw.
            var returnValue = serializer.Deserialize(stream) as PowerStrikeCollection;
            stream.Close();
            return returnValue;
        }
    }
    
    public static PowerStrikeCollection LoadFromText(string text) 
    {
        var serializer = new XmlSerializer(typeof(PowerStrikeCollection));
       
        using (var stream = new System.IO.StringReader(text))
        {
          
            var returnValue = serializer.Deserialize(stream) as PowerStrikeCollection;
            return returnValue;
        }
    }
    
    public PowerStrikeContainer GetPowerStrikeByName(string name)
    {
        // Returns the first match, so later entries with a duplicate name are never found, and
        // powerStrikes must be loaded first.
        for (int i = 0; i < powerStrikes.Length; i++)
        {
            if (powerStrikes[i].Name == name)
            {
                return powerStrikes[i];
            }
        }
        return null;
    }

    public class PowerStrikeContainer
    {
        /// <summary>
        /// Name comes from the name attribute, while NameInfo and DescriptionInfo come from child
        /// elements of the same name.
        /// </summary>
        [XmlAttribute("name")]
        public string Name;
 
        public string NameInfo;
 
        public string DescriptionInfo;
        
        [XmlArray("Ranks")]
        [XmlArrayItem("Rank")]
        public Rank[] Ranks;
        
        /// <summary>
        /// Matches on the id attribute, not on array position, so a Rank with id 1 need not be
        /// Ranks[0].
        /// </summary>
        public Rank GetRankById(int id)
        {
            for (int j = 0; j < Ranks.Length; j++)
            {
                if (Ranks[j].Id == id)
                {
                    return Ranks[j];
                }
            }
            return null;
        }
        
    }
    
    
    public class Rank
    {
        [XmlAttribute("id")]
        public int Id;

        public float Damage;
        public float HealthRestore;
        /// <summary>
        /// Held as a string, so it carries whatever text the XML holds rather than a parsed flag.
        /// </summary>
        public string Invulnarable;
        public int Moves;
        public float Price;
        public float BuyForMission;
        public float EarlyAccess;

        public int OpenAtMission;

    }
    
}
