// Stand-in for the Chartboost ad SDK: caching and showing interstitials does nothing, and no ad
// is ever shown.
namespace ChartboostSDK
{
	public class CBLocation
	{
		public string name { get; private set; }
		public static CBLocation locationFromName(string name) { return new CBLocation { name = name }; }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		public static void cacheInterstitial(CBLocation location) { }
	}
}
