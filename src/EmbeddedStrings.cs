/*
 * Reads an embedded resource once into a dictionary of strings, keyed by a value derived from each
 * string's stream offset, and returns strings by that key; the resource name is rebuilt by XOR-ing
 * a fixed character array.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class EmbeddedStrings
{
	public static string Get(int id)
	{
		return Table.Instance.Lookup(id);
	}

	public static string DecodeResourceName(int key)
	{
		char[] chars = "\u001F=\u0019>#".ToCharArray();
		for (int i = chars.Length - 1; i >= 0; i--)
		{
			// Each character is XOR-ed with both 0x73 and the key.
			chars[i] = (char)(chars[i] ^ 0x73 ^ key);
		}
		return new string(chars);
	}

	private sealed class Table
	{
		private static readonly NameDecoder nameDecoder;

		public static readonly Table Instance;

		private Dictionary<int, string> entries;

		static Table()
		{
			nameDecoder = DecodeResourceName;
			Instance = new Table();
		}

		private Table()
		{
			entries = new Dictionary<int, string>();
			// The resource name is decoded with key 0, and the resource stream goes through
			// ResourceStream.ToMemoryStream before it is read.
			MemoryStream memoryStream = ResourceStream.ToMemoryStream(typeof(Table).Assembly.GetManifestResourceStream(nameDecoder(0)));
			long length = memoryStream.Length;
			BinaryReader binaryReader = new BinaryReader(memoryStream);
			while (memoryStream.Position < length)
			{
				// A string starting at offset 0 gets key (0 + 72) ^ 34989 = 35045; an id not built
				// this way makes Lookup throw KeyNotFoundException.
				entries.Add(((int)memoryStream.Position + 72) ^ 34989, binaryReader.ReadString());
			}
		}

		public string Lookup(int id)
		{
			return entries[id];
		}
	}

	private delegate string NameDecoder(int key);
}
