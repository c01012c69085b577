// Stand-in namespaces for two analytics SDKs that InfiniteSpaceMenu imports but never calls.
namespace API
{
	internal static class Placeholder { }
}

namespace GameAnalyticsSDK.Net
{
	internal static class Placeholder { }
}
