using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StereoStudio.Tests
{
    /// <summary>
    /// Runs the game as the stand-in start makes it, one step of the test each frame after the
    /// game has drawn, and exits when the steps are done. Keys come as SDL key events and the pad
    /// is the controller stand-in.
    /// </summary>
    public sealed class Play : DrawableGameComponent
    {
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);

        readonly Queue<Action> steps = new Queue<Action>();
        public readonly StereoStudio Studio;
        public readonly VirtualGamePad Pad;

        public Play() : base(StandInStart.Create())
        {
            Studio = (StereoStudio)Game;
            Pad = Studio.Components.OfType<VirtualGamePad>().Single();
            Studio.Components.Add(this);
            Wait(1); // the whole window is drawn from the second frame on (the stand-in's DisplayRefresh)
        }

        public Play Then(Action step) { steps.Enqueue(step); return this; }

        public Play Wait(int frames)
        {
            for (int i = 0; i < frames; i++)
                Then(() => { });
            return this;
        }

        /// <summary>Down in one frame, up in the next: the game acts on the release.</summary>
        public Play Key(Keys key) { return Hold(key, 0); }

        public Play Button(Buttons button) { return Hold(button, 0); }

        /// <summary>From the start screen to the menu with the pad's Start.</summary>
        public Play ToMenu() { return Button(Buttons.Start).Wait(1); }

        /// <summary>From the start screen through the menu's Start and the controls screen to the models.</summary>
        public Play ToModels() { return ToMenu().Key(Keys.Enter).Key(Keys.Enter); }

        /// <summary>Holds a key for some frames.</summary>
        public Play Hold(Keys key, int frames) { return Then(() => Press(key, true)).Wait(frames).Then(() => Press(key, false)); }

        public Play Hold(Buttons button, int frames) { return Then(() => Pad.Set(button, true)).Wait(frames).Then(() => Pad.Set(button, false)); }

        /// <summary>Runs the game; false when it exited before its steps were done.</summary>
        public bool Run()
        {
            try { Studio.Run(); }
            finally
            {
                Guide.IsTrialMode = true;
                Gamer.SignedIn.Clear();
                // Disposing a game closes MonoGame's sound device for good while its sound system
                // counts as started, and its pool of played sounds keeps the closed device's
                // sources, which the next device hands out again. So the device stays open for the
                // tests' next game, as for the program's one game.
                FieldInfo sound = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
                sound.SetValue(null, Enum.ToObject(sound.FieldType, 0));
                Studio.Dispose();
                // MonoGame deletes a disposed game's GL context in the next game's loop, after its
                // display is closed; the tests' next game must not.
                ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
            return steps.Count == 0;
        }

        public override void Draw(GameTime gameTime)
        {
            if (steps.Count > 0)
                steps.Dequeue()();
            else
                Studio.Exit();
        }

        /// <summary>What Draw and Update use: a field of the game, or a field's field ("models.cindex").</summary>
        public T Get<T>(string path)
        {
            object value = Studio;
            foreach (string field in path.Split('.'))
                value = value.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(value);
            return (T)value;
        }

        /// <summary>The centre of what the game drew this frame.</summary>
        public Color Pixel()
        {
            Color[] pixel = new Color[1];
            Point centre = GraphicsDevice.Viewport.Bounds.Center;
            GraphicsDevice.GetBackBufferData(new Rectangle(centre.X, centre.Y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        public void Press(Keys key, bool down)
        {
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(sdlEvent, 0);
            sdlEvent[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(Sym(key)).CopyTo(sdlEvent, 20);
            SDL_PushEvent(sdlEvent);
        }

        static int Sym(Keys key)
        {
            switch (key)
            {
                case Keys.Enter: return 13;
                case Keys.Back: return 8;
                case Keys.Right: return 0x4000004F;
                case Keys.Left: return 0x40000050;
                case Keys.Down: return 0x40000051;
                case Keys.Up: return 0x40000052;
                default: return (int)key + 32; // the letters
            }
        }
    }
}
