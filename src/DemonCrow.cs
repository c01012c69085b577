using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(OTAnimatingSprite))]
public class DemonCrow : MonoBehaviour, IAIActivator, IKillable {

	public enum HoriDirection {
		Right,
		Left
	};

	public enum VertDirection {
		Default,
		Flipped
	};

	/// <summary>
	/// Flip thresholds sit at 98% of amplitude so the direction change lands just before the peak.
	/// </summary>
	private const float WaveHeightMultiplier = 0.98f;

	public HoriDirection direction = HoriDirection.Left;
	public VertDirection startDirection = VertDirection.Default;
	public VertDirection vertDirection = VertDirection.Default;

	public enum Status {
		Flying,
		Death
	};

	public float gizmoXIncrement = 0.15f;
	public int gizmoLineCount = 50;

	public float waveSpeed = 1f; //equivalent to frequency
	public float waveHeight = 1f; //equivalent to amplitude
	public float waveWidth = 1f; //equivalent to wavelength

	public bool enableRotation = false; //experimental
	public float maxRotation = 20f; //experimental
	public float rotationSmooth = 0.25f;

	public float distanceDestroy = 30f; //if sprite wanders off away from the camera, it will be destroyed

	public bool _usePooling;

	private DemonCrow.Status status = DemonCrow.Status.Flying; //default to flying

	private PlatformPlayer _player;
	private CamGeneralSettings _cam;
	private OTAnimatingSprite _sprite;
	private PlatformSound _sound;

	private float xVel; //horizontal velocity
	/// <summary>
	/// Phase offset: pi/waveWidth starts the wave half a period in, so it first moves downward.
	/// </summary>
	private float xAlter; //alter x position on sine wave .. easier to see with math graphing calculator

	private float refRotate = 0; //last refRotate value from smoothdamp
	private float rotation = 0; //target rotation
	private float targetRotate = 0;

	private Vector2 startPos = new Vector2(0, 0);

	public bool UsePooling {
		get {
			return _usePooling;
		}
		set {
			_usePooling = value;
		}
	}

	public bool Vulnerable {
		get;
		private set;
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;

		float x = 0f;
		float xStartAdjust = 0f;
		Vector2 point;

		// Before Prepare runs, startPos is zero and the gizmo uses the current transform instead.
		if(startPos.x == 0 && startPos.y == 0) {
			point.x = transform.position.x;
			point.y = transform.position.y;
		}
		else {
			point = startPos;
		}

		if(startDirection == VertDirection.Default) {
			xStartAdjust = Mathf.PI / waveWidth;
		}

		for (int i = 1; i <= gizmoLineCount; i++) {
			if(direction == HoriDirection.Left) {
				x -= gizmoXIncrement;
			}
			else {
				x += gizmoXIncrement;
			}
			float y = waveHeight * Mathf.Sin(waveWidth * (x+xStartAdjust));
			Gizmos.DrawLine(new Vector3(point.x + x, point.y + y, transform.position.z), new Vector3(point.x + x + gizmoXIncrement, point.y + y, transform.position.z));
		}
	}

	private void Awake() {
		_sprite = GetComponent<OTAnimatingSprite>();
		_sound = GetComponent<PlatformSound>();
		_cam = (CamGeneralSettings)FindObjectOfType(typeof(CamGeneralSettings));

		Vulnerable = true;

		GameObject player = GameObject.FindWithTag("Player");
		if(player != null) {
			_player = player.GetComponent<PlatformPlayer>();
		}

		_sprite.onAnimationFinish = OnAnimationFinish;
	}

	private void Start() {
		// Pooled crows wait for Setup to copy settings before Prepare.
		if(!_usePooling) {
			Prepare();
		}
	}

