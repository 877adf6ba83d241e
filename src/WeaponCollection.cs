/*
 * Loads, saves and searches an XML list of weapons the same way, with XmlSerializer mapping a
 * Weapons element to WeaponContainer objects and their ranks. Lookups by weapon name or rank id
 * return the first match or null.
 */
using System.Xml.Serialization;

public class WeaponCollection
{
	[XmlArray("Weapons")]
	[XmlArrayItem("Weapon")]
	public WeaponContainer[] weapons;


	#region Serialization

	public void Save(string path)
	{
		var serializer = new XmlSerializer(typeof(WeaponCollection));

		// FileMode.Create truncates any existing file at path before writing.
		using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Create))
		{
			serializer.Serialize(stream, this);
			stream.Close();
		}
	}

	public static WeaponCollection Load(string path)
	{
		var serializer = new XmlSerializer(typeof(WeaponCollection));

		using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open))
		{
			var returnValue = serializer.Deserialize(stream) as WeaponCollection;
			stream.Close();
			return returnValue;
		}
	}

	public static WeaponCollection LoadFromText(string text)
	{
		var serializer = new XmlSerializer(typeof(WeaponCollection));

		using (var stream = new System.IO.StringReader(text))
		{
			var returnValue = serializer.Deserialize(stream) as WeaponCollection;
			return returnValue;
		}
	}

	#endregion


	public WeaponContainer GetWeaponByName(string name)
	{
		// Linear search: the first weapon with an equal name wins, and weapons must be non-null.
		for (int i = 0; i < weapons.Length; i++)
		{
			if (weapons[i].Name == name)
			{
				return weapons[i];
			}
		}
		return null;
	}

	#region Class Containder

	public class WeaponContainer
	{
		[XmlAttribute("name")]
		public string Name;
 
		public string NameInfo;
 
		public string DescriptionInfo;
  
		/// <summary>
		/// XmlSerializer must convert the owner attribute text to Hero.Name, and text it cannot
		/// convert makes loading fail.
		/// </summary>
		[XmlAttribute("owner")]
		public Hero.Name Owner;

        
		[XmlArray("Ranks")]
		[XmlArrayItem("Rank")]
		public Rank[] Ranks;
        
		/// <summary>
		/// Compares the id attribute value, not the index, so a rank with id 3 stored at Ranks[0]
		/// is still found; returns null if no rank matches.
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

		public float Crit;

		public float Price;
		public float EarlyAccess;

		public int OpenAtMission;

	}
    
	#endregion
}
