/*
 * Moves a coin from its start to its end position over one unscaled second. It then plays
 * particles, hides the coin sprite and destroys itself one second later.
 */
using UnityEngine;

public class MapCoin : MonoBehaviour {

	private Vector3 start;
	private Vector3 end;
	private float lerpValue;

	[SerializeField] private ParticleSystem particles;
	[SerializeField] private GameObject coinSprite;

	public void Init(Vector3 start, Vector3 end) {
		this.start = start;
		this.end = end;
		transform.localPosition = start;
	}

	public void SwingHit() {
		GetComponent<ParticleSystem>().Play();
	}

	public void SwingOver() {
		Destroy(gameObject);
	}

	private void LateUpdate() {
		if (lerpValue < 1) {
			// Unscaled time keeps the coin moving while game time is paused or slowed.
			lerpValue += Time.unscaledDeltaTime;
			transform.localPosition = Vector3.Lerp(start, end, lerpValue);
			if (lerpValue >= 1) {
				particles.Play();
				coinSprite.SetActive(false);
				FunctionTimer.Create(() => Destroy(gameObject), 1f);
			}
		}
	}
}
