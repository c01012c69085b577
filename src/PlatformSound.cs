/// <summary>
/// The sounds of a thing in a platform level.
/// </summary>
public class PlatformSound : GenericSoundScript {
}
