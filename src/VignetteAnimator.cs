using UnityEngine;

/// <summary>
/// Control's the minimum vignette intensity so that animation continues despite
/// other vignette animators overriding the Vignetting.intensity.
/// The VignettingMediator class manages this by communicating to this object.
/// May seem redundant, but I would like to make the mediator externally usable,
/// so not tying it in explicitly.
/// </summary>
public class VignetteAnimator : MonoBehaviour {
	public float intensity = 0;
	public bool disableVigOnDestroy = false;
	VignettingMediator vignettingMediator = null;
	
	protected void Awake() {
		vignettingMediator = Camera.main.GetComponent<VignettingMediator>();
		// Sampling applies the animation's first frame before Start reads intensity.
		animation.Sample();
	}
	
	protected void Start() {
		vignettingMediator.MinimumIntensity = intensity;
	}
	
	protected void Update() {
		// Pushed every frame so the animated intensity keeps acting as the minimum floor.
		vignettingMediator.MinimumIntensity = intensity;
	}
	
	protected void OnDestroy() {
		if(vignettingMediator != null) {
			// On destroy either vignetting is switched off entirely or the last intensity stays as
			// the floor.
			if(disableVigOnDestroy) {
				vignettingMediator.DisableVignetting();
			}
			else {
				vignettingMediator.MinimumIntensity = intensity;
			}
		}
	}
}