	private void Update() {
		if(status == DemonCrow.Status.Flying) {
			// xVel is horizontal distance travelled, not speed; waveSpeed is signed by direction.
			xVel += waveSpeed * Time.deltaTime;

			// With waveHeight 1 and waveWidth 1 the crow oscillates between +1 and -1 around
			// startPos.y every 2pi units of travel.
			float waveY = waveHeight * Mathf.Sin(waveWidth * (xVel + xAlter));

			if(direction == HoriDirection.Left) {
				if(waveY > waveHeight * WaveHeightMultiplier) { //waveHeight now multiplied by 0.98f, closer to sprite's rotation
					vertDirection = VertDirection.Flipped;
				}
				else if(waveY < -(waveHeight * WaveHeightMultiplier)) { //waveHeight now multiplied by 0.98f, closer to sprite's rotation
					vertDirection = VertDirection.Default;
				}
			}
			else {
				if(waveY > waveHeight * WaveHeightMultiplier) {
					vertDirection = VertDirection.Default;
				}
				else if(waveY < -(waveHeight * WaveHeightMultiplier)) {
					vertDirection = VertDirection.Flipped;
				}
			}

			_sprite.position = new Vector3(startPos.x + xVel, startPos.y + waveY);

			//checking rotation should be off in the distance if rotation is disabled to free up time
			if(enableRotation) {

				//value between 0 - maxRotation, closer to 0 - 'flatness'. Value used for future overwrite
				targetRotate = Mathf.Lerp(maxRotation, 0f, Mathf.Abs(waveY) / waveHeight);

				if(direction == HoriDirection.Left) {
					if(vertDirection == VertDirection.Default) {
						rotation = Mathf.SmoothDamp(rotation, -targetRotate, ref refRotate, rotationSmooth);
					}
					else {
						rotation = Mathf.SmoothDamp(rotation, targetRotate, ref refRotate, rotationSmooth);
					}
				}
				else {
					if(vertDirection == VertDirection.Flipped) {
						rotation = Mathf.SmoothDamp(rotation, targetRotate, ref refRotate, rotationSmooth);
					}
					else {
						rotation = Mathf.SmoothDamp(rotation, -targetRotate, ref refRotate, rotationSmooth);
					}
				}

				_sprite.rotation = rotation;
			}

			//destroy if sufficiently far away, lower priority
			if(Mathf.Abs(_sprite.position.x - _cam.transform.position.x) > distanceDestroy ) {
				DestroySelf();
			}
		}
	}

	private void OnTriggerStay(Collider other) {
		if(other.CompareTag("Player")) {
			Status s = status;
			switch(s) {
				case Status.Flying:
					// An attacking player kills the crow; otherwise contact injures every physics
					// step while overlapping.
					if(_player.CheckAttacking()) {
						_player.AttackMadeContact();
						Die();
						AchievementData.KilledEnemyCount += 1;
					}
					else {
						_player.Injure(DamageElement.Normal);
					}
					break;
			}
		}
	}

	public void Die() {
		Vulnerable = false;
		status = DemonCrow.Status.Death;

		_sprite.PlayOnce("Death");
		collider.enabled = false;
		_sound.PlaySoundAtPoint("Death", transform.position);
	}

	public void Setup(GameObject obj) {
		
		status = DemonCrow.Status.Flying;
		// Pooled crows are vulnerable again and re-enable the collider that Die turned off.
		Vulnerable = true;
		collider.enabled = true;

		transform.position = obj.transform.position;

		OTAnimatingSprite sprite = obj.GetComponent<OTAnimatingSprite>();
		_sprite.position = sprite.position;
		_sprite.depth = sprite.depth;

		// The template object must carry a DemonCrow; its settings are copied before Prepare uses
		// them.
		DemonCrow crow = obj.GetComponent<DemonCrow>();

		startDirection = crow.startDirection;
		direction = crow.direction;
		waveSpeed = crow.waveSpeed;
		waveHeight = crow.waveHeight;
		waveWidth = crow.waveWidth;
		enableRotation = crow.enableRotation;
		maxRotation = crow.maxRotation;
		rotationSmooth = crow.rotationSmooth;
		distanceDestroy = crow.distanceDestroy;

		_usePooling = crow.UsePooling;

		Prepare();
	}

	private void OnAnimationFinish(OTObject owner) {
		switch(_sprite.animationFrameset) {
			case "Death":
				DestroySelf();
				break;
		}
	}

	private void Prepare() {
		startPos.x = _sprite.position.x;
		startPos.y = _sprite.position.y;

		xVel = 0f;

		refRotate = 0f;
		rotation = 0f;
		targetRotate = 0f;

		_sprite.PlayLoop("Flying");

		if(direction == HoriDirection.Left) {
			// waveSpeed's sign is forced to match direction: negative for left, positive for
			// right.
			if(waveSpeed > 0) {
				waveSpeed = -waveSpeed;
			}
		}
		else {
			if(waveSpeed < 0) {
				waveSpeed = -waveSpeed;
			}
		}

		vertDirection = startDirection;

		if(vertDirection == VertDirection.Default) {
			xAlter = Mathf.PI / waveWidth; //start at beginning of sine wave which is 3.14 / wavelength
		}
		else {
			xAlter = 0.0f; //start at 0 == 0 on sine wave
		}

		// Requires at least two entries in the sound list.
		_sound.PlayRandomSound(_sound.sounds[0].clip, _sound.sounds[1].clip);
		StartCoroutine(CheckSpriteFlip());
	}

	private void DestroySelf() {
		if(_usePooling) {
			OT.DestroyObject(this.gameObject);
		}
		else {
			Destroy(this.gameObject);
		}
	}

	private IEnumerator CheckSpriteFlip() {//so much hate for this, but can't figure out why horizontalsprite flip checks fial from awake/start
		// Waiting one frame before setting the flip; setting it earlier did not take effect.
		yield return null;
		if(direction == HoriDirection.Left) {
			_sprite.flipHorizontal = false;
		}
		else if(direction == HoriDirection.Right) {
			_sprite.flipHorizontal = true;
		}
	}
}
