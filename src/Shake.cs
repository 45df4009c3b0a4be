using UnityEngine;

/// <summary>
/// Jitters the camera's local position for a given time, then restores it and disables itself, so
/// Update costs nothing while idle.
/// </summary>
public class Shake : MonoBehaviour {

	private Vector3 originalLocalPosition;
	private float duration;
	private float intensity = 0.002f;

	void Awake() {
		enabled = false;
	}

	public void ShakeIt(float duration) {
		// The rest position is captured only when a shake starts; a call made mid-shake keeps it.
		if (!enabled) originalLocalPosition = transform.localPosition;
		enabled = true;
		this.duration = duration;
    }

	void Update() {
		if (duration > 0) {
			transform.localPosition = originalLocalPosition + Random.insideUnitSphere * intensity * Singleton<Configuration>.Instance.ScreenUnits.x;
			duration -= Time.deltaTime;
        } else {
			transform.localPosition = originalLocalPosition;
			duration = 0;
			enabled = false;
        }
    }
}
