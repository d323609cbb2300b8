// Stands in for the Xbox 360 controller: these machines have no game pad, so this attaches
// a virtual game controller to the SDL 2 that MonoGame's DesktopGL platform runs, in this
// process. MonoGame opens it as a game pad (PlayerIndex.One when no other pad is connected),
// and GamePad.GetState reads it like a real one. Keys the game does not read drive it:
// Space = Start, Q = left shoulder, I/K/J/L = D-pad, W/S/A/D = left stick; tests call Set.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StereoStudio
{
    public class VirtualGamePad : GameComponent
    {
        // The name MonoGame loads; as it is already loaded, this binds to that same instance.
        const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)] static extern uint SDL_WasInit(uint flags);
        [DllImport(Sdl)] static extern int SDL_SetHint(string name, string value);
        [DllImport(Sdl)] static extern IntPtr SDL_GetError();
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // In SDL_CONTROLLER_BUTTON_* order: a virtual game controller maps its button i to that.
        static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };
        static readonly Keys[] ButtonKeys = { Keys.Space, Keys.Q, Keys.I, Keys.K, Keys.J, Keys.L };
        static readonly Buttons[] KeyButtons =
        {
            Buttons.Start, Buttons.LeftShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };
        static readonly Keys[] StickKeys = { Keys.W, Keys.S, Keys.A, Keys.D };

        readonly IntPtr joystick;
        KeyboardState previous;

        // Construct after the Game's constructor, which initialises SDL.
        public VirtualGamePad(Game game)
            : base(game)
        {
            if (SDL_WasInit(0x200) == 0)
                throw new InvalidOperationException("SDL's joystick subsystem is not initialised: create the Game first.");
            // Else SDL drops presses while the window has no keyboard focus (as under Xvfb).
            SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
            // Type 1 = SDL_JOYSTICK_TYPE_GAMECONTROLLER, so SDL gives it a game controller mapping;
            // 6 axes = SDL_CONTROLLER_AXIS_* (left x/y, right x/y, triggers), 15 buttons as above.
            int index = SDL_JoystickAttachVirtual(1, 6, SdlButtons.Length, 0);
            if (index >= 0)
                joystick = SDL_JoystickOpen(index);
            if (joystick == IntPtr.Zero)
                throw new InvalidOperationException("Virtual game pad: " + Marshal.PtrToStringUTF8(SDL_GetError()));
        }

        // Seen by GamePad.GetState from the next frame on (after MonoGame's next SDL event poll).
        public void Set(Buttons button, bool pressed)
        {
            int index = Array.IndexOf(SdlButtons, button);
            if (index < 0)
                throw new ArgumentException("Not a button of the virtual game pad: " + button);
            SDL_JoystickSetVirtualButton(joystick, index, (byte)(pressed ? 1 : 0));
        }

        // XNA convention: X right, Y up, each -1..1 (GetState applies its dead zone on reading).
        public void SetLeftStick(Vector2 value)
        {
            SetStick(0, value);
        }

        public void SetRightStick(Vector2 value)
        {
            SetStick(2, value);
        }

        void SetStick(int axis, Vector2 value)
        {
            SDL_JoystickSetVirtualAxis(joystick, axis, ToSdlAxis(value.X));
            SDL_JoystickSetVirtualAxis(joystick, axis + 1, ToSdlAxis(-value.Y));
        }

        static short ToSdlAxis(float value)
        {
            value = MathHelper.Clamp(value, -1f, 1f);
            return (short)(value < 0 ? value * 32768f : value * 32767f);
        }

        // Keys act only when they change, so what a test set stays until a key says otherwise.
        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int i = 0; i < ButtonKeys.Length; i++)
            {
                if (keys.IsKeyDown(ButtonKeys[i]) != previous.IsKeyDown(ButtonKeys[i]))
                    Set(KeyButtons[i], keys.IsKeyDown(ButtonKeys[i]));
            }
            bool stickChanged = false;
            foreach (Keys key in StickKeys)
                stickChanged |= keys.IsKeyDown(key) != previous.IsKeyDown(key);
            if (stickChanged)
            {
                SetLeftStick(new Vector2((keys.IsKeyDown(Keys.D) ? 1 : 0) - (keys.IsKeyDown(Keys.A) ? 1 : 0),
                    (keys.IsKeyDown(Keys.W) ? 1 : 0) - (keys.IsKeyDown(Keys.S) ? 1 : 0)));
            }
            previous = keys;
            base.Update(gameTime);
        }
    }
}
