/*
 * Keeps split-test settings in two Dictionary objects. The split dictionary is seeded in the
 * constructor with the stored test URL. The test dictionary holds the segment count and each
 * segment's URL and size. JoinSegment reads the segments from test and picks one by weighted
 * random roll, remembering its URL. The static TestName and TestSegment properties build short
 * labels from URLs stored in ObscuredPrefs, and return "None" when a URL is absent or has too few
 * slashes.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SplitTest
{
	public class Segment
	{
		public const string KEY_URL = "URL";
		public const string KEY_SIZE = "SIZE";
		
		public string url = string.Empty;
		public float size = 0;
	}

	public const string KEY_TEST_URL = "SPLIT_TEST_URL";
	public const string KEY_SEGMENT_URL = "SPLIT_TEST_SEGMENT_URL";
	
	/// <summary>
	/// Per-segment keys are built as prefix + index + "_URL" or "_SIZE", for example
	/// "SPLIT_TEST_SEGMENT_0_SIZE".
	/// </summary>
	public const string KEY_TEST_SEGMENT_PREFIX = "SPLIT_TEST_SEGMENT_";
	public const string KEY_TEST_COMPLETE = "SPLIT_TEST_COMPLETE";
	public const string KEY_SEGMENT_COUNT = "SPLIT_TEST_SEGMENT_COUNT";
	
	private Dictionary split;
	private Dictionary test;
	
	private string segmentUrl = string.Empty;

	public SplitTest()
	{
		split = new Dictionary();
		test = new Dictionary();

		if(ObscuredPrefs.HasKey(KEY_TEST_URL))
		{
			split.SetString(KEY_TEST_URL, ObscuredPrefs.GetString(KEY_TEST_URL));
		}
	}
	
	/// <summary>
	/// Returns the last path part without ".cfg". For example, "a/b/blue.cfg" gives "blue", and a
	/// URL without "/" gives "None".
	/// </summary>
	public static string TestSegment
	{
		get
		{
			if(ObscuredPrefs.HasKey(KEY_SEGMENT_URL))
			{
				string segmentURLString = ObscuredPrefs.GetString(KEY_SEGMENT_URL);
				
				if(segmentURLString.Contains("/"))
				{
					string segmentPath = segmentURLString.Remove(0, segmentURLString.LastIndexOf('/') + 1);
					
					if(segmentPath.EndsWith(".cfg", System.StringComparison.OrdinalIgnoreCase))
					{
						segmentPath = segmentPath.Remove(segmentPath.Length - ".cfg".Length);
					}
					
					return segmentPath;
				}
			}
			
			return "None";
		}
	}
	
	/// <summary>
	/// Returns the second-to-last path part. For example, "a/exp1/file" gives "exp1", while
	/// "exp1/file" has too few slashes and gives "None".
	/// </summary>
	public static string TestName
	{
		get
		{
			if(ObscuredPrefs.HasKey(KEY_TEST_URL))
			{
				string testURLString = ObscuredPrefs.GetString(KEY_TEST_URL);

				if(testURLString.Contains("/"))
				{
					string testPath = testURLString.Remove(testURLString.LastIndexOf('/'));
					
					if(testPath.Contains("/"))
					{
						testPath = testPath.Remove(0, testPath.LastIndexOf('/') + 1);
						
						return testPath;
					}
				}
			}
			
			return "None";
		}
	}
		
	/// <summary>
	/// A missing count key gives an empty array. Any segment with a missing key, an empty URL or a
	/// size of zero also empties the whole array.
	/// </summary>
	private Segment[] Segments
	{
		get
		{
			int count;
			if(test.TryGetInt(KEY_SEGMENT_COUNT, out count))
			{
				Segment[] result = new Segment[count];
				
				for(int i = 0; i < count; i++)
				{
					Segment segment = new Segment();
					
					if(test.TryGetString(KEY_TEST_SEGMENT_PREFIX + i + "_URL", out segment.url) && 
					   test.TryGetFloat(KEY_TEST_SEGMENT_PREFIX + i + "_SIZE", out segment.size))
					{
						if(string.IsNullOrEmpty(segment.url))
						{
							Debug.LogError("invalid segement url");
							return new Segment[0];
						}
						
						if(segment.size == 0)
						{
							Debug.LogError("invalid segement size");
							return new Segment[0];
						}
						
						result[i] = segment;
					}
					else
					{				
						Debug.LogError("invalid test config");
						return new Segment[0];
					}
				}

				return result;
			}
			
			return new Segment[0];
		}
	}
	
	public string TestUrl
	{
		get
		{
			string path;
			if(split.TryGetString(KEY_TEST_URL, out path))
			{
				return path;
			}
			
			return string.Empty;
		}
	}
	
	public string SegmentUrl
	{
		get{ return segmentUrl; }
	}
		
	public bool Complete
	{
		get
		{
			bool complete;
			if(test.TryGetBool(KEY_TEST_COMPLETE, out complete))
			{
				return complete;
			}
			
			return false;
		}
	}
	
	public Dictionary Split
	{
		get{ return split; }
	}
	
	public Dictionary Test
	{
		get{ return test; }
	}
	
	public Segment JoinSegment()
	{
		// Cleared first, so a failed join leaves SegmentUrl empty.
		segmentUrl = string.Empty;
		
		Segment[] segments = Segments;
		
		if(segments.Length == 0)
		{
			Debug.LogError("no segments");
			return null;
		}
		
		Segment result = segments[0];
		
		float totalSize = 0;
		
		for(int i = 0; i < segments.Length; i++)
		{
			totalSize += segments[i].size;
		}
		
		// A total that is not 1 is only logged, and the selection still goes ahead.
		if(!Mathf.Approximately(totalSize, 1))
		{
			Debug.LogError("invalid segment sizes");
		}
		
		totalSize = 0;
			
		// Sizes act as cumulative thresholds. With sizes 0.3 and 0.7, a roll of 0.25 picks segment
		// 0 and a roll of 0.6 picks segment 1. If the sizes sum below the roll, the result stays
		// segments[0].
		float roll = UnityEngine.Random.value;
		
		for(int i = 0; i < segments.Length; i++)
		{
			totalSize += segments[i].size;
			
			if(totalSize > 1)
			{
				Debug.LogError("invalid segment sizes");
			}
			
			if(roll <= totalSize)
			{
				result = segments[i];
				break;
			}
		}
		
		segmentUrl = result.url;
		
		return result;
	}
}
