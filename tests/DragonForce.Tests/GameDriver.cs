// Test helper: runs the real Game1 (as Program.Main does) on its own thread, in lockstep with the
// test, and plays a virtual controller on it (SDL's virtual joystick, made inside this process).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DragonForce;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DragonForce.Tests
{
    public sealed class GameDriver : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor, product, padding;
            public uint buttonMask, axisMask;
            public IntPtr name, userdata, update, setPlayerIndex, rumble, rumbleTriggers, setLed, sendEffect;
        }

        delegate int RumbleCallback(IntPtr userdata, ushort low, ushort high);
        static readonly RumbleCallback rumbleCallback = (userdata, low, high) => { PeakRumble = Math.Max(PeakRumble, Math.Max(low, high)); return 0; };

        /// <summary>The strongest motor strength the game has sent to the controller (0 to 65535).</summary>
        public static int PeakRumble;

        static readonly Buttons[] sdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };

        // MonoGame takes the first thread that uses it as its UI thread for good, so every game
        // in this process runs on this one thread.
        static readonly BlockingCollection<Action> gameThread = new BlockingCollection<Action>();

        static GameDriver()
        {
            new Thread(() => { foreach (Action run in gameThread.GetConsumingEnumerable()) run(); }) { IsBackground = true }.Start();
            // SDL_Quit may unload the GL libraries between games; keeping them loaded lets the
            // next game in this process create its context.
            foreach (string lib in new[] { "libGL.so.1", "libEGL.so.1", "libGLX.so.0" })
                NativeLibrary.TryLoad(lib, out _);
        }

        readonly SemaphoreSlim go = new SemaphoreSlim(0), paused = new SemaphoreSlim(0);
        IntPtr joystick;
        int framesLeft;
        bool drawing;
        Action onDraw;
        Exception failure;

        public Game1 Game { get; private set; }
        public string SaveFolder { get; private set; }
        public bool Exited { get; private set; }

        /// <summary>Starts the game; fullMode plays as a purchased game, and saves go to a fresh folder.</summary>
        public GameDriver(bool fullMode = false)
        {
            Guide.IsTrialMode = !fullMode;
            SaveFolder = Path.Combine(Path.GetTempPath(), "dragonforce-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            gameThread.Add(Run);
            Wait();
            // Run's first Update comes before the loop; from here on each pause is inside a frame
            // whose Draw follows.
            Frames(1);
        }

        void Run()
        {
            try
            {
                using (Game1 game = new Game1())
                {
                    Game = game;
                    game.IsFixedTimeStep = false;
                    // Xvfb has no display modes to switch to: a full-screen window there is never
                    // presented nor read back, so tests run the game in a window of the same size.
                    Field<GraphicsDeviceManager>("graphics").IsFullScreen = false;
                    VirtualJoystickDesc desc = new VirtualJoystickDesc
                    {
                        version = 1, type = 1, naxes = 6, nbuttons = 15,
                        rumble = Marshal.GetFunctionPointerForDelegate(rumbleCallback),
                    };
                    joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref desc));
                    PeakRumble = 0;
                    game.Components.Add(new Stepper(this));
                    game.Run();
                }
            }
            catch (Exception e)
            {
                failure = e;
            }
            finally
            {
                Exited = true;
                // MonoGame keeps the finished game's GL context for disposal by the next device.
                FieldInfo contexts = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
                ((IList)contexts?.GetValue(null))?.Clear();
                paused.Release();
            }
        }

        /// <summary>Pauses the game after each Update until the test asks for more frames.</summary>
        sealed class Stepper : DrawableGameComponent
        {
            readonly GameDriver driver;

            public Stepper(GameDriver driver)
                : base(driver.Game)
            {
                this.driver = driver;
                UpdateOrder = int.MaxValue;
                DrawOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                if (--driver.framesLeft > 0)
                {
                    if (!driver.drawing)
                        Game.SuppressDraw();
                    return;
                }
                driver.paused.Release();
                driver.go.Wait();
                if (driver.framesLeft < 0)
                    Game.Exit();
                if (!driver.drawing)
                    Game.SuppressDraw();
            }

            public override void Draw(GameTime gameTime)
            {
                driver.onDraw?.Invoke();
                driver.onDraw = null;
            }
        }

        void Wait()
        {
            paused.Wait();
            if (failure != null)
                throw new Exception("the game failed", failure);
        }

        /// <summary>
        /// Runs n more frames (Update and the Draw before it) and pauses after the last Update;
        /// draw: false skips their drawing, which no game rule reads, to save time.
        /// </summary>
        public void Frames(int n, bool draw = true)
        {
            if (Exited)
                throw new InvalidOperationException("the game has exited", failure);
            framesLeft = n;
            drawing = draw;
            go.Release();
            Wait();
        }

        /// <summary>Runs frames until the condition holds; fails after max frames.</summary>
        public void Until(Func<bool> condition, int max = 3000)
        {
            for (int i = 0; i < max && !Exited; i++)
            {
                if (condition())
                    return;
                Frames(1, draw: false);
            }
            if (!condition())
                throw new TimeoutException("condition not reached in " + max + " frames");
        }

        /// <summary>Waits (the game paused) for work the game runs on other threads, such as saving.</summary>
        public void WaitFor(Func<bool> condition)
        {
            if (!SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20)))
                throw new TimeoutException("condition not reached in 20 s");
        }

        public void Hold(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, Array.IndexOf(sdlButtons, button), (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        /// <summary>Presses and releases a button, a few frames each.</summary>
        public void Press(Buttons button)
        {
            Hold(button, true);
            Frames(3);
            Hold(button, false);
            Frames(3);
        }

        /// <summary>Axes: 0/1 left stick X/Y, 2/3 right stick X/Y (XNA's sign: up is +1), 4/5 triggers (0 to 1).</summary>
        public void Axis(int axis, float value)
        {
            short raw = axis >= 4 ? (short)(-32768 + value * 65535) : (short)((axis % 2 == 1 ? -value : value) * 32767);
            SDL_JoystickSetVirtualAxis(joystick, axis, raw);
            SDL_JoystickUpdate();
        }

        /// <summary>The back buffer after the next frame's Draw (bloom included).</summary>
        public Color[] Screenshot()
        {
            Color[] pixels = null;
            onDraw = () =>
            {
                PresentationParameters pp = Game.GraphicsDevice.PresentationParameters;
                pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                Game.GraphicsDevice.GetBackBufferData(pixels);
            };
            Frames(1);
            return pixels;
        }

        /// <summary>How many pixels of the next frame in the area are not black.</summary>
        public int LitPixels(Rectangle area)
        {
            Color[] pixels = Screenshot();
            int width = Game.GraphicsDevice.PresentationParameters.BackBufferWidth, lit = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (pixels[y * width + x].R + pixels[y * width + x].G + pixels[y * width + x].B > 0)
                        lit++;
            return lit;
        }

        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>One of Game1's own fields.</summary>
        public T Field<T>(string name)
        {
            return (T)typeof(Game1).GetField(name, Private).GetValue(Game);
        }

        public void SetField(string name, object value)
        {
            typeof(Game1).GetField(name, Private).SetValue(Game, value);
        }

        /// <summary>Calls one of Game1's own methods.</summary>
        public object Call(string name, params object[] args)
        {
            return typeof(Game1).GetMethod(name, Private | BindingFlags.Public).Invoke(Game, args);
        }

        public Gameplay Gameplay
        {
            get { return Field<Gameplay>("gameplay"); }
        }

        public Player Player
        {
            get { return Field<Player>("player"); }
        }

        public void Dispose()
        {
            if (!Exited)
            {
                framesLeft = -1;
                go.Release();
                paused.Wait();
            }
            Guide.IsTrialMode = true;
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }

        // Ways through the game, each by the controller as a player would go.

        /// <summary>From the press-start screen: Start, then the main menu.</summary>
        public void ToMainMenu()
        {
            Gameplay.gameState = "Frontend";
            Frames(1);
            Press(Buttons.Start);
        }

        /// <summary>Main menu, New Game, the warning's New Game, then A on the Controls screen: "Upgrade".</summary>
        public void NewGame()
        {
            ToMainMenu();
            Press(Buttons.A);
            Press(Buttons.A);
            Press(Buttons.A);
        }

        /// <summary>A on the Upgrade screen (at the given level), then waits for the briefing.</summary>
        public void Upgrade(int level)
        {
            Gameplay.level = level;
            Press(Buttons.A);
            Until(() => Gameplay.gameState == "Mission", 300);
        }

        /// <summary>A new game played from the given level: Upgrade, briefing, then A starts the mission.</summary>
        public void StartMission(int level)
        {
            NewGame();
            Upgrade(level);
            Press(Buttons.A);
        }

        public Vector3 PlayerPosition
        {
            get { return Field<Camera>("camera").desiredTarget; }
        }

        public void PlacePlayer(Vector3 position)
        {
            SetField("playerWorld", Matrix.CreateTranslation(position));
            Frames(1);
        }

        public List<Tower> Towers
        {
            get { return Field<List<Tower>>("myTowerList"); }
        }

        public List<Archer> Archers
        {
            get { return Field<List<Archer>>("myArcherList"); }
        }

        public List<Mage> Mages
        {
            get { return Field<List<Mage>>("myMageList"); }
        }
    }
}
