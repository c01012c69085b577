using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something that CollisionHandler keeps on and against platforms. Position moves it; Platforms
/// holds the platforms its detector is touching.
/// </summary>
public interface ICollidable {
	Rectangle BoundingBox { get; }
	ICollection<Platform> Platforms { get; }
	Vector2 Position { get; set; }
}
