/*
 * A walkable cell that, once initialized, attaches a sprite renderer drawn in the "Basement"
 * sorting layer, plus shadow and lamp objects. GetSprite exposes the sprite currently shown.
 */
using UnityEngine;

public class VisibleCell : WalkableCell
{
	protected SpriteRenderer spriteView;
	protected GameObject lamp;
	protected GameObject shadow;

	public override void Init(CellSettings s)
	{
		base.Init(s);
		spriteView = GameobjectHelpers.AttachGameObject(this.gameObject, "visibleCell").GetComponent<SpriteRenderer>();
		spriteView.sortingLayerName = "Basement";
		shadow = GameobjectHelpers.AttachGameObject(this.gameObject, "roomShadow1");
		lamp = GameobjectHelpers.AttachGameObject(this.gameObject, "roomLamp1");
	}

	public Sprite GetSprite()
	{
		return spriteView.sprite;
	}
}
