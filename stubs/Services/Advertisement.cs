// Stand-in for the Unity Ads SDK: initialising it does nothing and no ad is ever ready or shown.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool allowPrecache;
		public static bool isInitialized { get; private set; }
		public static void Initialize(string appId, bool testMode) { isInitialized = true; }
		public static bool isReady() { return false; }
	}
}
