// Small working replacement for the anti-cheat toolkit's obscured types (not the toolkit itself):
// the value is held encoded with a per-value key beside a plain decoy; a decoy that no longer
// matches on read means the memory was changed, and ObscuredCheatingDetector's callback hears it.
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		static readonly System.Random keys = new System.Random();

		int cryptoKey;
		int hiddenValue;
		int fakeValue;

		ObscuredInt(int value)
		{
			cryptoKey = keys.Next(1, int.MaxValue);
			hiddenValue = value ^ cryptoKey;
			fakeValue = value;
		}

		int Decrypt()
		{
			int value = hiddenValue ^ cryptoKey;
			if (value != fakeValue) ObscuredCheatingDetector.Report();
			return value;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Decrypt(); }
		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Decrypt() + 1); }

		public override string ToString() { return Decrypt().ToString(); }
	}

	public struct ObscuredBool
	{
		static readonly System.Random keys = new System.Random();

		byte cryptoKey;
		int hiddenValue;
		bool fakeValue;

		ObscuredBool(bool value)
		{
			cryptoKey = (byte)keys.Next(1, 256);
			hiddenValue = (value ? 213 : 181) ^ cryptoKey;
			fakeValue = value;
		}

		bool Decrypt()
		{
			bool value = (hiddenValue ^ cryptoKey) == 213;
			if (value != fakeValue) ObscuredCheatingDetector.Report();
			return value;
		}

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.Decrypt(); }

		public override string ToString() { return Decrypt().ToString(); }
	}
}
