/*
 * Runs the startup load as a per-frame state machine in Update: it fetches the split dictionary,
 * then the test dictionary, then one segment's configuration, and imports that into the shared
 * Configuration before switching to the Menu scene. Each fetch is a LoadDictionary coroutine that
 * downloads, LZMA-decompresses, UTF-8 decodes and parses into the dictionary it is given. The
 * coroutine reports back only through the loading, failure and aborted flags that Update polls. A
 * load-wide timeout and a per-request timeout both end loading by setting aborted. The Create*Cfg
 * and Save helpers write dictionaries in the same compressed format LoadDictionary reads.
 */
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using SevenZip.Compression.LZMA;
using UnityEngine;

public class Load : MonoBehaviour
{
	public UnityEngine.UI.Image backgroundImage;
	public UnityEngine.UI.Text logoTextTop;
	public UnityEngine.UI.Text logoTextBottom;

	private SplitTest splitTest;
	private Dictionary configuration;
	private float loadStartTime;
	/// <summary>
	/// Overall limit in seconds, counted from the first Update. It is zeroed once it fires, so the
	/// check runs at most once.
	/// </summary>
	private float loadTimeout = 30.0f;
	/// <summary>
	/// Zero turns the per-request check off. It is 8 seconds for split and test fetches and
	/// loadTimeout for the segment fetch.
	/// </summary>
	private float requestTimeout;
	private float requestStartTime;
	/// <summary>
	/// The {0} placeholder is replaced once in Start with the configured Version, before the first
	/// Update can use it.
	/// </summary>
	public string splitUrl = "http://www.EvroTia.com/Slices/{0}/Configuration/Split.cfg";
	public string host = "http://www.EvroTia.com/";
	/// <summary>
	/// True only when the split was fetched this launch, because TestUrl was empty. It decides both
	/// what a complete test means and whether a segment is fetched.
	/// </summary>
	private bool loadConfig;
	private bool aborted;
	private bool done;
	private bool loading;
	private bool failure;

	void Awake()
	{
		splitTest = new SplitTest();
		configuration = new Dictionary();
	}

	void Start()
	{
		splitUrl = string.Format(splitUrl, Singleton<Configuration>.Instance.Version);

		// Color.clear acts as "not configured", so the scene's own colours stay in that case.
		if (Singleton<Configuration>.Instance.BackgroundColor != Color.clear)
			backgroundImage.color = Singleton<Configuration>.Instance.BackgroundColor;

		if (Singleton<Configuration>.Instance.LogoColor != Color.clear)
		{
			logoTextTop.color = Singleton<Configuration>.Instance.LogoColor;
			logoTextBottom.color = Singleton<Configuration>.Instance.LogoColor;
		}

		if (Application.platform == RuntimePlatform.Android)
            AndroidNativeUtility.ShowPreloader(null, "Loading");
        else 
            IOSNativeUtility.ShowPreloader();
	}

