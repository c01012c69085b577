/*
 * Keeps the parent ICollidable's Platforms collection in step with the level platforms that this
 * object's collider touches. Start seeds it with each level platform whose bounds already
 * intersect, and trigger enter and exit add and remove platforms on the platform layer. Awake
 * fetches the parent's ICollidable and the PlatformLevel on the object tagged Level, and Unity
 * runs Awake before Start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity raises trigger messages only when a Rigidbody takes part.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlatformDetectorHelper : MonoBehaviour
{
    private ICollidable collidable;
    private PlatformLevel _level;

	public void Awake () {
        collidable =  (ICollidable) this.transform.parent.GetComponent(typeof(ICollidable));
        _level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();

	}
	
    public void Start()
    {
        foreach (Platform platform in _level.Platforms)
        {
            if (platform.Collider.bounds.Intersects(this.collider.bounds))
            {
                collidable.Platforms.Add(platform);
            }
        }
    }
	public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _level.platformLayer)
        {
            // The platform is found by the collider's object name, and a name with no matching
            // level platform is ignored.
            Platform platform = _level.GetPlatformByName(other.name);
            if (platform != null)
            {
                collidable.Platforms.Add(platform);
            }
        }
    }
    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == _level.platformLayer)
        {
            Platform platform = _level.GetPlatformByName(other.name);
            if (platform != null)
            {
                collidable.Platforms.Remove(platform);
            }
        }
    }
}
