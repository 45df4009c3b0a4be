/*
 * Holds three groups of tests. One checks that the configuration files the game writes for a local
 * config host decode, after LZMA, to the same text as the copies kept under stubs/config-server.
 * Another finds the repository root for that check. The last holds round-trip and rejection tests
 * for the typed JSON Dictionary.
 */
using System.IO;
using System.Linq;
using SevenZip.Compression.LZMA;
using Xunit;

public class ConfigFilesTests
{
	[Fact]
	public void LoadsAuthoringMethodsWriteTheFilesTheConfigHostServes()
	{
		Game.Start();
		string written = Game.WriteConfigFiles("http://127.0.0.1:8089/", Path.Combine(Game.Root, "served-8089"));
		string shipped = Path.Combine(Repo.Root, "stubs", "config-server", "Slices", "1.0.1", "Configuration");
		string[] names = { "Split.cfg", "101I/Test.cfg", "101I/Test_Complete.cfg", "101I/A.cfg", "101I/B.cfg" };
		// With WRITE_CONFIG_SERVER set to 1, the freshly written files first overwrite the kept
		// copies, creating folders such as 101I as needed. That refreshes the copies, and the
		// comparison below then passes by construction.
		if (System.Environment.GetEnvironmentVariable("WRITE_CONFIG_SERVER") == "1")
			foreach (string name in names) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(shipped, name))); File.Copy(Path.Combine(written, name), Path.Combine(shipped, name), true); }
		foreach (string name in names)
			Assert.Equal(Decoded(Path.Combine(written, name)), Decoded(Path.Combine(shipped, name)));
	}

	/// <summary>
	/// Compares decompressed text, not raw bytes, so two LZMA encodings of the same content count
	/// as equal.
	/// </summary>
	static string Decoded(string path)
	{
		return System.Text.Encoding.UTF8.GetString(SevenZipHelper.Decompress(File.ReadAllBytes(path)));
	}
}

public static class Repo
{
	public static string Root
	{
		get
		{
			// Walks up from the test binary's folder until one holds Game.slnx. If none does,
			// GetDirectoryName reaches null above the filesystem root and Path.Combine throws.
			string dir = System.AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}
}

public class DictionaryTests
{
	const string EVERY_TYPE = "{'B':{'bool':true},'Y':{'byte':200},'I':{'int':-7},'F':{'float':0.1},'D':{'double':0.1},'S':{'string':'a \\u0022quoted\\u0022\\ntext'}," +
		"'V2':{'Vector2':[1.5,-2]},'V3':{'Vector3':[1,2,3]},'C':{'Color':[0.125,1,0,0.5]},'C32':{'Color32':[1,2,3,4]}}";

	[Fact]
	public void EveryTypeKeepsItsValueThroughJsonAndLzma()
	{
		Dictionary original = Game.Json(EVERY_TYPE);
		original.SetColor("SET_COLOR", new UnityEngine.Color(0.3f, 0.2f, 0.1f, 1));
		byte[] packed = SevenZipHelper.Compress(System.Text.Encoding.UTF8.GetBytes(original.ToString()));
		Dictionary copy = new Dictionary();
		Assert.True(copy.TryParse(System.Text.Encoding.UTF8.GetString(SevenZipHelper.Decompress(packed))));

		Assert.Equal(original.ToString(), copy.ToString());
		// Eleven entries: the ten keys of EVERY_TYPE plus SET_COLOR, whose recorded type
		// TryGetType reports below.
		Assert.Equal(11, copy.Count);
		Assert.True(copy.TryGetBool("B", out bool b) && b);
		Assert.True(copy.TryGetByte("Y", out byte y) && y == 200);
		Assert.True(copy.TryGetInt("I", out int i) && i == -7);
		Assert.True(copy.TryGetFloat("F", out float f) && f == 0.1f);
		Assert.True(copy.TryGetDouble("D", out double d) && d == 0.1);
		Assert.True(copy.TryGetString("S", out string s) && s == "a \"quoted\"\ntext");
		Assert.True(copy.TryGetVector2("V2", out UnityEngine.Vector2 v2) && v2 == new UnityEngine.Vector2(1.5f, -2));
		Assert.True(copy.TryGetVector3("V3", out UnityEngine.Vector3 v3) && v3 == new UnityEngine.Vector3(1, 2, 3));
		Assert.True(copy.TryGetColor("C", out UnityEngine.Color c) && c == new UnityEngine.Color(0.125f, 1, 0, 0.5f));
		Assert.True(copy.TryGetColor32("C32", out UnityEngine.Color32 c32) && c32.r == 1 && c32.a == 4);
		Assert.True(copy.TryGetType("SET_COLOR", out System.Type type) && type == typeof(UnityEngine.Color));
	}

	[Fact]
	public void AMissingKeyOrAnotherTypeAnswersFalse()
	{
		Dictionary dictionary = Game.Json(EVERY_TYPE);
		// Reads do not convert between types: an int entry is not a float, and a byte entry is not
		// an int.
		Assert.False(dictionary.TryGetFloat("I", out float f));
		Assert.False(dictionary.TryGetInt("Y", out int i));
		Assert.False(dictionary.TryGetString("MISSING", out string s));
		Assert.False(dictionary.TryGetType("MISSING", out System.Type type));
		dictionary.DeleteAll();
		Assert.Equal(0, dictionary.Count);
	}

	[Fact]
	public void TextThatIsNotSuchJsonIsRefusedAndChangesNothing()
	{
		Dictionary dictionary = Game.Json("{'KEPT':{'int':1}}");
		// Each sample fails in its own way: not JSON, an array, a bare value, an unknown type
		// name, a value of the wrong kind, no type, two types, and a one-number Color after a
		// valid entry. The last shows that a failed parse adds none of its entries, not even the
		// valid A.
		foreach (string json in new[] { "not json", "[1,2]", "{'A':5}", "{'A':{'long':5}}", "{'A':{'int':'five'}}", "{'A':{}}", "{'A':{'int':1,'float':2}}", "{'A':{'int':1},'B':{'Color':[1]}}" })
			Assert.False(dictionary.TryParse(json.Replace('\'', '"')), json);
		Assert.Equal("{\"KEPT\":{\"int\":1}}", dictionary.ToString());
	}
}