	// Update is called once per frame
	void Update()
	{
		// Realtime is used so the timeouts ignore Time.timeScale. The start is taken lazily on the
		// first frame.
		if (loadStartTime == 0.0f)
			loadStartTime = Time.realtimeSinceStartup;

		// Example: if the first frame is at 2.0 s, the load times out on the first frame after
		// 32.0 s.
		if (loadTimeout != 0.0f && Time.realtimeSinceStartup - loadStartTime > loadTimeout)
		{
			loadTimeout = 0.0f;
			requestTimeout = 0.0f;
			aborted = true;
			Debug.LogWarning("load timeout");
		}

		// requestStartTime stays zero until a request is made, so no request timeout can fire
		// before then.
		if (requestStartTime != 0.0f && requestTimeout != 0.0f && Time.realtimeSinceStartup - requestStartTime > requestTimeout)
		{
			requestTimeout = 0.0f;
			aborted = true;
			Debug.LogWarning("request timeout");
		}

		// This branch runs on every frame while any flag holds, so it relies on Singleton Init
		// returning the existing instance on repeat calls.
		if (done || aborted || failure)
		{
			Singleton<Analytics>.Init();
			Singleton<Social>.Init();
			Singleton<MobileAds>.Init();
			Singleton<Leaderboards>.Init();
			Singleton<InAppPurchases>.Init();

			if (Application.platform == RuntimePlatform.Android)
                AndroidNativeUtility.HidePreloader();
            else
                IOSNativeUtility.HidePreloader();

			Application.LoadLevel("Menu");
		}
		else if (!loading)
		{
			// At most one step starts per frame. StartCoroutine runs LoadDictionary up to its
			// first yield, which sets loading, so later frames skip this block until that fetch
			// ends.
			if (string.IsNullOrEmpty(splitTest.TestUrl))
			{
				loadConfig = true;
				requestTimeout = 8.0f;
				requestStartTime = Time.realtimeSinceStartup;
				// The next frame moves past this branch only if TestUrl is no longer empty.
				StartCoroutine(LoadDictionary(splitUrl, splitTest.Split));
			}
			else if (splitTest.Test.Count == 0)
			{
				requestTimeout = 8.0f;
				requestStartTime = Time.realtimeSinceStartup;
				StartCoroutine(LoadDictionary(splitTest.TestUrl, splitTest.Test));
			}
			else if (splitTest.Complete)
			{
				// A stored test that is complete sends Load back to the split for the next test; a
				// split fetched this launch that still names a complete test has none, so Load is done.
				done = loadConfig;
				splitTest.Split.DeleteAll();
				splitTest.Test.DeleteAll();
			}
			else if (loadConfig)
			{
				if (configuration.Count == 0)
				{
					// This branch is reached only while configuration is empty, so JoinSegment
					// runs once before each segment fetch.
					splitTest.JoinSegment();
					// The segment fetch gets the full load-timeout length (30 s by default)
					// instead of the 8 s used for split and test.
					requestTimeout = loadTimeout;
					requestStartTime = Time.realtimeSinceStartup;
                    StartCoroutine(LoadDictionary(splitTest.SegmentUrl, configuration));
				}
				else
				{
					// The test and segment URLs are stored inside the imported configuration so
					// they persist with it.
					configuration.SetString("SPLIT_TEST_URL", splitTest.TestUrl);
					configuration.SetString("SPLIT_TEST_SEGMENT_URL", splitTest.SegmentUrl);
					Singleton<Configuration>.Instance.ClearAndImport(configuration);
					done = true;
				}
			}
			else
			{
				// This is a stored, incomplete test with no split fetched this launch. Nothing is
				// downloaded and the existing configuration is kept.
				done = true;
			}
		}
	}

	IEnumerator LoadDictionary(string request, Dictionary dictionary)
	{
		// Setting this before the first yield is what blocks Update from starting a second fetch
		// on the same frame.
		loading = true;

		// Restarts the request clock at the moment the download actually begins.
		requestStartTime = Time.realtimeSinceStartup;

		float wwwStart = Time.realtimeSinceStartup;

		using WWW www = new WWW(request);

		yield return www;

		float wwwEnd = Time.realtimeSinceStartup;

		// loading is left set here because Update already leaves through the aborted branch.
		if (aborted)
		{
			Debug.LogWarning("LoadDictionary aborted");
			yield break;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning(www.error);
			loading = false;
			failure = true;
			yield break;
		}

        if (www.bytes == null || www.bytes.Length == 0)
		{
            Debug.LogWarning("www.bytes == null || www.bytes.Length == 0");
			loading = false;
			failure = true;
			yield break;
		}

		float decompressStart = Time.realtimeSinceStartup;

		// Decompress returns an empty array rather than null on failure, so the length check below
		// catches it.
		byte[] decompressed = Decompress(www.bytes);

		float decompressEnd = Time.realtimeSinceStartup;

		if (decompressed == null || decompressed.Length == 0)
		{
            Debug.LogWarning("decompressed == null || decompressed.Length == 0");
			loading = false;
			failure = true;
			yield break;
		}

		string json = BytesToString(decompressed);

		if (string.IsNullOrEmpty(json))
		{
			Debug.LogWarning("json is null or empty");
			loading = false;
			failure = true;
			yield break;
		}

		// The parse fills the caller's dictionary in place. That is the only way the result
		// reaches Update.
		if (!dictionary.TryParse(json))
		{
			Debug.LogWarning("dictionary.TryParse failed");
			loading = false;
			failure = true;
			yield break;
		}

		// Durations are converted from seconds to milliseconds, e.g. 0.25 s logs as 250 ms.
		Debug.Log("Load Dictionary Stats: www=" + ((wwwEnd - wwwStart) * 1000.0f) + "ms, decompress=" + ((decompressEnd - decompressStart) * 1000.0f) + "ms");

		// Only the success path reaches here. Clearing the flag lets the next frame pick the next
		// step.
		loading = false;
	}

