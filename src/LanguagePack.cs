using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Translated strings by id, read from UTF-8 lines "ID&lt;TAB&gt;English&lt;TAB&gt;German&lt;TAB&gt;French&lt;TAB&gt;Italian&lt;TAB&gt;Spanish&lt;TAB&gt;Portuguese".
/// </summary>
public static class LanguagePack
{
	static Dictionary<string, string> texts = new Dictionary<string, string>();

	//---------------------------------------------------------------------------

	/// <summary>
	/// Keeps the column of the given language index; column 0 is the id, so index 0 reads column 1.
	/// </summary>
	public static void Create(Stream stream, int index)
	{
		texts.Clear();

		using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] columns = line.Split('\t');
				if (columns.Length > index + 1)
				{
					texts[columns[0]] = columns[index + 1];
				}
			}
		}
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// An id the file lacks comes back as it is.
	/// </summary>
	public static string GetTranslatedString(string id)
	{
		string text;
		return texts.TryGetValue(id, out text) ? text : id;
	}
}
