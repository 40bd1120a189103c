/*
 * Polls up to four gamepads and turns their raw state into menu-style and button queries for the
 * rest of the game. Update must run once per frame: it copies each pad's current state into the
 * last state, then reads fresh state, and every property reads those two arrays. Each property
 * scans pads in index order 0 to 3, answers from the first connected pad that matches, and records
 * that pad as the active player. Menu queries use press edges from IsGamePadButtonPress (pressed
 * now, released last frame), so a held button fires once, while stick tests, raw button tests and
 * trigger tests stay true for as long as they are held.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace BRABEDOR
{
    /// <summary>
    /// This is a Singleton
    /// Fundamental class to handle and store Gamepad contoller state
    /// All buttons are represented are public objects
    /// </summary>
    ///
    public class InputState
    {
        #region Declaration Section

        // NUM_GAMEPADS defines the total number of Gamepads that can be represented
        // inside this system. Here, we assume that a game can never exceed 4 players.
        private const int NUM_GAMEPADS = 4;

        // CurrentGamePadState stores the current state of any up to four
        // Gamepads.
        private GamePadState[] LastGamePadState;
        /// <summary>
        /// Both arrays are indexed by pad number 0 to 3, matching the integer values of
        /// PlayerIndex.One to PlayerIndex.Four, which is what lets the loops cast the index
        /// straight to PlayerIndex. Until the first Update, every slot holds a default
        /// GamePadState.
        /// </summary>
        private GamePadState[] CurrentGamePadState; 

        /// <summary>
        /// Set only when a property finds a matching pad, so it keeps the last matching pad across
        /// frames. Before any match it holds the enum's default, PlayerIndex.One.
        /// </summary>
        private PlayerIndex mActivePlayerIndex;

        /// <summary>
        /// Holds the pad count from the last time NumControllerConnectedEvent reported a change. It
        /// starts at 0, so a first read with no pads connected reports no change.
        /// </summary>
        private int mPreviousNumControllerConnected;
        #endregion

        #region Singleton
        //Instance Counter
        private static int mInstanceCounter = 0;

        // Private constructor prevents anyone else from
        // instantiating
        private InputState()
        {
            // The arrays are sized once here and reused every frame. Update overwrites their
            // elements in place instead of allocating new ones.
            CurrentGamePadState = new GamePadState[NUM_GAMEPADS];
            LastGamePadState = new GamePadState[NUM_GAMEPADS];

            mInstanceCounter++;
        }

        // A static property to access the only possibly instance
        // of the C# Singleton
        private static InputState mInstance;
        /// <summary>
        /// The shared instance is created lazily on first access, so the arrays exist before any
        /// property or Update call can reach them.
        /// </summary>
        public static InputState Instance
        {
            get
            {
                // There is no lock around this check, so the first access is expected to happen on
                // one thread, as the game loop does.
                if (mInstance == null)
                {
                    mInstance = new InputState();
                }

                return mInstance;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Reports the pad behind the most recent successful query. For example, if pad 2 last
        /// returned true from MenuSelect, this is PlayerIndex.Three, even if a later query found
        /// nothing.
        /// </summary>
        public PlayerIndex ActivePlayer
        {
            get { return mActivePlayerIndex; }
        }

        /// <summary>
        /// Returns the number of connected pads only when it differs from the count last reported,
        /// and -1 otherwise. For example, plugging in a second pad gives 2 on the next read and -1
        /// on the reads after it. Because reading updates the stored count, only the first caller
        /// after a change sees the new number.
        /// </summary>
        public int NumControllerConnectedEvent
        {
            get
            {
                //Get the number of Gamepads connected
                int numControllerConnected = 0;
                // Only IsConnected from the current frame is counted, so the result reflects the
                // state read by the last Update.
                for (int controller = 0; controller < NUM_GAMEPADS; controller++)
                {
                    if (CurrentGamePadState[controller].IsConnected == true)
                    {
                        numControllerConnected++;
                    }
                }

                // The stored count changes only here, which makes each read part of the change
                // detection and not a pure query.
                if (mPreviousNumControllerConnected != numControllerConnected)
                {
                    mPreviousNumControllerConnected = numControllerConnected;
                    return numControllerConnected;
                }
                else return -1;
            }
        }

        /// <summary>
        /// True when the D-pad left edge fires on a pad, or when either stick's X value is at or
        /// below -0.6. The stick part has no edge test, so holding a stick left keeps this true
        /// every frame, while the D-pad gives one pulse per press.
        /// </summary>
        public bool MenuLeft
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true) {
                        // The loop stops at the first matching pad, so when pads 0 and 3 both push
                        // left, pad 0 wins and becomes the active player.
                        if (IsGamePadButtonPress(GamePadButton.GP_LEFT, i) ||
                            CurrentGamePadState[i].ThumbSticks.Left.X <= -0.6f ||
                            CurrentGamePadState[i].ThumbSticks.Right.X <= -0.6f)
                        {
                            status = true;
                            // The cast relies on loop indices 0 to 3 matching the values of
                            // PlayerIndex.One to PlayerIndex.Four.
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Mirror of MenuLeft. It uses the D-pad right edge, or a stick X value at or above 0.6. A
        /// stick at 0.59 does not count, which leaves a dead band so small drift does not move the
        /// menu.
        /// </summary>
        public bool MenuRight
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_RIGHT, i) ||
                            CurrentGamePadState[i].ThumbSticks.Left.X >= 0.6f ||
                            CurrentGamePadState[i].ThumbSticks.Right.X >= 0.6f)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Stick Y is positive when pushed up, so up means Y at or above 0.6, together with the
        /// D-pad up edge.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_UP, i) ||
                            CurrentGamePadState[i].ThumbSticks.Left.Y >= 0.6f ||
                            CurrentGamePadState[i].ThumbSticks.Right.Y >= 0.6f)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// True on the D-pad down edge, or when either stick's Y value is at or below -0.6. As with
        /// the other directions, the stick part repeats every frame it is held.
        /// </summary>
        public bool MenuDown
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_DOWN, i) ||
                            CurrentGamePadState[i].ThumbSticks.Left.Y <= -0.6f ||
                            CurrentGamePadState[i].ThumbSticks.Right.Y <= -0.6f)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Select uses only the A press edge, so holding A confirms once and the next confirm needs
        /// a release and a new press.
        /// </summary>
        public bool MenuSelect
        {
            get {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true) {
                        if (IsGamePadButtonPress(GamePadButton.GP_A, i))
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status; }
        }

        /// <summary>
        /// Cancel works like MenuSelect but with the B press edge. Because the raw B property reads
        /// the same button without an edge test, the two can give different answers in the same
        /// frame.
        /// </summary>
        public bool MenuCancel
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_B, i))
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// The Start press edge is true for one frame per press, so a pause toggle driven by it
        /// cannot flip back and forth while Start is held.
        /// </summary>
        public bool MenuStart
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_START,i))
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Uses the Back button press edge, with the same first-pad-wins scan as the other menu
        /// queries.
        /// </summary>
        public bool MenuBack
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (IsGamePadButtonPress(GamePadButton.GP_BACK,i))
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }


        /// <summary>
        /// The raw button queries from here on test only the current state, with no edge detection.
        /// They return true on every frame the button is held, which suits continuous actions and
        /// not menu steps.
        /// </summary>
        public bool X
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.X == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        public bool Y
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.Y == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// A reads the same physical button as MenuSelect. A frame where this is true but
        /// MenuSelect is false means A was already held in the previous frame.
        /// </summary>
        public bool A
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.A == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        public bool B
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.B == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }


        /// <summary>
        /// Reads the left shoulder button directly, so it is true for as long as it is held on any
        /// connected pad.
        /// </summary>
        public bool LB
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.LeftShoulder == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        public bool RB
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.RightShoulder == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Triggers are analog values from 0 to 1. Only values above 0.1 count as pressed, so a
        /// trigger resting at 0.05 reads false.
        /// </summary>
        public bool LT
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        // The comparison is strict, so a reading of exactly 0.1 is still treated
                        // as released.
                        if (CurrentGamePadState[i].Triggers.Left > 0.1f)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        public bool RT
        {
            get
            {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Triggers.Right > 0.1f)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Reports the left stick being clicked down as a button, not the stick's direction, and
        /// repeats on every frame it is held.
        /// </summary>
        public bool LeftThumbStickDown
        {
            get {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.LeftStick == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status; }
        }

        public bool RightThumbStickDown
        {
            get {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].Buttons.RightStick == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return status; }
        }

        /// <summary>
        /// Unlike MenuLeft, this tests the D-pad left state directly, so it stays true while held
        /// and ignores the sticks.
        /// </summary>
        public bool DPadLeft
        {
            get {
                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].DPad.Left == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                       
                    }
                }
                return status;
            }
        }

        public bool DPadRight
        {
            get {

                bool status = false;
                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        
                        if (CurrentGamePadState[i].DPad.Right == ButtonState.Pressed)
                        {
                            status = true;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }

                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Returns the left stick vector of the first connected pad whose stick is off centre, or
        /// Vector2.Zero when none is. Only an exact zero counts as centred, so any small nonzero
        /// reading on a lower-indexed pad takes priority over a pad with a larger deflection.
        /// </summary>
        public Vector2 LeftThumbStick
        {
            get
            {
                Vector2 pos = Vector2.Zero;

                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    // At least one of the gamepads must be active.
                    // K: user attached
                    // V: user inputted state
                    // {K,V : True    , False , False , False }
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        // Moving on either axis qualifies. For example, (0, 0.2) on pad 0 is
                        // returned ahead of (1, 0) on pad 1.
                        if (CurrentGamePadState[i].ThumbSticks.Left.X != 0.0f || CurrentGamePadState[i].ThumbSticks.Left.Y != 0.0f)
                        {
                            pos = CurrentGamePadState[i].ThumbSticks.Left;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return pos;
            }
        }

        /// <summary>
        /// Same selection rule as LeftThumbStick, applied to the right stick. Both share
        /// mActivePlayerIndex, so reading either one can change ActivePlayer.
        /// </summary>
        public Vector2 RightThumbStick
        {
            get
            {
                Vector2 pos = Vector2.Zero;

                for (int i = 0; i < NUM_GAMEPADS; i++)
                {
                    // At least one of the gamepads must be active.
                    // K: user attached
                    // V: user inputted state
                    // {K,V : True    , False , False , False }
                    if (CurrentGamePadState[i].IsConnected == true)
                    {
                        if (CurrentGamePadState[i].ThumbSticks.Right.X != 0.0f || CurrentGamePadState[i].ThumbSticks.Right.Y != 0.0f)
                        {
                            pos = CurrentGamePadState[i].ThumbSticks.Right;
                            mActivePlayerIndex = (PlayerIndex)i;
                            break;
                        }
                    }
                }
                return pos;
            }
        }
        #endregion
        /// <summary>
        /// Must be called once per frame before any query. Calling it twice in one frame makes the
        /// last state equal the current state, so every press edge in IsGamePadButtonPress reads
        /// false. Skipping a frame makes a press persist, so an edge can be seen twice.
        /// </summary>
        public void Update()
        {
            // Move old state into Last State variable
            // Read new state of all active controllers
            for (int i = 0; i < NUM_GAMEPADS; i++)
            {
                // The copy has to happen before the new read, or the previous frame's state would
                // be lost and the press edge could not be found.
                LastGamePadState[i] = CurrentGamePadState[i];
                // All four slots are read every frame, connected or not, so a pad plugged in later
                // shows up without any extra setup.
                CurrentGamePadState[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// I have trimmed the number of button here down because we will need it to work only for our game.
        /// We do not need a configurable solution to start with.
        /// I am taken the 'fixed' route here...
        /// </summary>
        private bool IsGamePadButtonPress(GamePadButton gpButton, int player)
        {
            // At least one of the gamepads must be active.
            // K: user attached
            // V: user inputted state
            // {K,V : True    , False , False , False }
            if (CurrentGamePadState[player].IsConnected == true)
            {
                // Each case returns true only on the frame where the button changes from released
                // to pressed. For example, A released in frame 1 and pressed in frames 2 and 3
                // gives false, true, false. Any value not listed falls out of the switch and
                // returns false.
                switch (gpButton)
                {
                    case GamePadButton.GP_A:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.A == ButtonState.Pressed)
                        {
                            // The previous frame's state is what turns a held button into a single
                            // press. If LastGamePadState were not kept, this would fire on every
                            // held frame.
                            return (LastGamePadState[player].Buttons.A == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_B:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.B == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.B == ButtonState.Released) ? true : false;
                        }
                        else return false;
                    
                    case GamePadButton.GP_BACK:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.Back == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.Back == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_DOWN:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].DPad.Down == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].DPad.Down == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_LEFT:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].DPad.Left == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].DPad.Left == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_LSHOULDER:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.LeftShoulder == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.LeftShoulder == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_LSTICK:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.LeftStick == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.LeftStick == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_RIGHT:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].DPad.Right == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].DPad.Right == ButtonState.Released) ? true : false;
                        }
                        else return false;


                    case GamePadButton.GP_RSHOULDER:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.RightShoulder == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.RightShoulder == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_RSTICK:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.RightStick == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.RightStick == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_START:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.Start == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.Start == ButtonState.Released) ? true : false;
                        }
                        else return false;
                    

                    case GamePadButton.GP_UP:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].DPad.Up == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].DPad.Up == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_X:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.X == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.X == ButtonState.Released) ? true : false;
                        }
                        else return false;

                    case GamePadButton.GP_Y:
                        // IsReleased -> WasPressed -> [Action]
                        if (CurrentGamePadState[player].Buttons.Y == ButtonState.Pressed)
                        {
                            return (LastGamePadState[player].Buttons.Y == ButtonState.Released) ? true : false;
                        }
                        else return false;
                }
            }
            // This is reached for a disconnected pad or an unhandled button value, so callers
            // always get false in those cases and never an error.
            return false;
        }
    }
}
