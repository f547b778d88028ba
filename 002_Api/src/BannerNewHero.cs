/*
 * Rotates a banner scroll view every five seconds and keeps a dot marker on the page being shown.
 * ChangeBanner lerps to the next page and wraps from the last page to page 0. Update catches
 * manual swipes, when selectedIndex differs from indexPast. Both call ChangeDotGlow, the only
 * place indexPast changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BannerNewHero : MonoBehaviour
{
	public int indexPast;
	public GameObject[] imageDot;
	public ScrollSnapRect scrollSnapRect;

	void OnEnable()
	{
		// A disabled component keeps its coroutines, so the old chain is stopped before a new one starts.
		StopAllCoroutines ();
		StartCoroutine (ChangeBanner ());
	}

	void Update()
	{
		if (scrollSnapRect.selectedIndex != indexPast && imageDot[indexPast] != null && imageDot[scrollSnapRect.selectedIndex] != null) {
			ChangeDotGlow (indexPast, scrollSnapRect.selectedIndex);
		}
	}

	private IEnumerator ChangeBanner()
	{
		yield return new WaitForSeconds (5);
		if (indexPast + 1 < imageDot.Length) {
			scrollSnapRect.LerpToPage (indexPast + 1, 3);
			ChangeDotGlow (indexPast, indexPast + 1);
		} else {
			scrollSnapRect.LerpToPage (0, 3);
			ChangeDotGlow (indexPast, 0);
		}

		StartCoroutine (ChangeBanner ());
	}

	private void ChangeDotGlow(int indexOld, int indexNew)
	{
		var baseScreenPos = imageDot [indexNew].transform.position;
		// Swaps screen positions and array slots, so the object from indexOld ends up at indexNew,
		// both on screen and in the array.
		imageDot [indexNew].transform.position = imageDot [indexOld].transform.position;
		imageDot [indexOld].transform.position = baseScreenPos;
		var tempGObject = imageDot [indexNew];
		imageDot [indexNew] = imageDot [indexOld];
		imageDot [indexOld] = tempGObject;
		indexPast = indexNew;
	}
}
