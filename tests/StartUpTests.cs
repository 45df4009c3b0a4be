/*
 * Tests that Game.Start fetches a split-test configuration from a local FileHost, remembers the
 * chosen segment, and falls back to the stored configuration when the host is gone or the served
 * file is broken. The tests share ObscuredPrefs, the Configuration.Instance singleton and
 * Game.Log, so each one clears the stored URLs and the log before starting, and restores an empty
 * configuration when it is done.
 */
using System.IO;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using SevenZip.Compression.LZMA;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	/// <summary>
	/// Deleting both stored URLs makes the next Start pick and fetch a split test afresh.
	/// </summary>
	static void ForgetSplitTest()
	{
		ObscuredPrefs.DeleteKey(SplitTest.KEY_TEST_URL);
		ObscuredPrefs.DeleteKey(SplitTest.KEY_SEGMENT_URL);
	}

	[Fact]
	public void LoadFetchesTheSplitTestAndKeepsItsSegmentOnTheNextLaunch()
	{
		string folder = Path.Combine(Game.Root, "served");
		Directory.CreateDirectory(folder);
		Home home;
		using (FileHost host = new FileHost(folder))
		{
			Game.WriteConfigFiles(host.Url, folder);
			ForgetSplitTest();
			Game.Log.Clear();
			home = Game.Start(host.Url);
			Assert.True(Game.Logged("Preloader shown"));
			string segment = SplitTest.TestSegment;
			Assert.Equal("1.0.1.101I." + segment, home.versionText.text);
			// Segment "A" expects grey; any other segment expects (128/1024 = 0.125, 1, 0).
			Assert.Equal(segment == "A" ? Color.grey : new Color(128.0f / 1024.0f, 1.0f, 0.0f), Configuration.Instance.HeroColor);
			Assert.Equal("YOUR_ADMOB_BANNER_ID_" + segment, Configuration.Instance.AdmobBannerIdAndroid);

			// A second launch against the same host must keep the segment chosen by the first.
			home = Game.Start(host.Url);
			Assert.Equal("1.0.1.101I." + segment, home.versionText.text);
		}

		// The host is gone: the menu still comes, with what is stored.
		Color heroColor = Configuration.Instance.HeroColor;
		// With no URL and the host disposed, only stored values can produce the menu.
		home = Game.Start();
		Assert.EndsWith("101I." + SplitTest.TestSegment, home.versionText.text);
		Assert.Equal(heroColor, Configuration.Instance.HeroColor);
	}

	[Fact]
	public void AFileThatIsNotLzmaOrNotJsonStillReachesTheMenuWithTheStoredConfiguration()
	{
		Configuration.Instance.ClearAndImport(Game.Json("{'CONFIGURATION_HERO_COLOR':{'Color':[0,0,1,1]}}"));
		string folder = Path.Combine(Game.Root, "broken");
		string split = Path.Combine(folder, "Slices", "1.0.1", "Configuration", "Split.cfg");
		Directory.CreateDirectory(Path.GetDirectoryName(split));
		using (FileHost host = new FileHost(folder))
		{
			// Raw text should fail decompression, while compressed text should decompress but fail
			// JSON parsing.
			foreach (byte[] content in new[] { Encoding.UTF8.GetBytes("plain text, not LZMA"), SevenZipHelper.Compress(Encoding.UTF8.GetBytes("not JSON")) })
			{
				File.WriteAllBytes(split, content);
				ForgetSplitTest();
				Game.Log.Clear();
				Game.Start(host.Url);
				Assert.True(Game.Logged("decompressed == null") || Game.Logged("dictionary.TryParse failed"));
				Assert.Equal(new Color(0, 0, 1, 1), Configuration.Instance.HeroColor);
			}
			// The log is not cleared after the second pass, so its JSON failure must still be
			// present here.
			Assert.True(Game.Logged("dictionary.TryParse failed"));
		}
		Configuration.Instance.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void ASplitThatNamesACompleteTestReachesTheMenuAtOnceWithTheStoredConfiguration()
	{
		string folder = Path.Combine(Game.Root, "complete");
		using (FileHost host = new FileHost(folder))
		{
			string target = Game.WriteConfigFiles(host.Url, folder);
			// Overwriting Test.cfg makes the split point at the complete test.
			File.Copy(Path.Combine(target, "101I", "Test_Complete.cfg"), Path.Combine(target, "101I", "Test.cfg"), true);
			Configuration.Instance.ClearAndImport(Game.Json("{'CONFIGURATION_HERO_COLOR':{'Color':[0,0,1,1]}}"));
			ForgetSplitTest();
			Game.Log.Clear();
			Game.Start(host.Url);
			Assert.Equal(2, Game.Log.Count(l => l.Contains("Load Dictionary Stats")));
			Assert.Equal(new Color(0, 0, 1, 1), Configuration.Instance.HeroColor);
		}
		// Resets the shared singleton so later tests do not inherit the blue colour.
		Configuration.Instance.ClearAndImport(new Dictionary());
	}
}
