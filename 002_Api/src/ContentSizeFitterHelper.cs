using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a one-line Text and sizes its parent (the label's background) to the text's preferred
/// width and its height, plus parentSizeOffset, so the background grows and shrinks with the name.
/// </summary>
public class ContentSizeFitterHelper : MonoBehaviour
{
	public Vector2 parentSizeOffset;

	Text text;
	string calculatedText;

	void LateUpdate()
	{
		if (text == null || text.text != calculatedText) {
			ResetCaculator();
		}
	}

	/// <summary>
	/// Applies the current text and offset at once; callers run it after changing either.
	/// </summary>
	public void ResetCaculator()
	{
		if (text == null) {
			text = GetComponent<Text>();
		}
		calculatedText = text.text;
		RectTransform parentRect = transform.parent.GetComponent<RectTransform>();
		parentRect.sizeDelta = new Vector2(text.preferredWidth, text.rectTransform.rect.height) + parentSizeOffset;
	}
}
