/*
 * Keeps level definitions as XML, saved to or loaded from a file or a string. Each level carries
 * an id, a play mode, look and music settings, and lists of enemies and tiles. AddItemToArray
 * builds a new levels array sorted by id, and the lookups scan these arrays for the first matching
 * id or tile type.
 */
using System.Xml;

using System.Xml.Serialization;


using System.IO;


[XmlRoot("LevelCollection")]

public class LevelCollection
{

	[XmlArray("Levels")]
	[XmlArrayItem("Level")]
	public LevelContainer[] levels;

	public void Save(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(LevelCollection));

		// FileMode.Create truncates an existing file, so a save replaces the whole collection.
		using (FileStream stream = new FileStream(path, FileMode.Create))
		{

			serializer.Serialize(stream, this);

			stream.Close();

		}
	}

	public static LevelCollection Load(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(LevelCollection));



		using (FileStream stream = new FileStream(path, FileMode.Open))
		{

			LevelCollection collection = serializer.Deserialize(stream) as LevelCollection;



			stream.Close();

			return collection;

		}
	}



	public static LevelCollection LoadFromText(string text)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(LevelCollection));



		using (StringReader textReader = new StringReader(text))
		{

			LevelCollection collection = serializer.Deserialize(textReader) as LevelCollection;



			textReader.Close();

			return collection;

		}
	}

	/// <summary>
	/// Matches the numeric id attribute, returning the first hit or null; levels must not be null.
	/// </summary>
	public LevelCollection.LevelContainer GetLevelByName(int id)
	{
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i].Name == id)
			{
				return levels[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns a new array one longer than original, with itemToAdd appended and every entry sorted
	/// by id ascending; original is left unchanged. For example, ids 1 and 3 plus a new 2 give 1,
	/// 2, 3. Neither original nor itemToAdd may be null, since the comparer reads Name. Array.Sort
	/// is unstable, so entries with equal ids end up in no set order.
	/// </summary>
	public static LevelCollection.LevelContainer[] AddItemToArray(LevelCollection.LevelContainer[] original, LevelCollection.LevelContainer itemToAdd)
	{
		LevelContainer[] arrayToReturn = new LevelContainer[original.Length + 1];

		for (int i = 0; i < original.Length; i++)
		{
			arrayToReturn[i] = original[i];
		}

		arrayToReturn[arrayToReturn.Length - 1] = itemToAdd;

		System.Array.Sort(arrayToReturn, (x, y) => x.Name.CompareTo(y.Name));

		return arrayToReturn;
	}

	public class LevelContainer
	{

		[XmlAttribute("id")]
		public int Name;

		[XmlAttribute("playmode")]
		public MainGameSystem.PlayMode PlayMode = MainGameSystem.PlayMode.STORY;

		public string FieldTexture;

		public string IsNight;

		public string MusicTheme;

		[XmlArray("Enemies")]
		[XmlArrayItem("Enemy")]
		public Enemy[] enemies;

		[XmlArray("Tiles")]
		[XmlArrayItem("Tile")]
		public Tile[] tiles;

		/// <summary>
		/// Exact, case-sensitive match on Type that returns the first matching tile or null; tiles
		/// must not be null.
		/// </summary>
		public LevelCollection.Tile GetTileByName(string name)
		{
			for (int i = 0; i < tiles.Length; i++)
			{
				if (tiles[i].Type == name)
				{
					return tiles[i];
				}
			}

			return null;
		}

	}

	public class Enemy
	{
		public Monster.Name Name;
		public string PrefabName;
		public int Rank;
		public Monster.MonsterType Type;
		public Monster.MonsterPower MonsterPower;
		public int PowerBlocksNum;
		public PowerStrike.Power MonsterBlock;
		public float BlockMaxValue;
	}

	public class Tile
	{
		public string Type;

		public string SpecialType;

		public string ClosedType;

		public string Position;

	}
}
