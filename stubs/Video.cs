// Stand-in for video playback (Microsoft.Xna.Framework.Media.Video and VideoPlayer), which
// MonoGame DesktopGL does not implement. In namespace DragonForce so that Game1's names resolve
// here. A Video is the placeholder clip's size and length; the player follows Play, Pause and
// Stop and hands out one blank (black) frame the size of the current video.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace DragonForce
{
    public sealed class Video
    {
        internal GraphicsDevice GraphicsDevice;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public TimeSpan Duration { get; internal set; }
    }

    /// <summary>Reads the placeholder .xnb that stubs/placeholders.py writes: width, height, duration in ms.</summary>
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video
            {
                GraphicsDevice = service.GraphicsDevice,
                Width = input.ReadInt32(),
                Height = input.ReadInt32(),
                Duration = TimeSpan.FromMilliseconds(input.ReadInt32()),
            };
        }
    }

    public sealed class VideoPlayer : IDisposable
    {
        Video video;
        Texture2D frame;

        public MediaState State { get; private set; } = MediaState.Stopped;

        public void Play(Video video)
        {
            this.video = video;
            State = MediaState.Playing;
        }

        public void Pause()
        {
            State = MediaState.Paused;
        }

        public void Stop()
        {
            State = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            if (frame == null || frame.Width != video.Width || frame.Height != video.Height)
            {
                frame?.Dispose();
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                Color[] black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                frame.SetData(black);
            }
            return frame;
        }

        public void Dispose()
        {
            frame?.Dispose();
            frame = null;
        }
    }
}
