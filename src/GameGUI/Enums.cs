/*
 * Declares enums for lock reasons, UI element kinds and UIMode, whose values are bits combined by
 * OR.
 */
namespace GameGUI
{
	public enum LockReason
	{
		Requirement,
		Temporary,
		Error
	}
	public enum UIMode
	{
		None = 1,
		Blur = 2,
		Pause = 4,
		Background = 8,
		CameraOff = 0x10,
		Ship = 0x20,
		Labels = 0x20,
		Top_Experience = 0x40,
		Top_ToGlobalMap = 0x80,
		Top_Currency = 0x100,
		Bottom_Transition = 0x200,
		Offers = 0x400,
		Chat_Button = 0x800,
		ShipBattle_Panel = 0x1000,
		Not_Pause_On_Screen = 0x2000,
		Modal = 0x4000,
		Dialog = 0x8000,
		Immortal = 0x10000,
		/// <summary>
		/// 0x3E0 covers Labels through Bottom_Transition, and the tutorial set 0x360 omits
		/// Top_ToGlobalMap.
		/// </summary>
		Labels_Panels = 0x3E0,
		Labels_Panels_Tutorial = 0x360,
		Background_Labels = 0x28,
		Blur_Pause_Background_CameraOff = 0x1E
	}
	public enum UIType
	{
		Dialog,
		Panel,
		Widget
	}
}
