/*
 * Empty subclass that only inherits the cached PlayerControls lookup and reacts to no gestures.
 */
using UnityEngine;

public class GlideControl : CAndWControl {
	
}
