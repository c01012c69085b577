/// <summary>
/// Android store settings.
/// </summary>
public static class AndroidUtility {
	/// <summary>
	/// The store's licence public key that billing is initialised with; this build has none.
	/// </summary>
	public const string billingIdentifier = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
}
