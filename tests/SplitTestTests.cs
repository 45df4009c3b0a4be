/*
 * Tests of SplitTest. Test builds one from typed JSON, with single quotes turned into double, and
 * JoinSegment picks a segment using a seeded random roll. The other checks are that broken test
 * files give no segment, and that the test and segment names come from URLs stored in
 * ObscuredPrefs, which are restored at the end.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class SplitTestTests
{
	static SplitTest Test(string json)
	{
		SplitTest split = new SplitTest();
		Assert.True(split.Test.TryParse(json.Replace('\'', '"')));
		return split;
	}

	[Fact]
	public void TheSegmentIsChosenByCumulativeSize()
	{
		string json = "{'SPLIT_TEST_SEGMENT_COUNT':{'int':3},'SPLIT_TEST_SEGMENT_0_URL':{'string':'a'},'SPLIT_TEST_SEGMENT_0_SIZE':{'float':0.2}," +
			"'SPLIT_TEST_SEGMENT_1_URL':{'string':'b'},'SPLIT_TEST_SEGMENT_1_SIZE':{'float':0.5},'SPLIT_TEST_SEGMENT_2_URL':{'string':'c'},'SPLIT_TEST_SEGMENT_2_SIZE':{'float':0.3}}";
		bool[] chosen = new bool[3];
		// Each seed is read once for the roll and then reset, so JoinSegment draws the same value.
		// Sizes 0.2, 0.5 and 0.3 give cumulative bounds of 0.2 and 0.7, so a roll of 0.65 picks
		// "b". Over 40 seeds all three segments must come up.
		for (int seed = 0; seed < 40; seed++)
		{
			Engine.Seed(seed);
			float roll = Random.value;
			Engine.Seed(seed);
			SplitTest split = Test(json);
			SplitTest.Segment segment = split.JoinSegment();
			int expected = roll <= 0.2f ? 0 : roll <= 0.7f ? 1 : 2;
			Assert.Equal("abc"[expected].ToString(), segment.url);
			Assert.Equal(segment.url, split.SegmentUrl);
			chosen[expected] = true;
		}
		Assert.Equal(new[] { true, true, true }, chosen);
	}

	[Fact]
	public void ABadTestFileGivesNoSegment()
	{
		// A count of 2 with one segment, an empty URL, a size of 0, and a count typed as float
		// should each give null.
		Assert.Null(Test("{'SPLIT_TEST_SEGMENT_COUNT':{'int':2},'SPLIT_TEST_SEGMENT_0_URL':{'string':'a'},'SPLIT_TEST_SEGMENT_0_SIZE':{'float':1}}").JoinSegment());
		Assert.Null(Test("{'SPLIT_TEST_SEGMENT_COUNT':{'int':1},'SPLIT_TEST_SEGMENT_0_URL':{'string':''},'SPLIT_TEST_SEGMENT_0_SIZE':{'float':1}}").JoinSegment());
		Assert.Null(Test("{'SPLIT_TEST_SEGMENT_COUNT':{'int':1},'SPLIT_TEST_SEGMENT_0_URL':{'string':'a'},'SPLIT_TEST_SEGMENT_0_SIZE':{'float':0}}").JoinSegment());
		Assert.Null(Test("{'SPLIT_TEST_SEGMENT_COUNT':{'float':1},'SPLIT_TEST_SEGMENT_0_URL':{'string':'a'},'SPLIT_TEST_SEGMENT_0_SIZE':{'float':1}}").JoinSegment());
		// A SplitTest that has joined no segment reports an empty SegmentUrl.
		Assert.Equal(string.Empty, new SplitTest().SegmentUrl);
	}

	[Fact]
	public void TestAndSegmentNamesComeFromTheStoredUrls()
	{
		string test = ObscuredPrefs.GetString(SplitTest.KEY_TEST_URL), segment = ObscuredPrefs.GetString(SplitTest.KEY_SEGMENT_URL);
		ObscuredPrefs.SetString(SplitTest.KEY_TEST_URL, "http://host/tests/colour/Test.cfg");
		ObscuredPrefs.SetString(SplitTest.KEY_SEGMENT_URL, "http://host/tests/colour/blue.CFG");
		// The test name is the folder holding the test file, and the segment name is the segment
		// file's name without its extension, whatever the extension's case.
		Assert.Equal("colour", SplitTest.TestName);
		Assert.Equal("blue", SplitTest.TestSegment);
		Assert.Equal("http://host/tests/colour/Test.cfg", new SplitTest().TestUrl);

		ObscuredPrefs.SetString(SplitTest.KEY_TEST_URL, "Test.cfg");
		ObscuredPrefs.DeleteKey(SplitTest.KEY_SEGMENT_URL);
		// A test URL with no folder, and a missing segment key, both give "None".
		Assert.Equal("None", SplitTest.TestName);
		Assert.Equal("None", SplitTest.TestSegment);
		ObscuredPrefs.SetString(SplitTest.KEY_TEST_URL, test);
		ObscuredPrefs.SetString(SplitTest.KEY_SEGMENT_URL, segment);
	}
}
