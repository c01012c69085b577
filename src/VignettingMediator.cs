using UnityEngine;

/// <summary>
/// Mediator for the vignette. Allows managing of the intensity when
/// multiple sources want to have a say over the intensity.
/// </summary>
[RequireComponent (typeof (Vignetting))]
[ExecuteInEditMode]
public class VignettingMediator : MonoBehaviour {
	public float _minimumIntensity = 0f; //primary usage is with the vignette animator
	Vignetting vignetting;
	float requestedIntesity; //gets overridden when MinimumIntesity > requestedIntensity
	
	public float MinimumIntensity {
		get {
			return _minimumIntensity;	
		}
		set {
			_minimumIntensity = value;
			// The effective intensity is always the larger of the requested value and the floor.
			vignetting.intensity = Mathf.Max(Intesity, value);
		}
	}
	
	public float Intesity {
		get {
			return requestedIntesity;	
		}
		set {
			requestedIntesity = value;
			// A request below the floor is stored but has no visible effect until the floor drops.
			vignetting.intensity = Mathf.Max(MinimumIntensity, value);
		}
	}
	
	protected void OnEnable() {
		// On the first enable the current component value becomes the initial requested intensity;
		// a later one keeps the request, since the component may hold the floor.
		if (vignetting == null) {
			vignetting = GetComponent<Vignetting>();
			requestedIntesity = vignetting.intensity;
		}
	}
	
	public void DisableVignetting() {
		enabled = false;
		vignetting.enabled = false;
	}
}
