/*
 * A ladder cell that shows its base sprite once initialized. When hollowing starts, it also
 * previews that sprite on the progress view.
 */
using System;

public class LadderCell : HollowedCell
{
	public override void Init(CellSettings s)
	{
		base.Init(s);
		spriteView.sprite = SpriteBase.GetSprite(settings.baseSpriteName);
	}

	protected override void OnStartHollowing()
	{
		base.OnStartHollowing();
		cellProgressView.SetPreview(settings.baseSpriteName);
	}

	public override Type GetAssociatedType()
	{
		return typeof(LadderCell);
	}
}
