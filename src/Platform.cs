/*
 * Wraps a level GameObject as a platform, exposing its collider, an axis-aligned Rectangle built
 * from the collider bounds, tag-based climbability, and tilt-based sliding and slope direction.
 * Equality and hashing follow the wrapped GameObject.
 */
using UnityEngine;

public class Platform
{
    private GameObject client;
    /// <summary>
    /// Filled on the first Rectangle read and never refreshed, so later moves or resizes of the
    /// collider are not reflected.
    /// </summary>
    private Rectangle rectangle;

    public Platform(GameObject go)
    {
        client = go;
        rectangle = null;
    }

    /// <summary>
    /// eulerAngles.z lies in 0 to 360, so angles above 180 are taken as negative; a tilt of more
    /// than 0.3 degrees either way counts as sliding.
    /// </summary>
    public static bool IsSliding(GameObject go)
    {
        float rot = go.transform.eulerAngles.z;
        if (rot > 180f) rot -= 360f;
        return rot <= -0.3f || rot > 0.3f;
    }

    public Rectangle Rectangle
    {
        get
        {
            if (rectangle != null)
            {
                return rectangle;
            }
            // Without a GameObject, a zero-size rectangle is returned and not cached.
            if (client == null)
            {
                return new Rectangle(0, 0, 0, 0);
            }
            else
            {
                return this.rectangle = new Rectangle(client.collider.bounds.center.x, client.collider.bounds.center.y, 
                                                       client.collider.bounds.size.x, client.collider.bounds.size.y);
            }
        }
    }
    public Collider Collider
    {
        get
        {
            return client.collider;
        }
    }
    /// <summary>
    /// A z rotation strictly between 0 and 180 gives Left, and anything else gives Right, so an
    /// untilted platform reports Right.
    /// </summary>
    public PlayerDirection SlopeDirection
    {
        get
        {
            var eulerAngleZ = client.transform.eulerAngles.z % 360f;
            if(eulerAngleZ > 0 && eulerAngleZ < 180)
            {
                return PlayerDirection.Left;
            }
            return PlayerDirection.Right;
        }
    }

    public bool isClimbable()
    {
        if (client != null)
            return client.CompareTag("ClimbablePlatform");
        else
            return false;
    }

    public bool IsCeilingClimbable()
    {
        if (client != null)
            return client.CompareTag("CeilingClimbablePlatform");
        else
            return false;
    }

    public bool IsSliding()
    {
        return Platform.IsSliding(client);
    }

    public override string ToString()
    {
        return "Platform " + client.name;
    }

    /// <summary>
    /// Wrappers holding the same GameObject are equal, so separately created wrappers of one object
    /// match in collection lookups.
    /// </summary>
    public bool Equals(Platform p)
    {
        return client == p.client;
    }

    public override bool Equals(object obj)
    {
        return Equals((Platform)obj);
    }
    public override int GetHashCode()
    {
        return (client != null) ? client.GetHashCode() : 0;
    }
}
