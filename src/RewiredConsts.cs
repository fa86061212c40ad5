/// <summary>
/// The Rewired action ids (as Rewired's constant exporter writes them into a game). One constant
/// per action the scripts name; the Rewired stand-in reads the names from here
/// (ReInput.DefineActions), so "D-up" is D_up. TopPanel switches ToLeftBuilding and
/// ToRightBuilding off while it has focus.
/// </summary>
public static class RewiredConsts
{
	public static class Action
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;
		public const int HorizontalMap = 2;
		public const int VerticalMap = 3;
		public const int Submit = 4;
		public const int Cancel = 5;
		public const int Left = 6;
		public const int Right = 7;
		public const int D_up = 8;
		public const int D_down = 9;
		public const int D_right = 10;
		public const int Start = 11;
		public const int Option1 = 12;
		public const int Option2 = 13;
		public const int Next = 14;
		public const int NextCharacter = 15;
		public const int Help = 16;
		public const int PrevCharacter = 17;
		public const int ToLeftBuilding = 24;
		public const int ToRightBuilding = 25;
	}
}
