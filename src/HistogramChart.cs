/*
 * Draws a bar chart of integers inside this RectTransform. Setup replaces earlier bars with one
 * instantiated image per value. Every bar has the same width, and bars are placed left to right.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HistogramChart : BaseChart {
	[SerializeField]
	private Image histogramPart;

	private float width;
	private float height;

	private RectTransform rectTransform;

	public void Setup(List<int> values, Color positiveColor, Color negativeColor) {
		rectTransform = GetComponent<RectTransform>();
		width = rectTransform.rect.width;
		height = rectTransform.rect.height;
		// An empty list changes nothing, so any earlier bars stay on screen.
		if (values.Count > 0) {
			if (this.parts != null) {
				Clear();
			}

			parts = new Image[values.Count];

			var min = values.Min();
			var max = values.Max();
			bool negative = min < 0;
			// The scale is the largest absolute value. When any value is negative, each direction
			// gets half the height. Example: values {2, -4, 1} with height 100 give maxValue 4 and
			// h 50. The bars are then 25, 50 and 12.5 tall.
			float maxValue = Mathf.Abs(max) > Mathf.Abs(min) ? max : Mathf.Abs(min);
			float w = width / values.Count;
			float h = negative ? height / 2 : height;
			var size = Vector2.zero;
			for (int i = 0; i < values.Count; ++i) {
				Image imageItem = Instantiate(histogramPart);
				imageItem.transform.SetParent(transform, false);

				// Positive bars pivot at their bottom and grow up. Zero and negative bars pivot at
				// their top and grow down.
				imageItem.rectTransform.pivot = new Vector2(0, values[i] > 0 ? 0 : 1);
				// With no negative values, bars start half the height lower. Otherwise they start
				// at y 0.
				imageItem.rectTransform.anchoredPosition = size + new Vector2(0, negative ? 0 : -height/2);
				imageItem.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, w);
				// maxValue is 0 only when every value is 0. In that case bars get zero height
				// instead of dividing by zero.
				imageItem.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxValue > 0 ? (Mathf.Abs(values[i] / maxValue) * h) : 0f);
				size.x += w;

				// Zero values take the negative color.
				imageItem.color = values[i] > 0 ? positiveColor : negativeColor;

				this.parts[i] = imageItem;
			}

		}
	}
}