	/// <summary>
	/// Returns an empty array instead of null when encoding throws.
	/// </summary>
	private byte[] StringToBytes(string str)
	{
		byte[] bytes = null;

		try
		{
			bytes = UTF8Encoding.UTF8.GetBytes(str);
		}
		catch (System.Exception e)
		{
			bytes = new byte[0];
			Debug.LogError("failed to convert unicode string to byte array: " + e.Message);
		}

		return bytes;
	}

	/// <summary>
	/// Returns string.Empty when decoding throws, which callers detect with IsNullOrEmpty.
	/// </summary>
	private string BytesToString(byte[] bytes)
	{
		string str = string.Empty;

		try
		{
			str = UTF8Encoding.UTF8.GetString(bytes);
		}
		catch (System.Exception e)
		{
			str = string.Empty;
			Debug.LogError("failed to convert byte array to unicode string: " + e.Message);
		}

		return str;
	}

	private bool BytesToFile(string filename, byte[] bytes)
	{
		if (string.IsNullOrEmpty(filename))
		{
			Debug.LogError("filename is null or empty");
			return false;
		}

		if (bytes == null)
		{
			Debug.LogError("bytes is null");
			return false;
		}

		// The filename may contain a folder, as in "name/Test.cfg", so the parent directory is
		// created before writing.
		FileInfo fi = new FileInfo(Application.persistentDataPath + "/" + filename);

		try
		{
			fi.Directory.Create();
			File.WriteAllBytes(fi.FullName, bytes);
		}
		catch (System.Exception e)
		{
			Debug.LogError("Failed to write file: " + e.Message);
			return false;
		}

		Debug.Log(fi.FullName);

		return true;
	}

	/// <summary>
	/// Empty input or empty output both yield an empty array, never null.
	/// </summary>
	private byte[] Compress(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			Debug.LogError("bytes == null || bytes.Length == 0");
			return new byte[0];
		}

		byte[] compressed = SevenZipHelper.Compress(bytes);

		if (compressed == null || compressed.Length == 0)
		{
			Debug.LogError("compressed == null || compressed.Length == 0");
			return new byte[0];
		}

