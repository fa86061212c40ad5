/// <summary>
/// Objects that can be highlighted and have their highlight removed.
/// </summary>
public interface IHighlightable
{
	void Highlight();
	void Dehighlight();
}
