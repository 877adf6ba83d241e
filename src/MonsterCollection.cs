/*
 * Saves and loads monster definitions as XML and finds one by its name attribute. With no XmlRoot
 * attribute, the root element takes the class name MonsterCollection.
 */
using System.Xml;

using System.Xml.Serialization;


using System.IO;


public class MonsterCollection
{

	[XmlArray("Monsters")]
	[XmlArrayItem("Monster")]
	public MonsterContainer[] monsters;

	public void Save(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(MonsterCollection));

		// FileMode.Create truncates any existing file before writing.
		using (FileStream stream = new FileStream(path, FileMode.Create))
		{
			serializer.Serialize(stream, this);

			stream.Close();

		}
	}

	public static MonsterCollection Load(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(MonsterCollection));



		using (FileStream stream = new FileStream(path, FileMode.Open))
		{

			MonsterCollection collection = serializer.Deserialize(stream) as MonsterCollection;



			stream.Close();

			return collection;

		}
	}



	public static MonsterCollection LoadFromText(string text)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(MonsterCollection));



		using (StringReader textReader = new StringReader(text))
		{

			MonsterCollection collection = serializer.Deserialize(textReader) as MonsterCollection;



			textReader.Close();

			return collection;

		}
	}

	/// <summary>
	/// Exact, case-sensitive comparison that returns the first monster with that name, or null if
	/// none matches; monsters must not be null.
	/// </summary>
	public MonsterContainer GetMonsterByName(string name)
	{

		for (int i = 0; i < monsters.Length; i++)
		{

			if (monsters[i].Name == name)
			{

				return monsters[i];

			}

		}

		return null;
	}

	public class MonsterContainer
	{
		/// <summary>
		/// Stored as the name attribute, while the other fields, which have no attributes, become
		/// child elements named after the field.
		/// </summary>
		[XmlAttribute("name")]
		public string Name;

		public string PrefabName;

		public string NameInfo;
		public string DescriptionInfo;

		public Monster.MonsterType Type;
		public Monster.MonsterPower MonsterPower;
		public int PowerBlocksNum;
		public PowerStrike.Power MonsterBlock;
		public float BlockMaxValue;

	}
}
