using UnityEngine;

public static class GameObjectExtensions {
	/// <summary>
	/// The component of type T on the object, added first if it has none.
	/// </summary>
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component {
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}
}
