using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Single shared front end to the Guide for sign-in, storage device selection, container file
    /// paths and the on-screen keyboard. Get it through Instance, because the constructor is
    /// private.
    /// </summary>
    public class DashBoard
    {
        //private var    
        private bool mInit;
        private bool mWaitingForInput;
        private bool mNewInput;
        private string mLastInput;
        private StorageContainer mContainer;
        private int mContainerAccesses;
        private InputState mInput;
        private StorageDevice mStorageDevice;
        /// <summary>
        /// Progress of storage setup. The device selector can only be shown from NO_DEVICE.
        /// </summary>
        private enum ContainerDeviceState
        {
            NO_DEVICE = 0,
            OPENED_GUIDE,
            CLOSED_GUIDE,
            CONTAINER_OPENED,
            CONTAINER_CLOSED,
            DEVICE_DISCONNECTED
        }
        private PlayerIndex mStoragePlayerIndex;
        private ContainerDeviceState mContainerDeviceState;
        
        private static DashBoard mInstance = null;
        /// <summary>
        /// Guards mContainerAccesses and mContainer so that an open and a close on different
        /// threads cannot interleave the count.
        /// </summary>
        private static Mutex mMutex = new Mutex();
        private static Boolean mStorageDisconnectedWarningDisplayed = false;

        /// <summary>
        /// Singleton.
        /// </summary>
        public static DashBoard Instance
        {
            get
            {
                if (mInstance == null) mInstance = new DashBoard();
                return mInstance;
            }
        }

        private DashBoard()
        {

        }

        /// <summary>
        /// Returns true if the dash board is currently waiting for user input.
        /// </summary>
        public bool WaitingForInput
        {
            get
            {
                return mWaitingForInput;
            }
        }

        /// <summary>
        /// Returns true if the Dash Board has finished
        /// performing an input, i.e. reading text from the 
        /// user.
        /// </summary>
        public bool NewInput
        {
            get
            {
                return mNewInput;
            }
        }

        /// <summary>
        /// Read and convert from UTF-16 to ASCII.
        /// </summary>
        public string LastInput
        {
            get
            {
                // Reading the text clears NewInput, so each keyboard result is reported as new
                // only once.
                if (mNewInput) mNewInput = false;

                // The ASCII encoding replaces every character outside 0-127 with '?', so "Café"
                // comes back as "Caf?".
                Encoding ascii = Encoding.ASCII;
                Encoding unicode = Encoding.Unicode;
                byte[] unicodeBytes = unicode.GetBytes(mLastInput);
                byte[] asciiBytes = Encoding.Convert(unicode,
                    ascii, unicodeBytes);
                char[] asciiChars = new char[ascii.GetCharCount(
                    asciiBytes, 0, asciiBytes.Length)];
                ascii.GetChars(asciiBytes, 0, asciiBytes.Length,
                    asciiChars, 0);
                return new string(asciiChars);
            }
        }
        
        /// <summary>
        /// Returns the directory information if container is
        /// opened first.
        /// </summary>
        public DirectoryInfo ContainerDirInfo
        {
            get
            {
                if (mContainer == null)
                {
                    throw new Exception("mContainer is null. Open container first");
                }
                return new DirectoryInfo(mContainer.Path);
            }
        }

        /// <summary>
        /// Show if the guide gui is open 
        /// </summary>
        public bool IsGuideVisible
        {
            get { return Guide.IsVisible; }
        }

        /// <summary>
        /// Check if the storage device is disconnected
        /// </summary>
        public bool CheckContainerDisconnected
        {
            get
            {
                // DEVICE_DISCONNECTED latches as soon as the device reports it is gone. It stays
                // set until a later OpenContainer succeeds on a connected device.
                if (mStorageDevice != null && mContainerDeviceState != ContainerDeviceState.DEVICE_DISCONNECTED &&
                    mStorageDevice.IsConnected == false)
                {
                    mContainerDeviceState = ContainerDeviceState.DEVICE_DISCONNECTED;
                }
                return mContainerDeviceState == ContainerDeviceState.DEVICE_DISCONNECTED;
            }
        }

        /// <summary>
        /// Can't save into the storage device
        /// </summary>
        public bool CheckContainerInvalid
        {
            get
            {
                return mStorageDevice == null;
            }
        }

        public bool StorageDisconnectedWarningDisplayed
        {
            get { return DashBoard.mStorageDisconnectedWarningDisplayed; }
            set { DashBoard.mStorageDisconnectedWarningDisplayed = value; }
        }

        /// <summary>
        /// Check if the storage device has atleast some free memory
        /// </summary>
        public bool CheckContainerHasFreeMemory
        {
            get
            {
                // FreeSpace is in bytes, so this needs more than 500000 bytes, about 488 KB. It is
                // false when no device was chosen.
                return (mStorageDevice != null && mStorageDevice.FreeSpace > 500000);
            }
        }

        /// <summary>
        /// Initialise the Game Components
        /// </summary>
        /// <param name="game"></param>
        public void Init(Game game, InputState input)
        {
            // The guard stops a second call from adding a second GamerServicesComponent. The Guide
            // and Gamer calls in this class depend on that component.
            if (!mInit)
            {
                game.Components.Add(new GamerServicesComponent(game));
                mInput = input;
                mInit = true;
            }
        }

        /// <summary>
        /// Prompts the user to select a storage device
        /// </summary>
        public void ShowStorageDeviceSelector()
        {
            // Only runs from NO_DEVICE, so calling this every frame opens the selector once. The
            // state moves on before the selector opens, so a callback that fires at once still
            // leaves CLOSED_GUIDE.
            if (mStorageDevice == null && mContainerDeviceState == ContainerDeviceState.NO_DEVICE)
            {
                mContainerDeviceState = ContainerDeviceState.OPENED_GUIDE;
                Guide.BeginShowStorageDeviceSelector(
                    mInput.ActivePlayer, GetDevice, null);
                // This player's gamertag later prefixes every save path, even if the active player
                // changes.
                mStoragePlayerIndex = mInput.ActivePlayer;
            }
        }

        /// <summary>
        /// Check if the storage selector was cancelled. True if it did get cancelled
        /// </summary>
        /// <returns>if the storage device gui was cancelled</returns>
        public bool CheckStorageDeviceCancelled()
        {
            // True whenever the selector has closed, whether or not a device was picked. Callers
            // must try OpenContainer first and treat this as a cancel only when that fails.
            // Resetting to NO_DEVICE lets the selector be shown again.
            if (mContainerDeviceState == ContainerDeviceState.CLOSED_GUIDE && !Guide.IsVisible)
            {
                mContainerDeviceState = ContainerDeviceState.NO_DEVICE;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Open a container. Return false if cannot open container
        /// </summary>
        public bool OpenContainer()
        {
            if (mStorageDevice != null)
            {
                if (mStorageDevice.IsConnected)
                {
                    mMutex.WaitOne();
                    // Reference count: only the first open creates the container, and later opens
                    // share it. Every OpenContainer that returns true needs exactly one
                    // CloseContainer.
                    if (mContainerAccesses == 0)
                    {
                        mContainer = mStorageDevice.OpenContainer("Showtime");
                        mContainerDeviceState = ContainerDeviceState.CONTAINER_OPENED;
                    }
                    mContainerAccesses++;
                    mMutex.ReleaseMutex();
                    return true;
                }
                else
                {
                    // Returns false without changing the count, so no CloseContainer is owed for
                    // this call.
                    mContainerDeviceState = ContainerDeviceState.DEVICE_DISCONNECTED;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Get the path for a container file that corresponds to a signed in gamer
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <returns>Full filepath</returns>
        private string ContainerFilePath(string filename)
        {
            // Paths can only be built while a container is open. After the last CloseContainer the
            // state is CONTAINER_CLOSED and this throws.
            if (mContainerDeviceState != ContainerDeviceState.CONTAINER_OPENED)
            {
                throw new Exception("Invalid storage device! Open container first!");
            }

            // When the storage player is signed in, "progress.xml" becomes
            // "<gamertag>_progress.xml". Otherwise the bare name is used, and that file is shared
            // by every profile on the device.
            if (Gamer.SignedInGamers.Count >= 1)
            {
                foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                {
                    if (signedInGamer.PlayerIndex == mStoragePlayerIndex)
                    {
                        return Path.Combine(mContainer.Path, signedInGamer.Gamertag + "_" + filename);
                    }
                }
            }
            
            return Path.Combine(mContainer.Path, filename);
        }

        /// <summary>
        /// Get path for a custom map
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public string CustomMapPath(int level)
        {
            // For level 3 the file name is "umap3.xml" before the gamertag prefix is added.
            return ContainerFilePath("umap" + level + ".xml");
        }

        /// <summary>
        /// Get path for the progress tracker save file
        /// </summary>
        public string ProgressFilePath
        {
            get
            {
                return ContainerFilePath("progress.xml");
            }
        }

        /// <summary>
        /// CLose the container
        /// </summary>
        public void CloseContainer()
        {
            mMutex.WaitOne();

            mContainerAccesses--;
            // The container is disposed only when the last open is released.
            if (mContainerAccesses <= 0)
            {
                if (mContainer != null)
                {
                    mContainer.Dispose();
                    mContainer = null;
                    mContainerAccesses = 0;
                    mContainerDeviceState = ContainerDeviceState.CONTAINER_CLOSED;
                }
            }
            mMutex.ReleaseMutex();
        }

        /// <summary>
        /// Gets the storage device
        /// </summary>
        public void GetDevice(IAsyncResult result)
        {
            // Runs on the Guide callback when the selector closes. The device is null when the
            // player backed out, and CheckContainerInvalid reports that.
            mStorageDevice = Guide.EndShowStorageDeviceSelector(result);
            mContainerDeviceState = ContainerDeviceState.CLOSED_GUIDE;
        }

        /// <summary>
        /// Prompts the user to input text
        /// </summary>
        /// <param name="dialogTitle">title of the dialog</param>
        /// <param name="description">description of the dialog</param>
        /// <param name="defaultText">default text</param>
        public void ShowKeyBoard(string dialogTitle, string description, string defaultText)
        {
            // While the Guide is visible the keyboard cannot be shown, so the request is dropped
            // and can be made again.
            if (!mWaitingForInput && !Guide.IsVisible)
            {

                // Preloading the default means LastInput returns the default text if the player
                // cancels the keyboard.
                mWaitingForInput = true;
                mNewInput = false;
                mLastInput = defaultText;
                Guide.BeginShowKeyboardInput(
                    mInput.ActivePlayer, dialogTitle, description,
                    defaultText, KeyBoardCallBack, this);
            }
        }

        /// <summary>
        /// Checks whether the active player is signed in
        /// </summary>
        public bool SignedIn()
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == mInput.ActivePlayer) return true;
            }
            return false;
        }

        /// <summary>
        /// Prompts the user to sign in
        /// </summary>
        public void ShowSignIn()
        {
            // Shows one sign-in pane and accepts offline profiles as well as LIVE ones.
            Guide.ShowSignIn(1, false);
        }

        /// <summary>
        /// Show the marketplace.
        /// </summary>
        public void ShowMarketPlace()
        {
            Guide.ShowMarketplace(mInput.ActivePlayer);
        }

        /// <summary>
        /// Check if the player can buy the game (signed in)
        /// </summary>
        /// <returns></returns>
        public bool CanPlayerBuyGame()
        {
            SignedInGamer player = null;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == mInput.ActivePlayer)
                {
                    player = gamer;
                    break;
                }
            }

            // If no gamer is signed in at the active player's index, no purchase is possible.
            if (player == null) return false;

            // First, see if the player has logged in to the LIVE service, which
            // is required for purchases
            if (!player.IsSignedInToLive) return false;

            //Check the gamertag's privileges for content
            return player.Privileges.AllowPurchaseContent;
        }

        /// <summary>
        /// Callback from the keyboard
        /// </summary>
        /// <param name="result"></param>
        private void KeyBoardCallBack(IAsyncResult result)
        {
            string lastInput = Guide.EndShowKeyboardInput(result);
            // A null result means the keyboard was cancelled, so the default text set by
            // ShowKeyBoard is kept.
            if (lastInput != null) mLastInput = lastInput;
            mNewInput = true;
            mWaitingForInput = false;
        }
    }
}
