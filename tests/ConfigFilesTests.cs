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
		if (System.Environment.GetEnvironmentVariable("WRITE_CONFIG_SERVER") == "1")
			foreach (string name in names) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(shipped, name))); File.Copy(Path.Combine(written, name), Path.Combine(shipped, name), true); }
		foreach (string name in names)
			Assert.Equal(Decoded(Path.Combine(written, name)), Decoded(Path.Combine(shipped, name)));
	}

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
			string dir = System.AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}
}
