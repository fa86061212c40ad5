/*
 * Draws a horizontal bar split into colored segments, one per ratio. Each segment is placed right
 * after the previous one. Setup replaces any earlier segments. Test1 to Test3 clear the chart and
 * draw fixed samples.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinearChart : BaseChart {
	[SerializeField]
	private Image chartPart;

	private float width;
	private float height;

    public void Setup(float width, float height, float[] ratios, Color[] colors ) {		
		// When the lengths differ, nothing is drawn and the earlier segments stay.
		if (ratios.Length != colors.Length) {
			Debug.LogWarning("Ratios length doesn't correspond to colors length.");
			return;
		}

		if (this.parts != null) {
			Clear();
		}

		parts = new Image[ratios.Length];

		var size = Vector2.zero;
		for (int i = 0; i < ratios.Length; ++i) {
			Image imageItem = Instantiate(chartPart);
			imageItem.transform.SetParent(transform, false);

			imageItem.rectTransform.anchoredPosition = size;
			// Ratios are not normalized. Example: Test3 at width 200 gives widths 100, 40 and 60
			// at x 0, 100 and 140. Ratios that sum above 1 go past the given width.
			imageItem.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * ratios[i]);
			imageItem.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			size.x += width * ratios[i];

			imageItem.color = colors[i];

			this.parts[i] = imageItem;
		}
	}

	public void Test1() {
		this.Clear();

		Setup(200.0f, 15.0f, new float[] { 0.5f, 0.5f }, new Color[] { Color.blue, Color.green });
	}

	public void Test2() {
		this.Clear();

		Setup(100.0f, 15.0f, new float[] { 1.0f }, new Color[] { Color.red });
	}

	public void Test3() {
		this.Clear();

		Setup(200.0f, 15.0f, new float[] { 0.5f, 0.2f, 0.3f }, new Color[] { Color.blue, Color.green, Color.yellow });
	}
}
