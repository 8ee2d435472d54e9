/*
 * Tests the recorder's plugin coordinator, the comment and unsupported-step view models, and how
 * their markup passes through the task serializer. The coordinator test reads every ActivityInfo
 * property by reflection and checks the size of each per-category list. The round-trip tests wrap
 * step markup in a recording region and read it back with the default task reader.
 * ApplyVersionIdAttribute is a non-public member of AMViewModelBase, so its test reaches it
 * through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelveNex.Plugins;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Base;
using BelveNex.Recorder.Core.ViewModels.Comment;
using BelveNex.Tasks;
using BelveNex.Tasks.Serializers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace BelveNex.Recorder.Core.Tests
{
    public class PluginAndTaskTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own coordinator
        /// and messenger.
        /// </summary>
        private readonly RecorderPluginCoordinator m_Coordinator = new RecorderPluginCoordinator();
        private readonly IMessenger m_Messenger = new Messenger();

        /// <summary>
        /// Swallows every exception handed to it, so a view model failure here shows only through
        /// the assertions that follow.
        /// </summary>
        private sealed class LoggedExceptions : IExceptionManager
        {
            public void HandleException(string caption, System.Exception ex) { }
        }

        [Fact]
        public void CoordinatorSortsEveryActivityIntoItsSlotAndList()
        {
            // Counts the interface properties typed ActivityInfo, so adding or removing an
            // activity slot changes the expected 37.
            var slots = typeof(IRecorderPluginCoordinator).GetProperties().Where(p => p.PropertyType == typeof(ActivityInfo)).ToList();
            Assert.Equal(37, slots.Count);
            Assert.All(slots, slot => Assert.NotNull(slot.GetValue(m_Coordinator)));
            Assert.NotSame(m_Coordinator.WindowFocusActivityInfo, m_Coordinator.InteractivityFocusActivityInfo);

            // The expected sizes follow the order of the array below: 11 is the control-interact
            // list, 0 the image list, and 1 the run list at the end.
            Assert.Equal(new[] { 11, 0, 3, 1, 2, 9, 6, 1 }, new[]
            {
                m_Coordinator.ControlInteractList, m_Coordinator.ImageList, m_Coordinator.KeyboardList, m_Coordinator.PositionList,
                m_Coordinator.WaitList, m_Coordinator.WebList, m_Coordinator.WebDocumentList, m_Coordinator.RunList
            }.Select(l => l.Count));

            // Builds a parameter from the run activity's own default markup, so the lookup must
            // return that same instance. An element name that matches no activity yields null
            // rather than throwing.
            var param = AmPluginComponent.CreateParam(m_Coordinator.RunActivityInfo.CreateParam().Markup);
            Assert.Same(m_Coordinator.RunActivityInfo, m_Coordinator.GetActivityInfo(param));
            Assert.Null(m_Coordinator.GetActivityInfo(AmPluginComponent.CreateParam("<AMUNKNOWN />")));
        }

        /// <summary>
        /// Wraps the lines in a Region and EndRegion pair that share recording id rec-1, which the
        /// reader groups into one Region step. The markup is read with a plain PluginCoordinator,
        /// not the recorder's.
        /// </summary>
        private static List<IStep> ReadRegion(params string[] stepMarkup)
        {
            var aml = Region.GenerateAml("Recording", true, "rec-1") + "\n" + string.Join("\n", stepMarkup) + "\n" + EndRegion.GenerateAml("rec-1");
            using (var reader = TaskSerializer.DefaultReader)
                return reader.Read(aml, new PluginCoordinator()).ToList();
        }

        [Theory]
        [InlineData(" Log in {first} RECORDINGID=\"rec-1\"", "\" Log in {first}\"")]
        [InlineData("no marker here", "\"no marker here\"")]
        [InlineData("RECORDINGID=\"rec-1\" Log in", "\" Log in\"")]
        public void CommentStepRoundTripsThroughTheTaskReader(string body, string shown)
        {
            // The displayed text is quoted and the RECORDINGID marker is dropped from it. For
            // example, the first case shows only " Log in {first}" in quotes. A body without the
            // marker is only quoted.
            var comment = new CommentViewModel(new Comment { Body = body }, m_Coordinator, m_Messenger, new LoggedExceptions());
            Assert.Equal(shown, comment.Comments);

            var steps = ReadRegion(comment.AMLMarkup);

            // The reader returns only the Region. The comment sits inside it as Steps[0], and its
            // Body comes back exactly as written, marker included.
            var region = Assert.IsType<Region>(Assert.Single(steps));
            Assert.Equal("rec-1", region.RecordingId);
            Assert.IsType<EndRegion>(region.LastStep);
            Assert.Equal(body, Assert.IsType<Comment>(region.Steps[0]).Body);
        }

        [Fact]
        public void StepTheRecorderCannotEditIsWrittenBackUnchanged()
        {
            const string aml = "<AMUNKNOWN B=\"2\" A=\"1\" />";
            // Markup that matches no known activity is read as a plain ExecutableStep inside the
            // region.
            var step = Assert.IsType<ExecutableStep>(((Region)ReadRegion(aml)[0]).Steps[0]);

            var vm = new UnsupportedStepViewModel(new List<IStep> { step }, m_Coordinator, m_Messenger, new LoggedExceptions());

            // Both the saved and the run-time markup must keep the attribute order B then A, so
            // the view model must pass the element through as it was read.
            Assert.Equal(aml, vm.AMLMarkup);
            Assert.Equal(aml, vm.RunTimeAMLMarkup);
        }

        [Fact]
        public void ApplyVersionIdAttributeReplacesAnOldVersionId()
        {
            var vm = new CommentViewModel(new Comment { Body = "c" }, m_Coordinator, m_Messenger, new LoggedExceptions());
            // Reflection is used because the method is a non-public instance member of the base
            // class.
            var apply = typeof(AMViewModelBase).GetMethod("ApplyVersionIdAttribute", BindingFlags.NonPublic | BindingFlags.Instance);

            // For an ExecutableStep, the AM_VERSIONID value inside Aml is replaced by the step's
            // VersionId, so 1 becomes 2 and COMMANDLINE stays as it was.
            var step = new ExecutableStep { Aml = "<AMRUN AM_VERSIONID=\"1\" COMMANDLINE=\"a-b\" />", VersionId = "2" };
            apply.Invoke(vm, new object[] { step });
            Assert.Equal("<AMRUN AM_VERSIONID=\"2\" COMMANDLINE=\"a-b\" />", step.Aml);

            // For a Comment, the same replacement works on the Body text, where the version
            // appears unquoted after an equals sign.
            var comment = new Comment { Body = "keep - this AM_VERSIONID=1", VersionId = "2" };
            apply.Invoke(vm, new object[] { comment });
            Assert.Equal("keep - this AM_VERSIONID=2", comment.Body);
        }
    }
}
