/*
 * Declares plain message classes whose instances carry data between parts of the recorder; the
 * empty ones carry meaning by their type alone.
 */
using BelveNex.Recorder.Core.ViewModels;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.Messages
{
    public class CloseMessage
    {

    }

    public class DeleteStepMessage
    {
        public StepViewModelBase Step { get; set; }
    }


    public class DirtyMessage
    {
        public bool IsDirty { get; set; }
    }


    public class KeyDownMessage
    {
        public KeyEventArgs KeyArgs { get; set; }
    }


    public class SaveFileMessage
    {
        public bool ShowCloseConfirmation { get; set; }
        public bool Cancel { get; set; }
    }

    public class StepRuntimeStatusMessage
    {
        /// <summary>
        /// Status starts as ExecutionState.Idle, so a message whose status is never set reports
        /// idle. StepIndex defaults to 0 and ErrorMessage to null.
        /// </summary>
        public StepRuntimeStatusMessage()
        {
            Status = ExecutionState.Idle;
        }

        public ExecutionState Status { get; set; }

        public int StepIndex { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class ExecutionStatusMessage
    {
        /// <summary>
        /// Uses the same Idle default as StepRuntimeStatusMessage, so an unset status reads as
        /// idle.
        /// </summary>
        public ExecutionStatusMessage()
        {
            Status = ExecutionState.Idle;
        }

        public ExecutionState Status { get; set; }              
    }

    public class SendAMTBSignalMessage
    {
    }


    public class StopRuntimeExecutionMessage
    {
    }


    public class TurnOffWelcomeScreen
    {
    }

}
