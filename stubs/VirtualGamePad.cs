// A virtual controller for machines without a gamepad: the game reads only gamepads. It attaches
// an SDL virtual game controller, which MonoGame (DesktopGL) opens as a connected pad, and feeds
// it from the keyboard every frame; tests press its buttons and move its sticks by calls. Real
// pads keep working beside it.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BRABEDOR
{
    /// <summary>
    /// Keys: arrows = D-pad, W/A/S/D = left stick, I/J/K/L = right stick, Space = A,
    /// Backspace = B, X = X, Y = Y, Enter = Start, Tab = Back, Q/E = LB/RB, 1/3 = LT/RT.
    /// What a test pressed and what the keyboard holds add up.
    /// </summary>
    public class VirtualGamePad : GameComponent
    {
        #region SDL

        // SDL's game controller layout: a virtual game controller's buttons and axes follow it.
        private const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
        private const int AXIS_LEFTX = 0;
        private const int AXIS_LEFTY = 1;
        private const int AXIS_RIGHTX = 2;
        private const int AXIS_RIGHTY = 3;
        private const int AXIS_TRIGGERLEFT = 4;
        private const int AXIS_TRIGGERRIGHT = 5;
        private const int NUM_AXES = 6;
        private const int NUM_BUTTONS = 15;

        /// <summary>
        /// XNA button for each SDL button index 0-14 (A, B, X, Y, Back, Guide, Start, sticks,
        /// shoulders, D-pad).
        /// </summary>
        private static readonly Buttons[] mSdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AttachVirtualFn(int type, int naxes, int nbuttons, int nhats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr OpenFn(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetVirtualAxisFn(IntPtr joystick, int axis, short value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetVirtualButtonFn(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UpdateFn();

        private SetVirtualAxisFn mSetAxis;
        private SetVirtualButtonFn mSetButton;
        private UpdateFn mUpdate;
        private IntPtr mJoystick;

        #endregion

        #region Members

        /// <summary>
        /// Keys and the buttons they hold.
        /// </summary>
        private static readonly Keys[] mKeys =
        {
            Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Space, Keys.Back, Keys.X, Keys.Y,
            Keys.Enter, Keys.Tab, Keys.Q, Keys.E, Keys.D1, Keys.D3
        };
        private static readonly Buttons[] mKeyButtons =
        {
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.A, Buttons.B,
            Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.LeftTrigger, Buttons.RightTrigger
        };

        private Buttons mKeyboardButtons;
        private Vector2 mKeyboardLeft;
        private Vector2 mKeyboardRight;
        private Buttons mTestButtons;
        private Vector2 mTestLeft;
        private Vector2 mTestRight;

        #endregion

        /// <summary>
        /// The pad created last.
        /// </summary>
        public static VirtualGamePad Instance { get; private set; }

        public VirtualGamePad(Game game)
            : base(game)
        {
            // Updated before every other component, so a key held or a Press made before a
            // frame's Update is read by the game's input in that same frame.
            UpdateOrder = int.MinValue;
            Instance = this;
        }

        #region Initialization

        /// <summary>
        /// Attaches the virtual controller in the SDL library MonoGame loaded. MonoGame opens it
        /// as a pad at its next event pump (the start of the next frame).
        /// </summary>
        public override void Initialize()
        {
            IntPtr library = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Public | BindingFlags.Static).GetValue(null);

            AttachVirtualFn attach = Load<AttachVirtualFn>(library, "SDL_JoystickAttachVirtual");
            OpenFn open = Load<OpenFn>(library, "SDL_JoystickOpen");
            mSetAxis = Load<SetVirtualAxisFn>(library, "SDL_JoystickSetVirtualAxis");
            mSetButton = Load<SetVirtualButtonFn>(library, "SDL_JoystickSetVirtualButton");
            mUpdate = Load<UpdateFn>(library, "SDL_JoystickUpdate");

            int deviceIndex = attach(SDL_JOYSTICK_TYPE_GAMECONTROLLER, NUM_AXES, NUM_BUTTONS, 0);
            if (deviceIndex < 0) throw new InvalidOperationException("SDL could not attach the virtual gamepad.");
            mJoystick = open(deviceIndex);
            Apply();

            base.Initialize();
        }

        private static T Load<T>(IntPtr library, string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        #endregion

        #region Test calls

        public void Press(Buttons buttons)
        {
            mTestButtons |= buttons;
            Apply();
        }

        public void Release(Buttons buttons)
        {
            mTestButtons &= ~buttons;
            Apply();
        }

        /// <summary>
        /// Up is +Y, as GamePadState reports it.
        /// </summary>
        public void SetLeftStick(Vector2 value)
        {
            mTestLeft = value;
            Apply();
        }

        public void SetRightStick(Vector2 value)
        {
            mTestRight = value;
            Apply();
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();

            mKeyboardButtons = 0;
            for (int i = 0; i < mKeys.Length; i++)
            {
                if (keyboard.IsKeyDown(mKeys[i])) mKeyboardButtons |= mKeyButtons[i];
            }
            mKeyboardLeft = Stick(keyboard, Keys.W, Keys.A, Keys.S, Keys.D);
            mKeyboardRight = Stick(keyboard, Keys.I, Keys.J, Keys.K, Keys.L);
            Apply();

            base.Update(gameTime);
        }

        private static Vector2 Stick(KeyboardState keyboard, Keys up, Keys left, Keys down, Keys right)
        {
            Vector2 stick = Vector2.Zero;
            if (keyboard.IsKeyDown(up)) stick.Y += 1f;
            if (keyboard.IsKeyDown(down)) stick.Y -= 1f;
            if (keyboard.IsKeyDown(left)) stick.X -= 1f;
            if (keyboard.IsKeyDown(right)) stick.X += 1f;
            return stick;
        }

        /// <summary>
        /// Hands keyboard and test state to SDL and has SDL take it in at once, so the next
        /// GamePad.GetState reports it.
        /// </summary>
        private void Apply()
        {
            // Before Initialize there is no controller yet; Initialize applies what was set.
            if (mJoystick == IntPtr.Zero) return;

            Buttons buttons = mKeyboardButtons | mTestButtons;
            for (int i = 0; i < mSdlButtons.Length; i++)
            {
                mSetButton(mJoystick, i, (byte)((buttons & mSdlButtons[i]) != 0 ? 1 : 0));
            }

            Vector2 left = Vector2.Clamp(mKeyboardLeft + mTestLeft, -Vector2.One, Vector2.One);
            Vector2 right = Vector2.Clamp(mKeyboardRight + mTestRight, -Vector2.One, Vector2.One);
            // SDL's Y axes point down.
            mSetAxis(mJoystick, AXIS_LEFTX, ToAxis(left.X));
            mSetAxis(mJoystick, AXIS_LEFTY, ToAxis(-left.Y));
            mSetAxis(mJoystick, AXIS_RIGHTX, ToAxis(right.X));
            mSetAxis(mJoystick, AXIS_RIGHTY, ToAxis(-right.Y));
            mSetAxis(mJoystick, AXIS_TRIGGERLEFT, Trigger((buttons & Buttons.LeftTrigger) != 0));
            mSetAxis(mJoystick, AXIS_TRIGGERRIGHT, Trigger((buttons & Buttons.RightTrigger) != 0));

            mUpdate();
        }

        private static short ToAxis(float value)
        {
            return (short)(value < 0f ? value * 32768f : value * 32767f);
        }

        /// <summary>
        /// A trigger axis runs from -32768 (released) to 32767 (pulled); MonoGame reads 0 to 1.
        /// </summary>
        private static short Trigger(bool pressed)
        {
            return pressed ? short.MaxValue : short.MinValue;
        }

        #endregion
    }
}
