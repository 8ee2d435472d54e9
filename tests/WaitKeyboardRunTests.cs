/*
 * Tests the wait, keyboard and run step view models: their default editors, their validation
 * messages, and whether saved markup reopens in the same editor with the same values.
 * SaveAndReload stands in for the loading path. It splits the saved markup into ExecutableSteps,
 * asks the coordinator which activity the first line belongs to, and picks the view model by the
 * list that holds that activity. It then hands the view model the recorder properties. Failures
 * collects reported exceptions, so a test can assert that none were raised while markup was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Bindings;
using BelveNex.Plugins.SystemPlugin.Actions.Run;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using R = BelveNex.Resources.Recorder.Recorder.R;

namespace BelveNex.Recorder.Core.Tests
{
    public class WaitKeyboardRunTests
    {
        /// <summary>
        /// The Keyboard, Wait and Run lists on this coordinator decide which view model
        /// SaveAndReload builds.
        /// </summary>
        private readonly RecorderPluginCoordinator m_Coordinator = new RecorderPluginCoordinator();
        private readonly IMessenger m_Messenger = new Messenger();
        /// <summary>
        /// Records every exception passed to HandleException; its list is shared by all view models
        /// made in one test.
        /// </summary>
        private readonly Failures m_Failures = new Failures();
        private readonly NoHelp m_Help = new NoHelp();

        public WaitKeyboardRunTests()
        {
            TestServices.Register();
        }

        private sealed class Failures : IExceptionManager
        {
            public readonly List<Exception> Seen = new List<Exception>();
            public void HandleException(string caption, Exception ex) => Seen.Add(ex);
        }

        /// <summary>
        /// Help requests do nothing here.
        /// </summary>
        private sealed class NoHelp : IHelpManager
        {
            public void OpenTopic(HelpTopics topic) { }
            public void OpenTopic(int helpId) { }
        }

        /// <summary>
        /// Saves the step's markup and loads it back the way AmlService.CreateStepViewModel does.
        /// </summary>
        private StepViewModelBase SaveAndReload(StepViewModelBase step, string versionId = null, bool disabled = false)
        {
            // Reading AMLMarkup is what builds the markup, which is why the failure list is
            // checked only after it.
            var markup = step.AMLMarkup;
            Assert.Empty(m_Failures.Seen);
            // Saved markup may span several lines, one step per line. Each line becomes an
            // ExecutableStep carrying the given version id and disabled flag, so tests can check
            // that both reach the saved parameters.
            var steps = markup.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(aml => new ExecutableStep { Aml = aml, VersionId = versionId, IsDisabled = disabled }).ToList();
            // Only the first line decides the activity, and so the view model type.
            var param = AmPluginComponent.CreateParam(steps[0].Aml);
            var info = m_Coordinator.GetActivityInfo(param);
            // The keyboard list is checked first, then the wait list, then the run list; each view
            // model gets all the split steps.
            StepViewModelBase vm = m_Coordinator.KeyboardList.Contains(info) ? new KeyboardViewModel(param, steps, m_Coordinator, m_Messenger, m_Failures, m_Help)
                : m_Coordinator.WaitList.Contains(info) ? new WaitViewModel(param, steps, m_Coordinator, m_Messenger, m_Failures, m_Help)
                : m_Coordinator.RunList.Contains(info) ? new RunViewModel(param, steps, m_Coordinator, m_Messenger, m_Failures, m_Help)
                : null;
            // Passes the first step's AM_RECORDERPROPERTIES value to the view model, as the
            // loading path does.
            vm.SetRecordStepConstructFromString(param.GetString("AM_RECORDERPROPERTIES"));
            return vm;
        }

        [Fact]
        public void WaitForDurationIsValidatedSavedAndEditedInPlace()
        {
            // A new wait step opens on the duration editor set to 1 second.
            var wait = new WaitViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help);
            var duration = Assert.IsType<WaitDurationViewModel>(wait.ContentContext);
            Assert.Equal(("1", DelayUnitMeasure.Seconds), (duration.DelayUnits, duration.Measure));

            // A value of only whitespace counts as missing and yields exactly one delay error.
            duration.DelayUnits = " ";
            Assert.False(wait.Validate());
            Assert.Equal(new[] { R.SpecifyDelay }, duration.ValidationErrors);

            duration.DelayUnits = "250";
            duration.Measure = DelayUnitMeasure.Milliseconds;
            Assert.True(wait.Validate());
            Assert.Empty(duration.ValidationErrors);

            // The step is saved with version v7 and as disabled, so the later check can see that
            // both survive the edit.
            var loaded = (WaitViewModel)SaveAndReload(wait, "v7", disabled: true);
            Assert.Equal(WaitAction.Duration, loaded.SelectedAction);
            var loadedDuration = (WaitDurationViewModel)loaded.ContentContext;
            Assert.Equal(("250", DelayUnitMeasure.Milliseconds), (loadedDuration.DelayUnits, loadedDuration.Measure));

            // The edited step is saved into its own parameters: one measure, its version and disabled state kept.
            loadedDuration.Measure = DelayUnitMeasure.Minutes;
            // Trim strips the surrounding whitespace so CreateParam sees the single element alone.
            var saved = AmPluginComponent.CreateParam(loaded.AMLMarkup.Trim());
            Assert.Equal("Minutes", saved.GetString("DELAYMEASURE"));
            // Exactly one attribute name may contain MEASURE, so changing the measure replaces
            // DELAYMEASURE rather than adding a second one.
            Assert.Equal(1, System.Xml.Linq.XElement.Parse(saved.Markup).Attributes().Count(a => a.Name.LocalName.Contains("MEASURE")));
            // The disabled flag from the reload is written as AM_ENABLED False.
            Assert.Equal(("v7", "False"), (saved.GetString("AM_VERSIONID"), saved.GetString("AM_ENABLED")));
        }

        [Fact]
        public void WaitForWindowNeedsATitleAndLoadsItBack()
        {
            // Setting SelectedAction to Window swaps ContentContext for the window editor, which
            // has no title yet and so fails validation.
            var wait = new WaitViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help) { SelectedAction = WaitAction.Window };
            var window = Assert.IsType<WaitWindowViewModel>(wait.ContentContext);
            Assert.False(wait.Validate());
            Assert.Equal(new[] { R.SpecifyWindow }, window.ValidationErrors);

            // The title includes a percent sign and a dash, and it must come back character for
            // character.
            window.WindowTitle = "Invoice 100% - Editor";
            Assert.True(wait.Validate());
            var param = AmPluginComponent.CreateParam(wait.AMLMarkup.Trim());
            Assert.Contains(m_Coordinator.GetActivityInfo(param), m_Coordinator.WaitList);
            // The window wait is written with ISFILTEREDBYWINDOWTITLE set to true.
            Assert.True(param.GetBoolean("ISFILTEREDBYWINDOWTITLE"));

            var loaded = (WaitViewModel)SaveAndReload(wait);
            Assert.Equal(WaitAction.Window, loaded.SelectedAction);
            Assert.Equal("Invoice 100% - Editor", ((WaitWindowViewModel)loaded.ContentContext).WindowTitle);
        }

        [Fact]
        public void TypedTextIsRequiredAndLoadsBackAsText()
        {
            var keyboard = new KeyboardViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help);
            var keys = Assert.IsType<KeyboardInputViewModel>(keyboard.ContentContext);

            // Keystrokes made only of spaces count as empty.
            keys.Keystrokes = "   ";
            Assert.False(keyboard.Validate());
            Assert.Equal(new[] { R.SpecifyKeystrokes }, keys.ValidationErrors);

            // Braces in typed text must still load back as typed text, not as a special key.
            keys.Keystrokes = "Dear {name},";
            var loaded = (KeyboardViewModel)SaveAndReload(keyboard);
            Assert.Equal(KeyboardInputAction.Keys, loaded.SelectedAction);
            Assert.Equal("Dear {name},", ((KeyboardInputViewModel)loaded.ContentContext).Keystrokes);
        }

        [Fact]
        public void SpecialKeyStepLoadsBackIntoTheSpecialKeyEditor()
        {
            var keyboard = new KeyboardViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help) { SelectedAction = KeyboardInputAction.SpecialKeys };
            var special = Assert.IsType<SpecialKeysContentViewModel>(keyboard.ContentContext);
            // The special-key editor starts on Backspace, and its key tree does not include
            // CtrlAltDelete.
            Assert.Equal(SpecialKey.Backspace, special.SpecialKey.Key);
            Assert.DoesNotContain(special.Keys, k => (k as SpecialKeyDescriptor)?.Key == SpecialKey.CtrlAltDelete);

            // Choosing a Windows system key sets the selected special key directly, here PageDown.
            special.SelectedWindowsSystemKey = WindowsSystemKeys.PageDown;
            Assert.Equal(SpecialKey.PageDown, special.SpecialKey.Key);

            // Keys mixes categories and descriptors, so F5 is found by flattening the categories.
            // It is then chosen through SpecialKeySelectedCommand, as the view would choose it.
            var f5 = special.Keys.OfType<SpecialKeyCategory>().SelectMany(c => c.Keys).Single(k => k.Key == SpecialKey.F5);
            special.SpecialKeySelectedCommand.Execute(f5);
            Assert.True(keyboard.Validate());

            var loaded = (KeyboardViewModel)SaveAndReload(keyboard);
            Assert.Equal(KeyboardInputAction.SpecialKeys, loaded.SelectedAction);
            Assert.Equal(SpecialKey.F5, ((SpecialKeysContentViewModel)loaded.ContentContext).SpecialKey.Key);
        }

        [Fact]
        public void CtrlAltDeleteLoadsAsNoKeyAndIsRejected()
        {
            // Typed text that is exactly the CtrlAltDelete token reloads in the special-key
            // editor, but with SpecialKey.None, so validation then fails with the
            // special-keystroke message.
            var keyboard = new KeyboardViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help);
            ((KeyboardInputViewModel)keyboard.ContentContext).Keystrokes = "{CtrlAltDelete}";

            var loaded = (KeyboardViewModel)SaveAndReload(keyboard);
            Assert.Equal(KeyboardInputAction.SpecialKeys, loaded.SelectedAction);
            var special = (SpecialKeysContentViewModel)loaded.ContentContext;
            Assert.Equal(SpecialKey.None, special.SpecialKey.Key);
            Assert.False(loaded.Validate());
            Assert.Equal(new[] { R.SpecifySpecialKeystroke }, special.ValidationErrors);
        }

        /// <summary>
        /// The hold and release editors each expose a Keys list of the same item type; any content
        /// that is not the hold editor is cast to the release editor.
        /// </summary>
        private static IList<Controls.MultiSelectComboBoxItem> KeysOf(StepContentViewModelBase content)
        {
            return content is HoldKeysViewModel hold ? hold.Keys : ((ReleaseKeysViewModel)content).Keys;
        }

        [Theory]
        [InlineData(KeyboardInputAction.HoldKeys)]
        [InlineData(KeyboardInputAction.ReleaseKeys)]
        public void HeldOrReleasedKeysNeedOneTickAndAreEditedInPlace(KeyboardInputAction action)
        {
            var keyboard = new KeyboardViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help) { SelectedAction = action };
            var keys = KeysOf(keyboard.ContentContext);
            // Both editors start with only SHIFT ticked.
            Assert.Equal(new[] { "SHIFT" }, keys.Where(k => k.IsSelected).Select(k => (string)k.ItemValue));

            // Index 0 is SHIFT, the first key in the order, so unticking it leaves no key ticked.
            keys[0].IsSelected = false;
            Assert.False(keyboard.Validate());
            Assert.Equal(new[] { R.NoKeySpecify }, keyboard.ContentContext.ValidationErrors);

            keys.Single(k => (string)k.ItemValue == "CTRL").IsSelected = true;
            keys.Single(k => (string)k.ItemValue == "ALT").IsSelected = true;
            // With CTRL and ALT ticked, the reload must tick exactly those two, in list order.
            var loaded = (KeyboardViewModel)SaveAndReload(keyboard);
            Assert.Equal(action, loaded.SelectedAction);
            var loadedKeys = KeysOf(loaded.ContentContext);
            Assert.Equal(new[] { "CTRL", "ALT" }, loadedKeys.Where(k => k.IsSelected).Select(k => (string)k.ItemValue));

            // Unticking a loaded key writes it back as false into the same step.
            loadedKeys.Single(k => (string)k.ItemValue == "CTRL").IsSelected = false;
            var saved = AmPluginComponent.CreateParam(loaded.AMLMarkup.Trim());
            // Each of the five keys is saved as its own boolean parameter. After CTRL is unticked,
            // only ALT, fourth in the order, stays true.
            Assert.Equal(new[] { false, false, false, true, false }, new[] { "SHIFT", "CTRL", "ALTGR", "ALT", "WINKEY" }.Select(saved.GetBoolean));
        }

        [Fact]
        public void RunApplicationNeedsACommandLineAndLoadsBack()
        {
            // The run step takes the application caption as its label and opens on the application
            // editor, which fails validation until a command line is given.
            var run = new RunViewModel(m_Coordinator, m_Messenger, m_Failures, m_Help);
            Assert.Equal(R.Application, run.StepLabel);
            var app = Assert.IsType<RunApplicationViewModel>(run.ContentContext);
            Assert.False(run.Validate());
            Assert.Equal(new[] { R.SpecifyCommandLine }, app.ValidationErrors);

            // A quoted path with an argument, a startup folder and non-default post-run and run-as
            // choices, so all four values are checked after reload.
            app.CommandLine = "\"C:\\Tools\\report.bat\" /full";
            app.StartupFolder = "C:\\Tools";
            app.PostRun = PostRunAction.WaitUntilFinished;
            app.RunAs = ApplicationRunType.Hidden;
            Assert.True(run.Validate());

            var loaded = (RunApplicationViewModel)SaveAndReload(run).ContentContext;
            Assert.Equal(("\"C:\\Tools\\report.bat\" /full", "C:\\Tools", PostRunAction.WaitUntilFinished, ApplicationRunType.Hidden),
                (loaded.CommandLine, loaded.StartupFolder, loaded.PostRun, loaded.RunAs));
        }
    }
}
