/*
 * Stores dialog groups as XML, saving them to a file and loading them from a file or a string, and
 * finds a group by its id. Each group is a Dialog element with an id attribute. It holds Actor
 * elements, one per spoken line, whose name and side attributes give the speaker and side and
 * whose text is the speech.
 */
using System.Xml;

using System.Xml.Serialization;

using System.Text;

using System.IO;


[XmlRoot("DialogCollection")]

public class DialogCollection
{

	[XmlArray("Dialogs")]
	[XmlArrayItem("Dialog")]
	public DialogContainer[] dialogs;

	public void Save(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(DialogCollection));

		// FileMode.Create replaces any existing file at the path.
		using (FileStream stream = new FileStream(path, FileMode.Create))
		{
			XmlWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

			serializer.Serialize(writer, this);

			stream.Close();

			writer.Close();

		}
	}

	public static DialogCollection Load(string path)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(DialogCollection));



		using (FileStream stream = new FileStream(path, FileMode.Open))
		{
			System.IO.StreamReader textReader = new StreamReader(stream, Encoding.UTF8);

			DialogCollection collection = serializer.Deserialize(textReader) as DialogCollection;



			stream.Close();

			textReader.Close();

			return collection;

		}
	}



	public static DialogCollection LoadFromText(string text)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(DialogCollection));



		using (StringReader textReader = new StringReader(text))
		{

			DialogCollection collection = serializer.Deserialize(textReader) as DialogCollection;



			textReader.Close();

			return collection;

		}
	}

	/// <summary>
	/// Scans the groups in order and returns the first one whose id matches, or null if none does.
	/// dialogs must not be null, and when ids repeat, later groups with the same id are never
	/// reached.
	/// </summary>
	public DialogContainer GetDialogById(int id)
	{

		for (int i = 0; i < dialogs.Length; i++)
		{

			if (dialogs[i].Id == id)
			{

				return dialogs[i];

			}

		}

		return null;

	}

	public class DialogContainer
	{

		[XmlAttribute("id")]
		public int Id;

		[XmlElement("Actor")]
		public Dialog[] Dialogs;

	}


	public class Dialog
	{
		/// <summary>
		/// Written as the enum member name, for example name="PROFESSOR_Z"; a name that is not in
		/// Actor makes deserialization throw.
		/// </summary>
		[XmlAttribute("name")]
		public Actor Speaker;

		[XmlAttribute("side")]
		public string Side;

		[XmlText]
		public string Speach;

	}

	public enum Actor
	{
		BOB,
		HUNTER,
		CRASHGIRL,
		BEN,
		PROFESSOR,
		PROFESSOR_Z,
		AUTHOR
	}
}
