// Stand-in for the Everyplay video-recording SDK: it reports itself unsupported, records nothing
// and shows no face camera.
public static class Everyplay
{
	public enum FaceCamPreviewOrigin { TopLeft, TopRight, BottomLeft, BottomRight }
	public static bool IsSupported() { return false; }
	public static void PlayLastRecording() { }
	public static void FaceCamRequestRecordingPermission() { }
	public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
	public static void FaceCamSetPreviewPositionX(int x) { }
	public static void FaceCamSetPreviewPositionY(int y) { }
}
