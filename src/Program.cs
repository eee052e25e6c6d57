namespace ZenleMex
{
	/// <summary>
	/// The main class
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		private static void Main(string[] args)
		{
			// Element definitions must exist before the game is created, since blocks register
			// themselves in the shared list.
			GameElements.DefineElements();
			// The level editor starts the game with the path of the level to test.
			if (args.Length > 0)
				Globals.TestLevelMode = args[0];

			using var game = new MideNia();
			// Stored globally before Run so other code can reach the running game.
			Globals.GameInstance = game;
			game.Run();
		}
	}
}
