/*
 * Shows the autosave warning image and, once the player presses select, runs a per-frame state
 * machine held in mState. The steps make sure the active player is signed in, have them pick a
 * storage device, briefly open the container to confirm it works, show a memory-check popup,
 * initialise the progress tracker and then load the main menu. HandleInput only moves state 0 to
 * 1; Update moves every other state, and the message box callbacks rewind or skip states when the
 * player backs out. The DashBoard singleton does all Guide and storage work, so its device state
 * has to agree with the steps here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Framework;
using BRABEDOR;

namespace BRABEDOR.Screens
{
    class WarningScreen : GameScreen
    {
        /// <summary>
        /// Step of the flow; 0 idles until input. Values with no case (9 to 99, 101 to 199, above
        /// 200) fall to default and count up one per frame, so after case 8 the memory popup stays
        /// up for 91 frames before case 100 runs.
        /// </summary>
        private int mState;
        private Texture2D mWarningImage;
        private Texture2D mAButton;
        private SpriteFont mSpriteFont;
        private MessageBoxScreen memoryCheckNotice;
        private string mOkString = "Ok";
        private Vector2 mAButtonPos = new Vector2(640, 595);
        private Vector2 mOkStrPos = new Vector2(690, 600);

        public WarningScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            Camera.Instance.Init();
            IsPopup = false;
        }

        public override void LoadGraphicsContent()
        {
            mSpriteFont = ScreenManager.Content.Load<SpriteFont>("./font/bell");
            mWarningImage = ScreenManager.Content.Load<Texture2D>("./texture/autosave_screen");
            mAButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/A-button");
            base.LoadGraphicsContent();
        }

        public override void HandleInput(InputState input)
        {
            // Input is ignored during the fade-in and while another screen has focus.
            if (!IsFinishedTransitioning) return;
            if (input.MenuSelect)
            {
                if (mState == 0)
                {
                    mState++;
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            switch (mState)
            {
                case 1:
                    // first to check for signed in user
                    if (Framework.DashBoard.Instance.SignedIn())
                    {
                        // An already signed-in player skips the sign-in steps 2 to 4.
                        mState = 5;
                    }
                    else
                    {
                        Framework.DashBoard.Instance.ShowSignIn();
                        mState++;
                    }
                    break;
                // ShowSignIn opens the Guide asynchronously, so state 3 must not test
                // IsGuideVisible until the Guide has appeared, or it would read it as closed and
                // report a back-out.
                case 2:
                    // wait for sign in guide to show
                    if (Framework.DashBoard.Instance.IsGuideVisible)
                    {
                        mState++;                                                
                    }
                    break;
                case 3:
                    // wait for the guide to finish
                    if (Framework.DashBoard.Instance.SignedIn())
                    {
                        mState++;
                    }
                    else
                    {
                        if(!Framework.DashBoard.Instance.IsGuideVisible) 
                        {
                            //player backed out of the sign in guide
                            MessageBoxScreen message = new MessageBoxScreen("You need to sign in to play.", MessageBoxType.OK);
                            message.Accepted += SignInMessageBoxAccepted;
                            ScreenManager.AddScreen(message);
                            // Idles while the message box is up; accepting it increments to 1,
                            // which retries sign-in.
                            mState = 0;
                        }
                    }
                    break;
                // Reached after sign-in or after declining to go on without saving; waits for the
                // Guide to close before the selector is shown.
                case 4:
                    if (!Framework.DashBoard.Instance.IsGuideVisible)
                    {
                        mState++;
                    }
                    break;
                case 5:
                    // Ask user to select a device
                    Framework.DashBoard.Instance.ShowStorageDeviceSelector();
                    // A second pass here only reopens the selector because
                    // CheckStorageDeviceCancelled has put DashBoard back into NO_DEVICE.
                    mState++;
                    break;
                case 6:
                    // wait until its finished
                    if (Framework.DashBoard.Instance.OpenContainer())
                    {
                        // The container is opened only to prove the device works; closing it at
                        // once brings DashBoard's access count back to zero so the container is
                        // disposed.
                        Framework.DashBoard.Instance.CloseContainer();
                        mState++;
                    }
                    else if (Framework.DashBoard.Instance.CheckStorageDeviceCancelled())
                    {
                        //Player backed out of device selection screen without selecting a device
                        MessageBoxScreen message = new MessageBoxScreen("Do you want to proceed without saving?");
                        // CheckStorageDeviceCancelled resets DashBoard to NO_DEVICE, so it returns
                        // true once per cancel and one message box is added. Accepting moves to 7
                        // and carries on without a device.
                        message.Accepted += MemoryCancelledMessageBoxAccepted;
                        message.Cancelled += MemoryCancelledMessageBoxCancelled;
                        ScreenManager.AddScreen(message);
                    }
                    break;
                case 7:
                    // Wait for the storage selector to close
                    if (!Framework.DashBoard.Instance.IsGuideVisible)
                    {
                        mState++;
                    }
                    break;
                case 8:
                    memoryCheckNotice = new MessageBoxScreen("Checking memory. Please wait...", MessageBoxType.POPUP);
                    ScreenManager.Instance.AddScreen(memoryCheckNotice);
                    mState++;
                    break;
                case 100:
                    //only proceed once the memory check is done
                    DashBoard.Instance.OpenContainer();
                    // Progress data is loaded while the container is held open, then the notice
                    // fades out through ExitScreen rather than vanishing.
                    BRABEDOR.Framework.ProgressTracker.Instance.Init();
                    DashBoard.Instance.CloseContainer();
                    memoryCheckNotice.ExitScreen();
                    mState++;
                    break;

                case 200:
                    // LoadMainMenuScreen is passed as the factory for the next screen.
                    LoadingScreen.Load(this.LoadMainMenuScreen, true, false, false, "");                
                    mState++;
                    break;
                case 0:
                    break;
                default:
                    mState++;
                    break;

            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // The label, image and button all use TransitionAlpha so they fade with the screen.
            Color color = new Color(0, 0, 0, (int)(TransitionAlpha));
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.Draw(mWarningImage, Vector2.Zero, Utility.WhiteAlpha(TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(mAButton, mAButtonPos, null, Utility.WhiteAlpha(TransitionAlpha), 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mOkString, mOkStrPos, color);     
            ScreenManager.SpriteBatch.End();
        }

        private GameScreen LoadMainMenuScreen()
        {
            Sound.Instance.StopAll(AudioStopOptions.AsAuthored);
            return new MainMenuScreen(MainMenuState.SHOWTIME_LOGO_STATE);
        }

        private void SignInMessageBoxAccepted(object sender, EventArgs e)
        {
            mState++;
        }

        private void MemoryCancelledMessageBoxAccepted(object sender, EventArgs e)
        {
            mState++;
        }

        private void MemoryCancelledMessageBoxCancelled(object sender, EventArgs e)
        {
            // Going back to 4 waits for the Guide to close and then shows the selector again at 5.
            mState = 4;
        }
    }
}
