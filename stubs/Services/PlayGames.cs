// Stand-in for the Google Play Games plug-in: activating it leaves Social's own sign-in stand-in
// in place, which never signs anyone in.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static PlayGamesPlatform Activate() { return Instance; }
	}
}
