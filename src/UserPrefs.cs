using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs: UserPrefs.Boolean["Music"], String[...] and
/// Float[...]. A missing key reads as the type's default.
/// </summary>
public static class UserPrefs {
	public sealed class BooleanPrefs {
		public bool this[string key] {
			get { return PlayerPrefs.GetInt(key, 0) != 0; }
			set { PlayerPrefs.SetInt(key, value ? 1 : 0); }
		}
	}

	public sealed class StringPrefs {
		public string this[string key] {
			get { return PlayerPrefs.GetString(key, string.Empty); }
			set { PlayerPrefs.SetString(key, value); }
		}
	}

	public sealed class FloatPrefs {
		public float this[string key] {
			get { return PlayerPrefs.GetFloat(key, 0f); }
			set { PlayerPrefs.SetFloat(key, value); }
		}
	}

	public static readonly BooleanPrefs Boolean = new BooleanPrefs();
	public static readonly StringPrefs String = new StringPrefs();
	public static readonly FloatPrefs Float = new FloatPrefs();

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}
}