		return compressed;
	}

	private byte[] Decompress(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			Debug.LogError("bytes == null || bytes.Length == 0");
			return new byte[0];
		}

		byte[] decompressed = SevenZipHelper.Decompress(bytes);

		if (decompressed == null || decompressed.Length == 0)
		{
			Debug.LogError("decompressed == null || decompressed.Length == 0");
			return new byte[0];
		}

		return decompressed;
	}

	/// <summary>
	/// Checks a round trip: the compressed bytes are written, decompressed again and compared with
	/// the original text. A mismatch returns false even though the file is already on disk.
	/// </summary>
	private bool SaveDictionary(string filename, Dictionary dictionary)
	{
		string original = dictionary.ToString();
		byte[] uncompressed = StringToBytes(original);
		byte[] compressed = Compress(uncompressed);

		if (!BytesToFile(filename, compressed))
			return false;

		byte[] decompressed = Decompress(compressed);
		string copy = BytesToString(decompressed);

		if (original != copy)
		{
			compressed = new byte[0];
			Debug.LogError("original != decompressed");
			return false;
		}

		return true;
	}

    void CreateSplitCfg(string testName)
	{
		Dictionary dictionary = new Dictionary();

        // Follows the same path layout as splitUrl, with the test name as a subfolder.
        string url = host + "Slices/" + Singleton<Configuration>.Instance.Version + "/Configuration/" + testName + "/Test.cfg";
        Debug.Log(url);
        dictionary.SetString("SPLIT_TEST_URL", url);

		if (!SaveDictionary("Split_" + testName + ".cfg", dictionary))
		{
            Debug.LogError("failed to create '" + "Split_" + testName + ".cfg'");
		}
	}

    void CreateTestCfg(string testName, string[] segmentNames)
	{
		Dictionary dictionary = new Dictionary();

		dictionary.SetBool("SPLIT_TEST_COMPLETE", false);
        dictionary.SetInt("SPLIT_TEST_SEGMENT_COUNT", segmentNames.Length);

        for (int i = 0; i < segmentNames.Length; i++)
		{
            string url = host + "Slices/" + Singleton<Configuration>.Instance.Version + "/Configuration/" + testName + "/" + segmentNames[i] + ".cfg";
            // Each segment gets an equal share, e.g. four names give 0.25 each. With no names the
            // loop body never runs, so there is no division by zero.
            float size = 1.0f / segmentNames.Length;
            dictionary.SetString("SPLIT_TEST_SEGMENT_" + i + "_URL", url);
            dictionary.SetFloat("SPLIT_TEST_SEGMENT_" + i + "_SIZE", size);
            Debug.Log("Segment[" + i + "] size: " + size +", url: " + url);
		}

        if (!SaveDictionary(testName + "/Test.cfg", dictionary))
		{
            Debug.LogError("failed to create '" + testName + "/Test.cfg'");
		}

		// The same dictionary is saved again with only this flag flipped, so Test.cfg and
		// Test_Complete.cfg differ in SPLIT_TEST_COMPLETE alone.
		dictionary.SetBool("SPLIT_TEST_COMPLETE", true);

        if (!SaveDictionary(testName + "/Test_Complete.cfg", dictionary))
		{
            Debug.LogError("failed to create '" + testName + "/Test_Complete.cfg'");
		}
	}

	void CreateSegmentCfg(string testName, string segmentName, bool segmentA)
	{
		// Starts from the base configuration so a segment file holds full settings, with the
		// chosen variant's values written over them.
		Dictionary dictionary = Singleton<Configuration>.Instance.CreateBaseConfig();

        if (segmentA)
			Segment101IA(dictionary);
		else
			Segment101IB(dictionary);

        if (!SaveDictionary(testName + "/" + segmentName + ".cfg", dictionary))
		{
            Debug.LogError("failed to create '" + testName + "/" + segmentName + ".cfg'");
		}
	}

	/// <summary>
	/// Variants A and B differ only in the banner ID and the hero colour.
	/// </summary>
	void Segment101IA(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_A");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_APPLE", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_ANDRIOD", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetColor("CONFIGURATION_HERO_COLOR", Color.grey);
	}

	void Segment101IB(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_B");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_APPLE", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_ANDRIOD", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetColor("CONFIGURATION_HERO_COLOR", new Color(128.0f / 1024.0f, 1.0f, 0.0f));
	}

	void Segment101HA(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_A");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_APPLE", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_ANDRIOD", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetColor("CONFIGURATION_HERO_COLOR", Color.grey);
	}

	void Segment101HB(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_B");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_APPLE", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetString("CONFIGURATION_SHARE_TEXT_ANDRIOD", "Beat that! :-p\niOS: http://goo.gl/rkgSq6\nAndroid: http://goo.gl/SspEzf");
		cfg.SetColor("CONFIGURATION_HERO_COLOR", new Color(128.0f / 1024.0f, 1.0f, 0.0f));
	}

	void Segment101GA(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_A");
	}

	void Segment101GB(Dictionary cfg)
	{
		cfg.SetString("CONFIGURATION_ADMOB_BANNER_ID_ANDROID", "YOUR_ADMOB_BANNER_ID_B");
	}

	void Segment100EA(Dictionary cfg)
	{
	}

	void Segment100EB(Dictionary cfg)
	{
	}

	void Segment100DA(Dictionary cfg)
	{
		new Configuration.Button{ isConfigured = true, colorIsConfigured = true, imageNormalColor = Color.cyan, imagePressedColor = Color.magenta, textNormalColor = Color.magenta, textPressedColor = Color.cyan, positionIsConfigured = true, position = new Vector2(100.0f, 200.0f) }.Save("CONFIGURATION_BUTTON_SHARE_WITH_TEXT_", cfg);
	}

	void Segment100DB(Dictionary cfg)
	{
		Configuration.Button buttonRate = new Configuration.Button();
		buttonRate.isConfigured = true;
		buttonRate.isEnabled = false;
		buttonRate.Save("CONFIGURATION_BUTTON_RATE_", cfg);
	}

	void Segment100BA(Dictionary cfg)
	{
	}

	void Segment100BB(Dictionary cfg)
	{
	}

	void Segment100AA(Dictionary cfg)
	{
	}

	void Segment100AB(Dictionary cfg)
	{
	}
}
