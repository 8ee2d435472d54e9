using System;
using System.Linq;
using BelveNex.Accessibility;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Recorder.Core.Helpers.UI;

namespace BelveNex.Recorder.Core.Helpers
{
    /// <summary>
    /// Loads the controls below a showable control (a combobox, a menu) into a live binding tree,
    /// from which the user picks the item a step selects.
    /// </summary>
    public class SelectableContainerLoader
    {
        private readonly IDialogService _dialogService;

        public SelectableContainerLoader(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// True once LoadChildren has finished, whether or not the tree could be read.
        /// </summary>
        public bool HasLoaded { get; private set; }

        /// <summary>
        /// The loaded tree with the showable control at its root; without children if they could not
        /// be read.
        /// </summary>
        public LiveNodeBinding Content { get; private set; }

        /// <summary>
        /// Reads the control and everything below it; a control whose items cannot be read is
        /// reported to the user.
        /// </summary>
        public void LoadChildren(INode node)
        {
            try
            {
                Content = Bind(node);
            }
            catch (Exception)
            {
                Content = new LiveNodeBinding(node, GetLabel(node), new LiveNodeBinding[0]);
                _dialogService.LaunchShowableError();
            }
            finally
            {
                HasLoaded = true;
            }
        }

        private static LiveNodeBinding Bind(INode node)
        {
            var children = (node.Children ?? Enumerable.Empty<INode>()).Select(Bind).ToList();
            return new LiveNodeBinding(node, GetLabel(node), children);
        }

        /// <summary>
        /// The control's Name property, which names it when it shows no text of its own.
        /// </summary>
        private static string GetLabel(INode node)
        {
            return (node.Properties ?? Enumerable.Empty<AccessibleProperty>()).FirstOrDefault(p => p.Name == "Name")?.Value ?? string.Empty;
        }
    }
}
