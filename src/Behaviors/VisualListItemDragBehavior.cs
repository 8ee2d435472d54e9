/*
 * Lets the user drag items out of a ListView as drag-and-drop data, switched on for each list
 * through the IsEnabled attached property. A left press on an item records its start point in
 * static state that every list shares. A later mouse move past the system drag distance starts a
 * blocking DoDragDrop, carrying either the selected items' data contexts or one item's data
 * context under the DataFormat type. Single-item drags also show a DragAdorner that follows the
 * pointer over the main window's content. Releasing the button, leaving the list or pressing
 * outside an item clears the recorded start.
 */
#region Imports

using BelveNex.Recorder.Core.Adorners;
using BelveNex.Recorder.Core.Controls;
using BelveNex.Recorder.Core.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

#endregion Imports

namespace BelveNex.Recorder.Core.Behaviors
{
	public class VisualListItemDragBehavior
	{
		/// <summary>
		/// State for one press: where it happened relative to the list, which element was hit, and
		/// whether a drag has already begun from it.
		/// </summary>
		class DragParameters
		{
			#region Properties

			public bool DragStarted { get; set; }

			public Point DragStartPos { get; set; }

			public DependencyObject DragSender { get; set; }

			#endregion Properties
		}
		#region Dependency Properties
		public static readonly DependencyProperty IsDraggerProperty =
			 DependencyProperty.RegisterAttached(
			 "IsDragger",
			 typeof(bool),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsEnabledProperty =
			 DependencyProperty.RegisterAttached(
			 "IsEnabled",
			 typeof(bool),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsEnabledPropertyValueChanged)));

		/// <summary>
		/// The Type given to each DataObject created here, which uses that type's full name as the
		/// format. Drop targets must ask for the same format to read the data.
		/// </summary>
		public static readonly DependencyProperty DataFormatProperty =
			 DependencyProperty.RegisterAttached(
			 "DataFormat",
			 typeof(Type),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Type of the element inside each ListViewItem that is dimmed and copied into the floating
		/// image during a single-item drag. Unset, or with no such element, the item itself is used.
		/// </summary>
		public static readonly DependencyProperty DragVisualTypeProperty =
			 DependencyProperty.RegisterAttached(
			 "DragVisualType",
			 typeof(Type),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Effects offered to DoDragDrop, defaulting to Move. The floating image is visible only
		/// while the current effect includes Move.
		/// </summary>
		public static readonly DependencyProperty AllowedDragDropEffectsProperty =
			 DependencyProperty.RegisterAttached(
			 "AllowedDragDropEffects",
			 typeof(DragDropEffects),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(DragDropEffects.Move));

		/// <summary>
		/// Opacity of the dragged visual during a single-item drag. Multi-item drags use a fixed
		/// 0.5 instead.
		/// </summary>
		public static readonly DependencyProperty SourceOpacityProperty =
			 DependencyProperty.RegisterAttached(
			 "SourceOpacity",
			 typeof(double),
			 typeof(VisualListItemDragBehavior),
			 new FrameworkPropertyMetadata(0.45d));

		public static bool GetIsDragger(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDraggerProperty);
		}

		public static void SetIsDragger(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDraggerProperty, value);
		}

		public static bool GetIsEnabled(ListView obj)
		{
			return (bool)obj.GetValue(IsEnabledProperty);
		}

		public static void SetIsEnabled(ListView obj, bool value)
		{
			obj.SetValue(IsEnabledProperty, value);
		}

		public static Type GetDataFormat(DependencyObject obj)
		{
			return (Type)obj.GetValue(DataFormatProperty);
		}

		public static void SetDataFormat(DependencyObject obj, Type format)
		{
			obj.SetValue(DataFormatProperty, format);
		}

		public static Type GetDragVisualType(DependencyObject obj)
		{
			return (Type)obj.GetValue(DragVisualTypeProperty);
		}

		public static void SetDragVisualType(DependencyObject obj, Type format)
		{
			obj.SetValue(DragVisualTypeProperty, format);
		}

		public static DragDropEffects GetAllowedDragDropEffects(DependencyObject obj)
		{
			return (DragDropEffects)obj.GetValue(AllowedDragDropEffectsProperty);
		}

		public static void SetAllowedDragDropEffects(DependencyObject obj, DragDropEffects effects)
		{
			obj.SetValue(AllowedDragDropEffectsProperty, effects);
		}

		public static double GetSourceOpacity(DependencyObject obj)
		{
			return (double)obj.GetValue(SourceOpacityProperty);
		}

		public static void SetSourceOpacity(DependencyObject obj, double opacity)
		{
			obj.SetValue(SourceOpacityProperty, opacity);
		}

		#endregion Dependency Properties

		#region Event Handlers

		/// <summary>
		/// The property is meant for a ListView, which the cast assumes. Both button-down handlers
		/// pass handledEventsToo as true, so they run even after a child control has handled the
		/// press. Removal with new delegate instances works because delegates to the same static
		/// method compare equal.
		/// </summary>
		private static void IsEnabledPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var uiElement = d as ListView;

