// Stand-in for the Standard Assets "Vignetting" image effect: it draws nothing and only keeps
// the intensity the scripts set and read back.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
}
