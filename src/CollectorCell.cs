/*
 * Initializes the cell as a selectable cell, then applies a highlight to its sprite view.
 */
using UnityEngine.UI;

public class CollectorCell : SelectableCell
{
	public override void Init(CellSettings s)
	{
		base.Init(s);
		SpriteHelpers.Highlight(this.spriteView, 0.4f, 0.5f);
	}
}
