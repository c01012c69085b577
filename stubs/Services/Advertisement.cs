// Stand-in for the Unity Ads SDK: initialising it does nothing and no ad is ever shown.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool allowPrecache;
		public static void Initialize(string appId, bool testMode) { }
	}
}
