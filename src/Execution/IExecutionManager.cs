/*
 * Declares the contract for running recorded steps. Callers start, pause and stop a run, and read
 * flags that report whether it is executing, paused or running.
 */
using System.Collections.Generic;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Constructs.v11.Licensing;

namespace BelveNex.Recorder.Core.Execution
{
	public interface IExecutionManager
	{
		bool IsExecuting { get; }

		bool IsPaused { get; }

		bool IsRunningState { get; }

		LicenseKeyInfo License { get; set; }

		void StartExecution(List<StepViewModelBase> recordingSteps, StepViewModelBase singleStep);

		void StopExecution();

		void PauseExecution();
	}
}
