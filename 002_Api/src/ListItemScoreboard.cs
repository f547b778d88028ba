/*
 * Animates a row's integer from the number in its current text to a new value after a short delay,
 * and skips the tween when the two match.
 */
using UnityEngine;

using LitJson;


public class ListItemScoreboard : ListItem {

	public TweenNumber twnNumber;

	public void TweenNum(int toVal) {
		// txtValue must hold a plain integer, because int.Parse throws otherwise.
		int fromVal = int.Parse(txtValue.text);
		if (fromVal != toVal) {
			twnNumber.from = fromVal;
			twnNumber.to = toVal;
			twnNumber.duration = 0.3f;
			twnNumber.delay = 1.2f;
			twnNumber.PlayFromStart();
		}
	}

}
