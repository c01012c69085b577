using UnityEngine;

/// <summary>
/// An AI that a spawner can reuse from a pool: with UsePooling it waits for Setup instead of
/// starting itself.
/// </summary>
public interface IAIActivator {
	bool UsePooling { get; set; }
	void Setup(GameObject template);
}
