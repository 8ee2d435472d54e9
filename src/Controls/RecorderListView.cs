using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BelveNex.ExpressionBuilder;
using BelveNex.Recorder.Core.Adorners;
using BelveNex.Recorder.Core.Behaviors;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Base;

namespace BelveNex.Recorder.Core.Controls
{
    /// <summary>
    /// A list view that allows drag and drop re-ordering.
    /// </summary>
    public class RecorderListView : ListView
    {
        #region Instance Variables

        private StepInsertionAdorner m_Adorner;
        #endregion

        #region Properties
        private WorkspaceViewModel Model => DataContext as WorkspaceViewModel;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderListView" /> class.
        /// </summary>
        public RecorderListView()
        {
            Loaded += RecorderListView_Loaded;
            //set drag rules
            VisualListItemDragBehavior.SetDataFormat(this, typeof(IDropable));
            // Dragged rows are found by their Border visual.
            VisualListItemDragBehavior.SetDragVisualType(this, typeof(Border));
            VisualListItemDragBehavior.SetIsEnabled(this, true);

            Drop += RecorderListView_Drop;
            DragLeave += RecorderListView_DragLeave;
            DragOver += RecorderListView_DragOver;
        }

        private bool dragStarted = false;

        #region Events Overridden

        private void RecorderListView_Loaded(object sender, RoutedEventArgs e)
        {
            //Create and hook up the adorner that shows where a dragged step will be inserted.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                // The adorner is only created when an adorner layer exists at load time; the drag
                // handlers use it without a null check.
                m_Adorner = new StepInsertionAdorner(this);
                m_Adorner.Visibility = Visibility.Hidden;
                layer.Add(m_Adorner);
            }
        }
        /// <summary>
        /// Called when [drop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void RecorderListView_Drop(object sender, DragEventArgs e)
        {
            // The marker is hidden before any early return so it never stays visible after a drop.
            m_Adorner.Visibility = Visibility.Hidden;
            if (e.Handled == true)
                return;

            //can the dropped data be accepted?
            if (IsValidData(e.Data) == false)
                return;

            // The payload comes through the IDropable format but must be a StepViewModelBase, or
            // the cast throws.
            StepViewModelBase dropData = (StepViewModelBase)(e.Data.GetData(typeof(IDropable)));
            if (dropData != null)
            {
                int oldIdx = Model.Steps.IndexOf(dropData);
                // A drop below the last row, or on no row, appends the step at the end. On an
                // empty list this is -1.
                int newIdx = this.Model.Steps.Count - 1;

                //the data is being dropped in the middle, get the item that it was dropped onto
                if ((WPFHelper.GetParentDependencyObjectFromVisualTree(e.OriginalSource as DependencyObject, typeof(ListViewItem)) as ListViewItem) is ListViewItem item)
                {
                    StepViewModelBase stepModel = (StepViewModelBase)item.Content;
                    newIdx = this.Model.Steps.IndexOf(stepModel);
                }

                // Move takes the dragged step out and reinserts it at the target index, so
                // dropping onto a lower row places it after that row and onto a higher row places
                // it before, matching where DragOver drew the marker. E.g. moving index 1 onto
                // index 4 gives order 0,2,3,4,1.
                Model.Steps.Move(oldIdx, newIdx);
                // The steps view is refreshed after the move so the list shows the new order.
                Model.RefreshStepsView();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when [drag leave].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void RecorderListView_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the list hides the marker; DragOver shows it again on re-entry.
            m_Adorner.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called when [drag over].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void RecorderListView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Handled == true)
                return;

            //can the dropped data be accepted?
            if (IsValidData(e.Data) == false)
                return;

            double gridHeight = 0;
            bool hideAdorner = false;

            //is the source of the drag event a row?
            if ((WPFHelper.GetParentDependencyObjectFromVisualTree(e.OriginalSource as DependencyObject, typeof(ListViewItem)) as ListViewItem) is ListViewItem item)
            {
                //get the row data and drop index of where the data will be inserted
                StepViewModelBase s = (StepViewModelBase)item.Content;
                int trgIndex = this.Model.Steps.IndexOf(s);

                //get the dropped data
                StepViewModelBase d = (StepViewModelBase)e.Data.GetData(typeof(IDropable));
                int srcIndex = this.Model.Steps.IndexOf(d);

                //when moving down the list the indicator needs to be at the bottom of the item
                GeneralTransform gt = item.TransformToVisual(this);
                // The marker sits at the item's bottom edge plus half its bottom margin, in list
                // coordinates, so it falls between this row and the next. E.g. a row at y 40,
                // height 20, margin 4 puts it at 62.
                gridHeight = gt.Transform(new Point(0, item.ActualHeight + (item.Margin.Bottom / 2))).Y;

                //we are traveling up so the position needs to be above the item
                if (srcIndex > trgIndex)
                    gridHeight -= item.ActualHeight;

                //the target is the dragged item itself so hide the indicator
                hideAdorner = (srcIndex == trgIndex);
            }
            else
            {
                // Off any row, the marker goes below the last item. This reads Items by Count - 1,
                // so an empty list has no last item to index.
                item = ItemContainerGenerator.ContainerFromItem(Items[this.Items.Count - 1]) as ListViewItem;

                // The last item's container may be null when it is virtualized or not generated
                // yet; the marker then goes to position 0.
                if (item != null)
                {
                    GeneralTransform gt = item.TransformToVisual(this);
                    gridHeight = gt.Transform(new Point(0, item.ActualHeight + (item.Margin.Bottom / 2))).Y;
                }
            }

            //unless the adorner is to be hidden, reset the position and show the adorner
            if (!hideAdorner)
            {
                m_Adorner.SetVerticalPosition(gridHeight);
                m_Adorner.Visibility = Visibility.Visible;
            }
            else
                m_Adorner.Visibility = Visibility.Hidden;

            // Marking the event handled stops outer elements from handling the same drag.
            e.Handled = true;
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Determines whether [is valid data] [the specified data].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        ///   <c>true</c> if [is valid data] [the specified data]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidData(IDataObject data)
        {
            //can the format be dropped
            if (data.GetDataPresent(typeof(IDropable)))
                return true;

            return false;
        }
        #endregion
    }
}
