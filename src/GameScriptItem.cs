using System;

/// <summary>
/// One step of a GameScript (balance data): an action (cmd with param / int_param / pos), then
/// what the script waits for before the next step (wait with wait_param / wait_int). pos is a
/// screen corner for the fairy, made of the POS_* flags.
/// </summary>
[Serializable]
public class GameScriptItem
{
	[NonSerialized] public static int POS_H_LEFT = 1;
	[NonSerialized] public static int POS_H_RIGHT = 2;
	[NonSerialized] public static int POS_V_TOP = 4;
	[NonSerialized] public static int POS_V_BOTTOM = 8;

	// Actions.
	[NonSerialized] public static int CMD_NONE = 0;
	/// <summary>Mascot window: int_param the mascot (-1: none), param the text, header the header.</summary>
	[NonSerialized] public static int CMD_MASKOT = 1;
	/// <summary>Tutorial arrow over the nearest object of id int_param (the shop's when there is none).</summary>
	[NonSerialized] public static int CMD_ARROW_CO = 2;
	/// <summary>Tutorial arrow at the GUI element param.</summary>
	[NonSerialized] public static int CMD_ARROW_GUI = 3;
	[NonSerialized] public static int CMD_HIDE_ARROWS = 4;
	[NonSerialized] public static int CMD_FAIRY_SHOW = 5;
	[NonSerialized] public static int CMD_FAIRY_HIDE = 6;
	/// <summary>The fairy flies to the nearest object of id int_param.</summary>
	[NonSerialized] public static int CMD_FAIRY_TO_CO = 7;
	/// <summary>Cinematic bars in (int_param 1) or out (0).</summary>
	[NonSerialized] public static int CMD_CINEMATIC = 8;
	/// <summary>Fade to black (int_param 1) or back (0).</summary>
	[NonSerialized] public static int CMD_FADE = 9;
	[NonSerialized] public static int CMD_ADD_QUEST = 10;
	/// <summary>Gives the step's res.</summary>
	[NonSerialized] public static int CMD_ADD_RES = 11;
	/// <summary>PlayerMap.ChangeCO(param).</summary>
	[NonSerialized] public static int CMD_CHANGE_CO = 12;
	/// <summary>PlayerMap.CharmCO(param).</summary>
	[NonSerialized] public static int CMD_CHARM_CO = 13;
	/// <summary>Only the GUI element param may be used (GameScript.win_only); empty frees all.</summary>
	[NonSerialized] public static int CMD_WIN_ONLY = 14;
	[NonSerialized] public static int CMD_RUN_SCRIPT = 15;
	[NonSerialized] public static int CMD_TUTORIAL_OFF = 16;
	/// <summary>Only the building int_param may be placed (-1: any).</summary>
	[NonSerialized] public static int CMD_ONLY_BUILD = 17;
	[NonSerialized] public static int CMD_SCROLL_TO_CO = 18;
	[NonSerialized] public static int CMD_HUD = 19;
	/// <summary>The orders window only lets order int_param start.</summary>
	[NonSerialized] public static int CMD_ORDER_ONLY = 20;
	[NonSerialized] public static int CMD_SAVE = 21;
	/// <summary>Cut-scene: the picture param fades in (then the text id event "back"), with its skip button.</summary>
	[NonSerialized] public static int CMD_BACKGROUND = 22;
	/// <summary>A cut-scene line: text param said by mascot header, on the right when int_param is 1.</summary>
	[NonSerialized] public static int CMD_BACK_TEXT = 23;
	/// <summary>The cut-scene's end, where its skip button leads.</summary>
	[NonSerialized] public static int CMD_BACK_HIDE = 24;

	// Waits.
	[NonSerialized] public static int WAIT_NONE = 0;
	/// <summary>wait_int seconds.</summary>
	[NonSerialized] public static int WAIT_TIME = 1;
	/// <summary>Until no window is open.</summary>
	[NonSerialized] public static int WAIT_WINDOWS_CLOSED = 2;
	[NonSerialized] public static int WAIT_TAP = 3;
	/// <summary>A GUI text id event equal to wait_param (GameScriptEngine.TextIDEvent).</summary>
	[NonSerialized] public static int WAIT_TEXT_ID = 4;
	/// <summary>Building wait_int placed (-1: any).</summary>
	[NonSerialized] public static int WAIT_BUILD_PLACE = 5;
	/// <summary>Object wait_int tended (-1: any).</summary>
	[NonSerialized] public static int WAIT_TEND = 6;
	[NonSerialized] public static int WAIT_BUILD_WINDOW = 7;
	[NonSerialized] public static int WAIT_FADE = 8;
	[NonSerialized] public static int WAIT_FAIRY = 9;
	[NonSerialized] public static int WAIT_QUEST_COMPLETE_CLOSED = 10;
	[NonSerialized] public static int WAIT_TAX = 11;
	[NonSerialized] public static int WAIT_CASTLE_OPEN = 12;
	[NonSerialized] public static int WAIT_CASTLE_CLOSE = 13;
	/// <summary>GameScriptEngine.DoEvent(wait_int), e.g. GameScript.STATE_WAITING_EDIT_PRESS.</summary>
	[NonSerialized] public static int WAIT_EVENT = 14;
	/// <summary>Quest wait_int done.</summary>
	[NonSerialized] public static int WAIT_QUEST_DONE = 15;

	public int cmd;
	public string param = string.Empty;
	public string header = string.Empty;
	public int int_param = -1;
	public int pos;
	public GameRes res;
	public int wait;
	public string wait_param = string.Empty;
	public int wait_int = -1;
}
