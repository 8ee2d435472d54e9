using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Documents;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Activities.Input;
namespace BelveNex.Recorder.Core.Extensions
{
    /// <summary>
    /// Extension helpers for walking WPF visual and logical trees and scheduling delayed UI work.
    /// All tree walks are depth-first and must run on the element's dispatcher thread.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Finds the visual ancestor.
        /// </summary>
        /// <typeparam name="T">is type of visual</typeparam>
        /// <param name="current">The current.</param>
        /// <returns>parent visual</returns>
        public static T FindVisualAncestor<T>(this DependencyObject current)
            where T : DependencyObject
        {
            // The start element itself is tested first, so a current that is already a T is
            // returned unchanged.
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                // GetParent throws for non-visual objects, so any exception ends the walk with
                // null instead of propagating.
                try
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                catch
                {
                    // If the current node isn't a visual object (ie. current is a trigger), then exception is thrown.
                    return null;
                }
            }
            while (current != null);
            // Reached when the walk runs past the root without finding a T.
            return null;
        }

        /// <summary>
        /// works like FindVisualAncestor, except this method does not attempt to cast
        /// the visual parent, until the desired DataContext class is found.  Other
        /// methods may fail when the corrent visual element doesn't resolve because layout
        /// encapsulated the DataContext, and did not cast properly.
        /// This method uses recursion to solve the visual elements data context.
        /// </summary>
        /// <typeparam name="T">Datacontext type</typeparam>
        /// <param name="element">Start point</param>
        /// <returns>T</returns>
        public static T FindViewModel<T>(this FrameworkElement element)
        {
            // Zero skips nothing, so the nearest matching DataContext is returned.
            return FindViewModel<T>(element, 0);
        }
        
        /// <summary>
        /// works like FindVisualAncestor, except this method does not attempt to cast
        /// the visual parent, until the desired DataContext class is found.  Other
        /// methods may fail when the corrent visual element doesn't resolve because layout
        /// encapsulated the DataContext, and did not cast properly.
        /// This method uses recursion to solve the visual elements data context.
        /// </summary>
        /// <typeparam name="T">Datacontext type</typeparam>
        /// <param name="element">Start point</param>
        /// <param name="ignoreFirstN">ignores the first(n) matching data context types</param>
        /// <returns>T</returns>
        public static T FindViewModel<T>(this FrameworkElement element, int ignoreFirstN)
        {
            var elem = element;
            object dataContext = null;
            do
            {
                // Inherited DataContexts repeat the same object on every element down a branch;
                // counting only a change of instance means one view model is skipped once, not
                // once per element.
                if (elem.DataContext is T && !(elem.DataContext == dataContext))
                {
                    dataContext = elem.DataContext;
                    ignoreFirstN--;
                }

                // With ignoreFirstN = 1, the first distinct T decrements it to 0 and the walk
                // continues; the second distinct T drives it to -1 and is returned.
                if(ignoreFirstN < 0)
                    return (T)elem.DataContext;


                // The walk stops at the first parent that is not a FrameworkElement, so ancestors
                // above such a parent are never examined.
                var obj = VisualTreeHelper.GetParent(elem);
                if (obj is FrameworkElement)
                {
                    elem = (FrameworkElement)obj;
                }
                else
                {
                    break;
                }
            }
            while (elem != null);
            // Returns null for reference types and the default value for value types when no match
            // is left.
            return default(T);
        }


        /// <summary>
        /// Finds all logical children of a specified type,
        /// if a child can be cast to the specified type,
        /// the search stops unwinding at that branch.
        /// </summary>
        /// <typeparam name="T">The type to search for</typeparam>
        /// <param name="parent">The parent element.</param>
        /// <returns></returns>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            // A null parent yields an empty sequence rather than throwing.
            if (parent != null)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    // Logical children may be plain objects such as strings; only
                    // DependencyObjects are tested or descended into.
                    if (child is DependencyObject)
                    {
                        var depChild = child as DependencyObject;
                        // A match is not searched further, so T elements nested inside another T
                        // are not returned.
                        if (child is T)
                        {
                            yield return (T)child;
                        }
                        else
                        {
                            foreach (T childOfChild in FindLogicalChildren<T>(depChild))
                            {
                                yield return childOfChild;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds all logical children of a specified type.
        /// </summary>
        /// <typeparam name="T">The type to search for</typeparam>
        /// <param name="parent">The parent element.</param>
        /// <returns></returns>
        public static IEnumerable<T> FindAllLogicalChildren<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            if (parent != null)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    if (child is DependencyObject)
                    {
                        var depChild = child as DependencyObject;

                        // Unlike FindLogicalChildren, matches are also descended into, so nested T
                        // elements are returned too, in pre-order.
                        if (child is T)
                        {
                            yield return (T)child;
                        }

                        foreach (T childOfChild in FindAllLogicalChildren<T>(depChild))
                        {
                            yield return childOfChild;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Finds visually matching children, based off the children type,
        /// this method is "type-blind", and can handle predafined types and
        /// custom static/non-static classes.
        /// 
        /// Using this method, has a higher level of success because it is
        /// able to traverse generic UI trees, such as Grid, ListView, DockPanels,
        /// Lists, TreeViews, Custom Controls, and more.
        /// 
        /// The method unravels the UI trees by handling each child generically,
        /// checking if type T equals it's parent, until the end of the parent.
        /// 
        /// If IsInstanceOfType succeeds the current child, we yield that child.
        /// 
        /// </summary>
        /// <typeparam name="T">The parent type to find matching children from, this method 
        /// searches "type-blind" visually, meaning you can pass ANY TYPE into this method.</typeparam>
        /// <param name="parent">The parent.</param>
        /// <returns>child</returns>
        public static IEnumerable<T> FindVisualChildrenWeak<T>(this DependencyObject parent)
        {
            if (parent != null)
            {
                // Enumeration is lazy: the tree is read as items are requested, so changing it
                // mid-enumeration can give mixed results.
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    // T is unconstrained here, so interfaces can be matched; the cast through
                    // object is required because T is not known to be a DependencyObject.
                    if (child is T)
                    {
                        yield return (T)(object)child;
                    }
                    else
                    {
                        foreach (T childOfChild in FindVisualChildrenWeak<T>(child))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds visually matching children, based off the children type.
        /// 
        /// If we don't have a parent, no houses will be matched.
        /// find the total number of children
        /// loop through each child T
        /// the child is unique after each iteration, thus we cast the child
        /// yield return back to the collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            if (parent != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    // A matching child is not descended into, so T elements nested inside a match
                    // are skipped.
                    if (child is T)
                    {
                        yield return (T)child;
                    }
                    else
                    {
                        foreach (T childOfChild in FindVisualChildren<T>(child))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the visual child.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static T FindVisualChild<T>(this DependencyObject obj)
            where T : DependencyObject
        {
            // The cast succeeds because the search only returns instances of typeof(T), or null.
            return (T)FindVisualChild(obj, typeof(T), false);
        }

        /// <summary>
        /// Finds the visual child.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static DependencyObject FindVisualChild(this DependencyObject obj, Type type)
        {
            return FindVisualChild(obj, type, false);
        }

        /// <summary>
        /// Finds the visual child.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="type">The type.</param>
        /// <param name="traceTree">if set to <c>true</c> [trace tree].</param>
        /// <returns></returns>
        public static DependencyObject FindVisualChild(this DependencyObject obj, Type type, bool traceTree)
        {
            return FindVisualChild(obj, type, traceTree, 0);
        }

        /// <summary>
        /// Finds the visual child.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="type">The type.</param>
        /// <param name="traceTree">if set to <c>true</c> [trace tree].</param>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        private static DependencyObject FindVisualChild(this DependencyObject obj, Type type, bool traceTree, int level)
        {
            // Depth-first: the first match in child order at any depth wins, not the shallowest
            // one.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // Indentation grows by two spaces per level, e.g. level 2 pads to six characters.
                if (traceTree)
                    Debug.WriteLine("{0}- {1} ({2})", " ".PadLeft((level + 1) * 2), child.GetType(), child is FrameworkElement ? ((FrameworkElement)child).Name : "?");

                // IsInstanceOfType also accepts derived types and interface implementations.
                if (child != null && type.IsInstanceOfType(child))
                {
                    return child;
                }
                else
                {
                    DependencyObject grandChild = FindVisualChild(child, type, traceTree, level + 1);

                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }


        /// <summary>
        /// Finds the visual child by name.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static DependencyObject FindVisualChildByName(this DependencyObject obj, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // Only FrameworkElements carry a Name; the first match depth-first is returned
                // even if the name is duplicated.
                if (child != null && child is FrameworkElement && ((FrameworkElement)child).Name == name)
                {
                    return child;
                }
                else
                {
                    DependencyObject childOfChild = FindVisualChildByName(child, name);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all Adorners of specified type from the UIElement
        /// </summary>
        /// <typeparam name="T">Adorner which implements Adorner</typeparam>
        /// <param name="element"></param>
        public static void RemoveAllAdorners<T>(this UIElement element) where T : Adorner
        {
            // No adorner layer exists until the element sits under an AdornerDecorator, so this is
            // a no-op then.
            var adornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (adornerLayer == null)
                return;
            // GetAdorners returns null rather than an empty array when the element has no
            // adorners.
            var existingAdorners = adornerLayer.GetAdorners(element);
            if (existingAdorners != null)
            {
                for (int i = 0; i < existingAdorners.Length; i++)
                    if (existingAdorners[i] is T)
                        adornerLayer.Remove(existingAdorners[i]);
            }
        }
        
        /// <summary>
        /// Selects the first text box.
        /// in the visual listView
        /// </summary>
        /// <param name="listView">The list view.</param>
        /// <param name="dataObject">The data object.</param>
        public static void SelectFirstTextBox(this ListView listView, object dataObject)
        {
            // The 50 ms delay gives the generator time to create the item container; an item not
            // yet realized after that is silently skipped.
            listView.Dispatcher.DelayedInvoke(TimeSpan.FromMilliseconds(50), new Action(() =>
            {
                // Null when the item is not in the list or is virtualized out of view.
                var container = listView.ItemContainerGenerator.ContainerFromItem(dataObject) as ListViewItem;
                if (container != null)
                {
                    // set the container state to selected
                    container.IsSelected = true;

                    // try finding a visual child that is a child of the container
                    // which corresponds to a TextBox object.  create a reference
                    // to the object
                    var editText = FindVisualChild<TextBox>(container);

                    // if this is not null, select all the text within
                    // and set focus to that text box object
                    if (editText != null)
                    {
                        // Text is selected before focusing so that typing replaces the whole
                        // value.
                        editText.SelectAll();
                        editText.Focus();
                    }
                }
            }));
        }

        /// <summary>
        /// Selects the first text box.
        /// </summary>
        /// <param name="listViewItem">The list view item.</param>
        public static void SelectFirstTextBox(this ListViewItem listViewItem)
        {
            // Delayed so the item's template is applied and its TextBox exists when searched.
            listViewItem.Dispatcher.DelayedInvoke(TimeSpan.FromMilliseconds(50), new Action(() =>
            {
                // set the container state to selected
                listViewItem.IsSelected = true;

                // try finding a visual child that is a child of the container
                // which corresponds to a TextBox object.  create a reference
                // to the object
                var editText = FindVisualChild<TextBox>(listViewItem);

                // if this is not null, select all the text within
                // and set focus to that text box object
                if (editText != null)
                {
                    editText.SelectAll();
                    editText.Focus();
                }
            }));
        }

        public static string DumpControlTemplate (this Control ctrl)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
            };

            var output = new StringBuilder();
            // The writer is never flushed or closed, so ToString may miss buffered output.
            var xmlWriter = XmlWriter.Create(output, settings);

            // Dumps valid xaml for our control, templates and all to the xamlWriter
            XamlWriter.Save(ctrl.Template, xmlWriter);

            // Returns the serialized template XAML, indented for reading.
            return output.ToString();
        }

        /// <summary>
        /// we are forced to use the dispatcher timer since the callback
        /// feature is not available (to the knowledge of the author)
        /// from the built-in tasks from the .net framework.
        /// the way this would be done without a dispatcher timer, is a "callback method"
        /// that would get invoked at the end of the Delay (async) method in system.threading.
        /// 
        /// so they also cannot be canceled.
        /// </summary>
        public static void DelayedInvoke(this Dispatcher dispatcher, TimeSpan timespan, Action action) 
        {
            // Background priority runs the action only after pending layout and input work on the
            // dispatcher.
            var timer = new DispatcherTimer(
                                  DispatcherPriority.Background,
                                  dispatcher)
                              {
                                  Interval = timespan 
                              };

            // Stopping before invoking makes the action run once; an exception from the action
            // still leaves the timer stopped.
            timer.Tick += (sender, e) =>
                              {
                                  ((DispatcherTimer)sender).Stop();
                                  action.Invoke();
                              };

            // The running timer is kept alive by the dispatcher, so no reference needs to be held.
            timer.Start();
        }
    }
}
