using UnityEngine;
using System;

/// <summary>
/// The player of a falling level, on the object tagged "Player": each hit costs a heart; with
/// none left the level is lost.
/// </summary>
public class FallPlayer : MonoBehaviour {
	public int maxHealth = 3;

	public event Action<int> HealthChanged;

	public int Health { get; private set; }

	protected void Awake() {
		Health = maxHealth;
	}

	public void Injure() {
		if(Health <= 0) return;
		Health--;
		if(HealthChanged != null) HealthChanged(-1);
		if(Health == 0 && Level.Current != null) Level.Current.Lose();
	}
}
