#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// An enum which defines the mode
    /// </summary>
    public enum MessageBoxType
    {
        /// <summary>
        /// Indicates that this is a Yes/No Message box
        /// </summary>
        YES_NO,

        /// <summary>
        /// Indicates that this is an OK message box
        /// </summary>
        OK,

        /// <summary>
        /// Indicates that this is a non-blocking popup message
        /// </summary>
        POPUP
    };

    /// <summary>
	/// Delegate to be called when load tasks are complete or fail.
	/// </summary>
	/// <returns>A gameplay screen state.</returns>
    public delegate GameScreen LoadScreen();

    /// <summary>
	/// Possible main screen screen states.
	/// </summary>
	public enum MainMenuState
    {
        /// <summary>
        /// The showtime logo screen state.
        /// </summary>
        SHOWTIME_LOGO_STATE,

        /// <summary>
        /// The main screen state.
        /// </summary>
        MENU_STATE,

        /// <summary>
        /// The story status screen state.
        /// </summary>
        STORY_STATUS_STATE,

        /// <summary>
        /// A screen to select the story levels.
        /// </summary>
        STORY_SELECT_STATE,

        /// <summary>
        /// A screen to select the custom levels.
        /// </summary>
        CUSTOM_SELECT_STATE,

        /// <summary>
        /// A screen to select the MapEditor levels.
        /// </summary>
        MAP_EDITOR_SELECT_STATE
    };

    /// <summary>
    /// pre-determined messages available for cheating in the main menu 
    /// </summary>
    public enum CheatMainMenuEnum
    {
        /// <summary>
        /// reset status
        /// </summary>
        RESETSTATUS,

        /// <summary>
        /// target: Unlocks (Add number of smiles/ all available range of items)
        /// </summary>
        UNLOCKALLSTORY,

        /// <summary>
        /// target: Changes ranking number to 0
        /// </summary>
        RESETRANK,

        /// <summary>
        /// target: Changes ranking number to max
        /// </summary>
        MAXRANK,

        /// <summary>
        /// target: Reverts the items back to original (car, wheel, trail colors)
        /// </summary>
        RESETCARAVAN,

        /// <summary>
        /// target: Changes to the up-graded values (car, wheel, trail colors)
        /// </summary>
        PIMPEDCARAVAN,

        /// <summary>
        /// target: Gives all abilities for the character
        /// </summary>
        GIVEALLENTITY,

        /// <summary>
        /// Shows a notification from the main menu; it takes value 7 because members are numbered
        /// implicitly from zero.
        /// </summary>
        SHOWANOTIFICATION,

        /// <summary>
        /// Last member with no explicit value, so it equals the count of commands before it (8).
        /// Adding a command above it raises this count; adding one below it leaves the count
        /// unchanged.
        /// </summary>
        END
    };

    /// <summary>
    /// pre-determined messages available for single GP cheating
    /// </summary>
    public enum CheatSingleGPEnum
    {
        /// <summary>
        /// Wins the game
        /// </summary>
        WINGAME,

        /// <summary>
        /// Loses the game
        /// </summary>
        LOSEGAME,

        /// <summary>
        /// target: increase health
        /// </summary>
        NINENINENINENINEHEALTH,

        /// <summary>
        /// target: Enable particles
        /// </summary>
        ENABLEPARTICLE,

        /// <summary>
        /// target: Disable particles
        /// </summary>
        DISABLEPARTICLE,

        /// <summary>
        /// target: Unlocks ability
        /// </summary>
        UNLOCK_ABILITY,

        /// <summary>
        /// Equals the count of gameplay commands before it (6), because values are implicit and
        /// start at zero. New commands go above this member to be included in that count.
        /// </summary>
        END
    };

    /// <summary>
    /// States of <b>GameScreen</b>
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// The screen is transitioning on.
        /// </summary>
        TransitionOn,

        /// <summary>
        /// The screen is fully shown, between its on and off transitions.
        /// </summary>
        Active,

        /// <summary>
        /// The screen is transitioning off; it comes after Active in declaration order.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// The screen is hidden.
        /// </summary>
        Hidden,
    }
}
