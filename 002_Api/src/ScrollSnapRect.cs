using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal paging for a ScrollRect whose content children are the pages: jumps or glides to a
/// page and reports the page nearest to the current scroll position as selectedIndex.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
	public float lerpSpeed = 10f;
	public int selectedIndex;

	ScrollRect scrollRect;
	bool isLerping;
	float targetPosition;
	float currentLerpSpeed;

	int pageCount {
		get {
			int count = 0;
			foreach (Transform child in scrollRect.content) {
				if (child.gameObject.activeSelf) {
					count++;
				}
			}
			return count;
		}
	}

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
	}

	float PagePosition(int page)
	{
		// Page 0 is at the left end (0) and the last page at the right end (1).
		return pageCount > 1 ? (float)page / (pageCount - 1) : 0f;
	}

	public void SetPage(int page)
	{
		page = Mathf.Clamp(page, 0, Mathf.Max(pageCount - 1, 0));
		isLerping = false;
		selectedIndex = page;
		scrollRect.horizontalNormalizedPosition = PagePosition(page);
	}

	/// <summary>
	/// A speed of zero or less uses lerpSpeed.
	/// </summary>
	public void LerpToPage(int page, float speed = 0)
	{
		page = Mathf.Clamp(page, 0, Mathf.Max(pageCount - 1, 0));
		targetPosition = PagePosition(page);
		currentLerpSpeed = speed > 0 ? speed : lerpSpeed;
		selectedIndex = page;
		isLerping = true;
	}

	void Update()
	{
		if (isLerping) {
			float position = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetPosition, currentLerpSpeed * Time.deltaTime);
			if (Mathf.Abs(position - targetPosition) < 0.001f) {
				position = targetPosition;
				isLerping = false;
			}
			scrollRect.horizontalNormalizedPosition = position;
		} else if (pageCount > 1) {
			// A swipe moves the content without a call here, so the nearest page is read back.
			selectedIndex = Mathf.Clamp(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (pageCount - 1)), 0, pageCount - 1);
		}
	}
}
