/*
 * Declares how recorded steps move between view models and AML text or files. Saving returns a
 * bool, loading from a string or a file returns a list of step view models, and either direction
 * may take an optional recording id.
 */
using System.Collections.Generic;
using BelveNex.Tasks;
using BelveNex.Recorder.Core.ViewModels;

namespace BelveNex.Recorder.Core.Helpers
{
	public interface IAmlService
	{
		bool SaveSteps( IEnumerable<StepViewModelBase> steps, string fileName, string recordingId = null );
		void SendSignal( string AMTBHandle );
		IList<StepViewModelBase> LoadSteps( string stepsAml, string recordingId = null );
		IList<StepViewModelBase> LoadStepsFromFile( string fileName, string recordingId = null );
		bool IsCombinedRecorderStep( IRecorderPluginCoordinator coordinator, IStep firstStep, IStep secondStep );
		/// <summary>
		/// Builds one step view model from a list of task steps, so several task steps can map to a
		/// single view model.
		/// </summary>
		StepViewModelBase CreateStepViewModel( IList<IStep> taskSteps );
		string GetRecordingID();
		void LoadVariables( string variableFileName );
		void LoadExpressionBuilderData( string ExpressionBuilderFileName );
	}
}
