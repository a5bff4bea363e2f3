/// <summary>
/// Fixed ids of the game.
/// </summary>
public static class Constant
{
	public static class PolitivMap
	{
		/// <summary>政治マップのID</summary>
		public static class Id
		{
			public const int OutPost = 2;
		}
	}
}
