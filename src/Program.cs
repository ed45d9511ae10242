#region Using Statements
#endregion

namespace DragonForce
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game when the using block ends releases its graphics device and
            // content once Run returns.
            using (Game1 game = new Game1())
            {
                // Run blocks until the game exits.
                game.Run();
            }
        }
    }
}
