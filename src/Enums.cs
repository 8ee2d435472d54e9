/*
 * Declares the enumerations for recorder execution states, commands and step options, plus an
 * interface with a single Close method. In every enum after ExecutionAction, each member except
 * ControlInteractAction.Press carries an EnumMarkup attribute naming the resource class R. All
 * members take implicit values counting from 0 in declaration order. Inserting or reordering
 * members therefore shifts the numbers of every member after them.
 */
#region Imports

using BelveNex.Utilities.UI.Attributes;

#endregion Imports

namespace BelveNex.Recorder.Core
{
	/// <summary>
	/// Initialize has the value 0, so it is the default for an ExecutionState field that was never
	/// assigned.
	/// </summary>
	public enum ExecutionState
	{
		Initialize,			
		Run,				//	Running step
		Idle,				//	Stepping
		Error,				//	Execution error
		Stop,				//	Stopped execution by user
		Success,			//	Successful execution
	}

	/// <summary>
	/// Start has the value 0 and is therefore the default action.
	/// </summary>
	public enum ExecutionAction
	{
		Start,				//	Start recording/execution
		Stop,				//	Stop recording/execution
		Pause,				//	Put automation engine in Idle state
	}

	/// <summary>
	/// None has the value 0, so a default MouseClickType means no click. In MouseWebClickType, 0 is
	/// SingleClick instead.
	/// </summary>
	public enum MouseClickType
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		None,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SingleClick,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		DoubleClick,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		HoldButton,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		ReleaseButton,
	}

	/// <summary>
	/// LeftButton has the value 0 and is therefore the default.
	/// </summary>
	public enum MouseButtonClicked
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		LeftButton,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		RightButton,
	}

	/// <summary>
	/// This enum shares names such as Check, CheckIf, Toggle, Uncheck, UncheckIf and SelectItem
	/// with WebDocumentInteractAction, but not their numbers. Check is 6 here and 4 there, so
	/// converting between the two enums works only by name, never by casting the number.
	/// </summary>
	public enum ControlInteractAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		MouseTo,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetText,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SetText,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SelectItem, //TextBox support for ComboBox SelectItem behavior

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SelectListItem,

		/// <summary>
		/// Press has no EnumMarkup attribute, so unlike the other members here it names no resource
		/// class.
		/// </summary>
		Press,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Check,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		CheckIf,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetSelectedItems,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetSelectedItem,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetItems,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Select,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SelectIf,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Toggle,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Uncheck,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		UncheckIf,
	}

	public enum WebBrowserInteractAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Back,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Forward,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Reload,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetUrl,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SetUrl,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		NewTab,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Close,
	}

	public enum KeyboardInputAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Keys,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SpecialKeys,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		HoldKeys,
		
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		ReleaseKeys,
	}

	/// <summary>
	/// This enum has the same click names as MouseClickType but no None, so each shared name is one
	/// lower here. For example, DoubleClick is 1 here and 2 in MouseClickType.
	/// </summary>
	public enum MouseWebClickType
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SingleClick,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		DoubleClick,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		HoldButton,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		ReleaseButton,
	}

	public enum HoldReleaseKeys
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Shift,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Ctrl,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		AltGr,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Alt,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Windowskey,
	}

	public enum WebBrowserTabSearch
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Title,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Domain,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Url,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Id,
	}

	/// <summary>
	/// Switch is the only member and has the value 0, so it is also the default.
	/// </summary>
	public enum WebBrowserTabAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Switch,
	}

	/// <summary>
	/// Click is 0 here, where ControlInteractAction starts with MouseTo. The check and toggle
	/// members follow Table and take the values 4 to 8.
	/// </summary>
	public enum WebDocumentInteractAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Click,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		GetValue,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SetValue,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Table,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Check,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		CheckIf,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Toggle,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Uncheck,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		UncheckIf,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		SelectItem,
	}

	public enum WaitAction
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Duration,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Window,
	}

	public enum StoreVariableType
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Variable,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Dataset,
	}

	public enum SelectListItemWithTextSelectionMode
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		First,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		Last,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		All,
	}

	public enum SelectListItemSelectionMode
	{
		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		WithText,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		AtIndex,

		[EnumMarkup(ResourceClass = typeof(Resources.Recorder.Recorder.R))]
		AllItems,
	}

	/// <summary>
	/// Exposes only Close, so callers can close an object without knowing its concrete type.
	/// </summary>
	public interface ICloseable
	{
		void Close();
	}
}