			if ((bool)e.NewValue)
			{
				uiElement.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new RoutedEventHandler(OnPreviewMouseLeftButtonDown),
					true);
				uiElement.AddHandler(UIElement.MouseLeftButtonDownEvent, new RoutedEventHandler(OnMouseLeftButtonDown), true);
				uiElement.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnPreviewMouseLeftButtonUp);
				uiElement.PreviewMouseMove += new MouseEventHandler(OnPreviewMouseMove);
				uiElement.MouseLeave += new MouseEventHandler(OnMouseLeave);
			}
			else
			{
				uiElement.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent,
					 new RoutedEventHandler(OnPreviewMouseLeftButtonDown));
				uiElement.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new RoutedEventHandler(OnMouseLeftButtonDown));
				uiElement.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(OnPreviewMouseLeftButtonUp);
				uiElement.PreviewMouseMove -= new MouseEventHandler(OnPreviewMouseMove);
				uiElement.MouseLeave -= new MouseEventHandler(OnMouseLeave);
			}
		}

		/// <summary>
		/// Moving back into the list with the button still held therefore starts no drag.
		/// </summary>
		private static void OnMouseLeave(object sender, MouseEventArgs e)
		{
			m_DragParams = null;
		}

		private static readonly List<ListViewItem> m_SelectedItems = new List<ListViewItem>();
		/// <summary>
		/// Null means no press is pending, and mouse moves are then ignored.
		/// </summary>
		private static DragParameters m_DragParams;
		private static FrameworkElement m_DragScope;

		/// <summary>
		/// Presses inside text boxes, combo boxes or buttons return early and record no new start,
		/// so those controls keep their own mouse handling.
		/// </summary>
		private static void OnPreviewMouseLeftButtonDown(object sender, EventArgs e)
		{
			MouseButtonEventArgs eventArgs = (MouseButtonEventArgs)(object)e;

			if (WPFHelper.GetParentDependencyObjectFromVisualTree(eventArgs.OriginalSource as DependencyObject, typeof(System.Windows.Controls.Primitives.TextBoxBase)) != null
				|| WPFHelper.GetParentDependencyObjectFromVisualTree(eventArgs.OriginalSource as DependencyObject, typeof(ComboBox)) != null)
			{
				// don't mess with text boxes in a list view
				return;
			}

			if (WPFHelper.GetParentDependencyObjectFromVisualTree(eventArgs.OriginalSource as DependencyObject, typeof(System.Windows.Controls.Primitives.ButtonBase)) != null)
			{
				// don't mess with buttons in a list view
				return;
			}

			ListView list = sender as ListView;

			ListViewItem listViewItem = ((DependencyObject)eventArgs.OriginalSource).FindVisualAncestor<ListViewItem>();
			if (listViewItem != null)
			{
				// Deselecting and then reselecting leaves the item selected while its Unselected
				// and Selected events fire again.
				if (listViewItem.IsSelected)
				{
					listViewItem.IsSelected = false;
					listViewItem.IsSelected = true;
				}

				// The start point is relative to the list, so OnPreviewMouseMove can measure
				// movement in the same coordinates. The hit element is kept so its ListViewItem
				// can be found once the drag starts.
				m_DragParams = new DragParameters
				{
					DragStartPos = eventArgs.GetPosition(list),

					DragSender = ((DependencyObject)eventArgs.OriginalSource),
					DragStarted = false
				};
			}
			else
			{
				// if you click on the VerticalScrollBar, FindVisualAncestor will return a ListViewItem since the ScrollBar is part
				// of the ListView (and ListViewItem) do not mess with the SelectedItem if that happens otherwise the onclick event
				// doesn't work

				var scrollBar = ((DependencyObject)eventArgs.OriginalSource).FindVisualAncestor<System.Windows.Controls.Primitives.ScrollBar>();
				if (scrollBar == null)
				{
					list.SelectedItem = null;
				}

				m_DragParams = null;
			}
		}

		/// <summary>
		/// This handler also runs for presses that are already handled. A press that lands outside
		/// any item cancels the pending drag.
		/// </summary>
		private static void OnMouseLeftButtonDown(object sender, EventArgs e)
		{
			MouseButtonEventArgs eventArgs = (MouseButtonEventArgs)(object)e;

			ListViewItem listViewItem = ((DependencyObject)eventArgs.OriginalSource).FindVisualAncestor<ListViewItem>();
			if (listViewItem == null)
			{
				m_DragParams = null;
			}
		}

		private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			m_DragParams = null;
		}

		/// <summary>
		/// A drag starts only when a press is pending, the left button is still down and the
		/// pointer has moved past the system distance on either axis. For example, with a
		/// horizontal threshold of 4, moving 5 pixels left starts a drag even when the vertical
		/// move is 0.
		/// </summary>
		private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (m_DragParams == null)
				return;

			ListView list = sender as ListView;
			Point mousePos = e.GetPosition(list);
			Vector diff = m_DragParams.DragStartPos - mousePos;

			if (e.LeftButton == MouseButtonState.Pressed &&
				 (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
				  Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				// DoDragDrop below runs a modal loop in which more move events can arrive. The
				// DragStarted flag makes those events return, so one press starts one drag.
				lock (m_DragParams)
				{
					if (m_DragParams.DragStarted)
						return;
					else
						m_DragParams.DragStarted = true;
				}

				ListViewItem draggedItem = m_DragParams.DragSender.FindVisualAncestor<ListViewItem>();
				if (draggedItem != null)
				{
					// With several items selected, the payload is an ArrayList of the data
					// contexts of the selected ListViewItems that FindVisualChildren yields, in
					// that order. Those items are dimmed to 0.5 while the drag lasts.
					if (list.SelectedItems.Count > 1)
					{
						ArrayList selectedItemsSource = new ArrayList();
						List<ListViewItem> selectedListViewItems = new List<ListViewItem>();
						foreach (ListViewItem item in list.FindVisualChildren<ListViewItem>())
						{
							if (item.IsSelected)
							{
								selectedItemsSource.Add(item.DataContext);
								selectedListViewItems.Add(item);
								item.Opacity = 0.5;
							}
						}

						DataObject data = new DataObject(GetDataFormat(list), selectedItemsSource);
						DragDropEffects allowedDragDropEffects = GetAllowedDragDropEffects(list);

						// This call blocks until the drop completes or is cancelled. Opacity is
						// then set back to 1, not to its earlier value.
						DragDrop.DoDragDrop(list, data, allowedDragDropEffects);
						foreach (ListViewItem item in selectedListViewItems)
							item.Opacity = 1;
					}
					else
					{
						DataObject data = new DataObject(GetDataFormat(list), draggedItem.DataContext);

						Type dragVisualType = GetDragVisualType(list);
						// Falls back to the ListViewItem itself when DragVisualType is unset or no
						// matching child is found.
						UIElement dragVisual = (dragVisualType != null ? draggedItem.FindVisualChild(dragVisualType) as UIElement : null) ?? draggedItem;

						DragDropEffects allowedDragDropEffects = GetAllowedDragDropEffects(list);

						// The original opacity is kept so it can be restored after the blocking
						// drag returns.
						double sourceOpacity = dragVisual.Opacity;
						dragVisual.Opacity = GetSourceOpacity(list);

						double adornerOpacity = 1.0;
						DragVisually(e, list, dragVisual, data, allowedDragDropEffects, adornerOpacity);

						dragVisual.Opacity = sourceOpacity;
					}
				}

				m_DragParams = null;
			}
		}

		private static DragAdorner m_Adorner = null;

		/// <summary>
		/// Shows the floating image only while the effect includes Move, keeps the system cursors
		/// and marks the event handled.
		/// </summary>
		private static void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			bool isMove = (e.Effects & DragDropEffects.Move) != 0;
			if (m_Adorner != null)
				m_Adorner.Visibility = isMove ? Visibility.Visible : Visibility.Collapsed;
			e.UseDefaultCursors = true;
			e.Handled = true;
		}

		/// <summary>
		/// Moves the floating image to the pointer position, measured in the drag scope's
		/// coordinates.
		/// </summary>
		private static void OnPreviewDragOver(object sender, DragEventArgs args)
		{
			if (m_Adorner != null)
			{
				m_Adorner.LeftOffset = args.GetPosition(m_DragScope).X;
				m_Adorner.TopOffset = args.GetPosition(m_DragScope).Y;
			}
		}

		/// <summary>
		/// The handlers and the adorner are set up before the blocking DoDragDrop so they act
		/// during the drag, and are taken off afterwards so they do not stay attached for later
		/// drags. The scope is the main window's content, so the image can follow the pointer
		/// anywhere over that window.
		/// </summary>
		private static void DragVisually(MouseEventArgs e, UIElement dragSource, UIElement dragElement,
			DataObject dragData, DragDropEffects effects, double adornerOpacity)
		{
			m_DragScope = Application.Current.MainWindow.Content as FrameworkElement;

			dragSource.GiveFeedback += new GiveFeedbackEventHandler(OnGiveFeedback);
			m_DragScope.PreviewDragOver += new DragEventHandler(OnPreviewDragOver);
			m_Adorner = new DragAdorner(m_DragScope, dragElement, adornerOpacity);
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_DragScope);
			layer.Add(m_Adorner);
			DragDrop.DoDragDrop(dragSource, dragData, effects);
			if (m_Adorner != null)
			{
				layer.Remove(m_Adorner);
				m_Adorner = null;
			}
			dragSource.GiveFeedback -= new GiveFeedbackEventHandler(OnGiveFeedback);
			m_DragScope.PreviewDragOver -= new DragEventHandler(OnPreviewDragOver);
		}

		#endregion Event Handlers
	}
}
