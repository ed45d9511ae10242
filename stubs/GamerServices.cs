// Stand-in for the Xbox sign-in and marketplace service (Microsoft.Xna.Framework.GamerServices),
// which MonoGame does not have. The game as run is the trial (unpaid): no start, argument,
// setting, file or environment variable unlocks it; only a test's own call can set full mode.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DragonForce.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>True: this machine has no purchase, so the game runs as the trial.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>There is no system overlay here, so the guide is never showing.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }

    /// <summary>The platform's service pump; here a plain component with nothing to run.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
