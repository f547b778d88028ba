using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal paging for a ScrollRect whose content children are the pages: lays the pages out in
/// a row one page width apart (the first page's width), jumps or glides the content to a page,
/// and reports the page nearest to the current content position as selectedIndex.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
	public float lerpSpeed = 10f;
	public int selectedIndex;

	ScrollRect scrollRect;
	RectTransform container;
	bool isLerping;
	Vector3 lerpTo;
	float currentLerpSpeed;
	float pageWidth;
	int laidOutCount = -1;

	int pageCount {
		get {
			int count = 0;
			foreach (Transform child in container) {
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
		container = scrollRect.content;
	}

	void Start()
	{
		SetPagePositions();
	}

	// Page i sits at i page widths from the content's origin. Pages are laid out again only when
	// their number changes, so reordering siblings (for drawing order) does not move them.
	void SetPagePositions()
	{
		int count = pageCount;
		if (count == laidOutCount) {
			return;
		}
		laidOutCount = count;
		int i = 0;
		foreach (Transform child in container) {
			if (!child.gameObject.activeSelf) {
				continue;
			}
			if (i == 0) {
				pageWidth = ((RectTransform)child).rect.width;
			}
			child.localPosition = new Vector3(i * pageWidth, 0, 0);
			i++;
		}
	}

	Vector3 PagePosition(int page)
	{
		return new Vector3(-page * pageWidth, container.localPosition.y, container.localPosition.z);
	}

	public void SetPage(int page)
	{
		SetPagePositions();
		page = Mathf.Clamp(page, 0, Mathf.Max(pageCount - 1, 0));
		isLerping = false;
		selectedIndex = page;
		container.localPosition = PagePosition(page);
	}

	/// <summary>
	/// A speed of zero or less uses lerpSpeed.
	/// </summary>
	public void LerpToPage(int page, float speed = 0)
	{
		SetPagePositions();
		page = Mathf.Clamp(page, 0, Mathf.Max(pageCount - 1, 0));
		lerpTo = PagePosition(page);
		currentLerpSpeed = speed > 0 ? speed : lerpSpeed;
		selectedIndex = page;
		isLerping = true;
	}

	void Update()
	{
		if (isLerping) {
			Vector3 position = Vector3.Lerp(container.localPosition, lerpTo, currentLerpSpeed * Time.deltaTime);
			if (Mathf.Abs(position.x - lerpTo.x) < 1f) {
				position = lerpTo;
				isLerping = false;
			}
			container.localPosition = position;
		} else if (pageCount > 1 && pageWidth > 0) {
			// A swipe moves the content without a call here, so the nearest page is read back.
			selectedIndex = Mathf.Clamp(Mathf.RoundToInt(-container.localPosition.x / pageWidth), 0, pageCount - 1);
		}
	}
}
