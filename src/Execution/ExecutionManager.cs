using System;
using System.Collections.Generic;
using System.Threading;
using BelveNex.Constructs.v11.Licensing;
using BelveNex.Interpreter;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Recorder.Core.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core.Execution
{
	/// <summary>
	/// Runs recorded steps one after another on the calling (worker) thread and reports each step's
	/// state and the run's state through the messenger.
	/// </summary>
	public class ExecutionManager : IExecutionManager
	{
		private readonly IRecorderPluginCoordinator m_PluginCoordinator;
		private readonly IMessenger m_Messenger;
		private volatile bool m_StopRequested;
		private volatile bool m_IsPaused;

		public ExecutionManager(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger)
		{
			m_PluginCoordinator = pluginCoordinator ?? throw new ArgumentNullException(nameof(pluginCoordinator));
			m_Messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
		}

		public bool IsExecuting { get; private set; }

		public bool IsPaused => m_IsPaused;

		public bool IsRunningState => IsExecuting && !IsPaused;

		/// <summary>
		/// A license read from the BPA's file is loaded into this instance.
		/// </summary>
		public LicenseKeyInfo License { get; set; } = new LicenseKeyInfo();

		/// <summary>
		/// Runs every step, or only singleStep when it is given. A stop request ends the run
		/// before the next step; a step that fails ends it with its error.
		/// </summary>
		public void StartExecution(List<StepViewModelBase> recordingSteps, StepViewModelBase singleStep)
		{
			m_StopRequested = false;
			m_IsPaused = false;
			IsExecuting = true;
			try
			{
				SendStatus(ExecutionState.Initialize);
				var runner = new StepRunner(m_PluginCoordinator, License);
				SendStatus(ExecutionState.Run);

				for (int index = 0; index < recordingSteps.Count; index++)
				{
					var step = recordingSteps[index];
					if (singleStep != null && step != singleStep)
						continue;

					while (m_IsPaused && !m_StopRequested)
						Thread.Sleep(50);
					if (m_StopRequested)
					{
						SendStatus(ExecutionState.Stop);
						return;
					}

					m_Messenger.Send(new StepRuntimeStatusMessage { Status = ExecutionState.Run, StepIndex = index });
					try
					{
						runner.Run(step.RunTimeAMLMarkup);
					}
					catch (Exception ex)
					{
						m_Messenger.Send(new StepRuntimeStatusMessage { Status = ExecutionState.Error, StepIndex = index, ErrorMessage = ex.Message });
						SendStatus(ExecutionState.Error);
						return;
					}
					m_Messenger.Send(new StepRuntimeStatusMessage { Status = ExecutionState.Success, StepIndex = index });
				}

				SendStatus(m_StopRequested ? ExecutionState.Stop : ExecutionState.Success);
			}
			finally
			{
				IsExecuting = false;
			}
		}

		public void StopExecution()
		{
			m_StopRequested = true;
		}

		/// <summary>
		/// Pauses the run before its next step, or lets a paused run go on.
		/// </summary>
		public void PauseExecution()
		{
			m_IsPaused = !m_IsPaused;
		}

		private void SendStatus(ExecutionState status)
		{
			m_Messenger.Send(new ExecutionStatusMessage { Status = status });
		}
	}
}
