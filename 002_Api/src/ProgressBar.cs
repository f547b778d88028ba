/*
 * Bar that shows a 0–1 progress value as an image fill and an optional rounded percentage.
 * PlayAnimFill replays the fill from zero up to the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

	public Text txtPercent;
	public TweenProg twnProg;
	public Image fill;

	[Range(0f, 1f)]
	private float _progress;
	public float progress {
		get {
			return _progress;
		}
		set {
			_progress = value;
			fill.fillAmount = _progress;

			if (txtPercent != null) {
				// For example, 0.456 becomes "46%".
				txtPercent.text = Mathf.RoundToInt(100f * _progress) + "%";
			}
		}
	}

	void Start () {
	}
	
	void Update () {
	}

	public void PlayAnimFill() {
		if (twnProg != null) {
			twnProg.to = this.progress;
			twnProg.from = 0f;
			twnProg.PlayFromStart();
		}
	}

}
