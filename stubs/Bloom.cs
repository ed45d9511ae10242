// Stand-in for the bloom post-process component (BloomComponent, BloomSettings), whose shaders
// cannot be built here. BeginDraw sends the frame into the component's own render target while it
// is Visible; Draw, after Game1.Draw, puts that target on the back buffer unchanged.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class BloomSettings
    {
        /// <summary>The presets Game1 picks from by index; each entry is its own object.</summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(), new BloomSettings(), new BloomSettings(),
            new BloomSettings(), new BloomSettings(), new BloomSettings(),
        };
    }

    public class BloomComponent : DrawableGameComponent
    {
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }

        SpriteBatch spriteBatch;
        RenderTarget2D sceneRenderTarget;
        bool disposed;

        public BloomSettings Settings { get; set; }
        public IntermediateBuffer ShowBuffer { get; set; }

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>Call at the start of a frame's drawing: what follows lands in the scene target.</summary>
        public void BeginDraw()
        {
            if (!Visible || disposed)
                return;
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            if (sceneRenderTarget == null || sceneRenderTarget.Width != pp.BackBufferWidth || sceneRenderTarget.Height != pp.BackBufferHeight)
            {
                sceneRenderTarget?.Dispose();
                sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                                                       pp.BackBufferFormat, DepthFormat.Depth24Stencil8);
            }
            GraphicsDevice.SetRenderTarget(sceneRenderTarget);
        }

        public override void Draw(GameTime gameTime)
        {
            // A disposed component may stay in Components: it must leave the frame alone.
            if (disposed || sceneRenderTarget == null)
                return;
            GraphicsDevice.SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            spriteBatch.Draw(sceneRenderTarget, GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;
                sceneRenderTarget?.Dispose();
                spriteBatch?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
