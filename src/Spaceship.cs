using UnityEngine;
using System;

/// <summary>
/// The player's ship in a space level, on the object tagged "Player": it eases its sideways speed
/// towards TargetHorizontalVelocity (from -1 to 1) times maxSpeed. Each hit costs a heart; with
/// none left the level is lost.
/// </summary>
public class Spaceship : MonoBehaviour {
	public float maxSpeed = 6f;
	public float acceleration = 12f;
	public int maxHealth = 3;

	public event Action<int> HealthChanged;

	private float targetVelocity;
	private float velocity;

	public int Health { get; private set; }

	public float TargetHorizontalVelocity {
		set { targetVelocity = Mathf.Clamp(value, -1f, 1f); }
	}

	protected void Awake() {
		Health = maxHealth;
	}

	protected void Update() {
		float target = targetVelocity * maxSpeed;
		float step = acceleration * Time.deltaTime;
		velocity = Mathf.Abs(target - velocity) <= step ? target : velocity + Mathf.Sign(target - velocity) * step;
		transform.Translate(new Vector3(velocity * Time.deltaTime, 0f, 0f), Space.World);
	}

	public void Injure() {
		if(Health <= 0) return;
		Health--;
		if(HealthChanged != null) HealthChanged(-1);
		if(Health == 0 && Level.Current != null) Level.Current.Lose();
	}
}
