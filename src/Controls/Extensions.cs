/*
 * Extension helpers for WPF element trees and dispatching. Some walk up the visual tree to find an
 * ancestor or a data context. Others walk down the visual or logical tree to find typed or named
 * descendants. The rest remove adorners, dump a control template as XAML, or run an action once
 * after a delay. The downward searches are recursive and depth-first, in child order. The two
 * SelectFirstTextBox overloads combine DelayedInvoke with FindVisualChild to select and focus a
 * text box later on the element's dispatcher.
 */
using BelveNex.Resources.Recorder;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;


namespace BelveNex.Recorder.Core.Controls
{
    public static class Extensions
    {
        /// <summary>
        /// Checks current itself before its parents, so an element that is already a T is returned
        /// as is. GetParent throws for objects that are not a Visual or Visual3D, such as content
        /// elements; that case and reaching the root both end in null.
        /// </summary>
        public static T FindVisualAncestor<T>(this DependencyObject current)
           where T : DependencyObject
        {
            do
            {
                if (current is T p)
                    return p;
                try
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                catch
                {
                    return null;
                }
            }
            while (current != null);

            return null;
        }

        public static T FindViewModel<T>(this FrameworkElement element)
        {
            return FindViewModel<T>(element, 0);
        }

        /// <summary>
        /// Walks up the visual tree, counting distinct data contexts of type T, and returns the one
        /// found after ignoreFirstN have been skipped. Children inherit their parent's DataContext,
        /// so a context is counted only when it differs by reference from the last one counted.
        /// Example with ignoreFirstN 1: element and parent share A and the grandparent has B. A
        /// drops the count to 0, the parent's A is skipped, and B drops it to -1 and is returned.
        /// The walk gives default once a parent is not a FrameworkElement.
        /// </summary>
        public static T FindViewModel<T>(this FrameworkElement element, int ignoreFirstN)
        {

            FrameworkElement el = element;
            object lastDC = null;
            do
            {
                if (el.DataContext is T && el.DataContext != lastDC)
                {
                    lastDC = el.DataContext;
                    ignoreFirstN--;
                }
                if (ignoreFirstN < 0) return (T)el.DataContext;
                var par = VisualTreeHelper.GetParent(el);
                if (!(par is FrameworkElement))
                {
                    return default(T);
                }
                el = (FrameworkElement)par;
            } while (el != null);
            return default(T);
        }


        /// <summary>
        /// Searches the logical tree for child elements of the specified type.
        /// Children of a matching element are not searched.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject parent)
           where T : DependencyObject
        {
            if (parent == null)
                yield break;

            // GetChildren can return plain objects such as strings for text content, so only
            // DependencyObjects are searched.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is T childType)
                {
                    yield return childType;
                }
                else
                {
                    foreach (var childOfChild in FindLogicalChildren<T>(child))
                        yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Unlike FindLogicalChildren, a match is yielded and its own children are still searched,
        /// so nested matches come out in pre-order, each parent before its descendants.
        /// </summary>
        public static IEnumerable<T> FindAllLogicalChildren<T>(this DependencyObject parent)
           where T : DependencyObject
        {
            if (parent == null)
                yield break;

            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {

                if (child is T childType)
                    yield return childType;

                foreach (var childOfChild in FindAllLogicalChildren<T>(child))
                    yield return childOfChild;
            }
        }

        /// <summary>
        /// Searches all visual children for child elements of the specified 
        /// type, without constraining the type to DependencyObject.
        /// </summary>
        /// <returns>an empty sequence if nothing found</returns>
        public static IEnumerable<T> FindVisualChildrenWeak<T>(this DependencyObject parent)
        {
            if (parent == null)
                yield break;

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // T is unconstrained so it can be an interface; the cast goes through object
                // because a DependencyObject cannot be converted straight to an unconstrained type
                // parameter.
                if (child is T)
                    yield return (T)(object)child;
                else
                {
                    foreach (var childOfChild in FindVisualChildrenWeak<T>(child))
                        yield return childOfChild;
                }
            }
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent)
           where T : DependencyObject
        {
            if (parent == null)
                yield break;

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T childType)
                    yield return childType;
                else
                {
                    foreach (var childOfChild in FindVisualChildren<T>(child))
                        yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Returns the first match in depth-first pre-order, or null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject obj)
           where T : DependencyObject
        {

            return (T)FindVisualChild(obj, typeof(T));
        }

        /// <summary>
        /// Uses weak typing to find a given child object
        /// </summary>
        public static DependencyObject FindVisualChild(this DependencyObject obj, Type type)
        {
            return FindVisualChild(obj, type, false, 0);
        }

        public static DependencyObject FindVisualChild(this DependencyObject obj, Type type, bool traceTree)
        {
            return FindVisualChild(obj, type, traceTree, 0);
        }
        /// <summary>
        /// Each child is tested and then its whole subtree is searched before the next sibling, so
        /// a deeper match in an earlier branch wins over a later direct child; level only sets the
        /// trace indentation.
        /// </summary>
        private static DependencyObject FindVisualChild(this DependencyObject obj, Type type, bool traceTree, int level)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                // Trace lines are indented by (level + 1) * 2 spaces, so direct children get 2 and
                // grandchildren 4; children without a FrameworkElement name print as ?.
                if (traceTree)
                    Debug.WriteLine("{0}- {1} ({2})",
                        " ".PadLeft((level + 1) * 2), child.GetType(),
                        (child as FrameworkElement)?.Name ?? "?");

                if (child != null && type.IsInstanceOfType(child))
                {
                    return child;
                }
                var childItem = child.FindVisualChild(type, traceTree, level + 1);
                if (childItem != null)
                    return childItem;
            }

            return null;
        }

        /// <summary>
        /// Same depth-first order as FindVisualChild; Name must equal the given string exactly,
        /// case included, and the first hit is returned.
        /// </summary>
        public static DependencyObject FindVisualChildByName(this DependencyObject obj, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is FrameworkElement && (child as FrameworkElement).Name == name)
                {
                    return child;
                }
                var childItem = child.FindVisualChildByName(name);
                if (childItem != null)
                    return childItem;
            }

            return null;
        }

        /// <summary>
        /// Only adorners that are a T are removed, others on the element stay; GetAdorners gives
        /// null when the element has none, hence the check.
        /// </summary>
        public static void RemoveAllAdorners<T>(this UIElement element) where T : Adorner
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element);
            if (adorners != null)
                for (int i = 0; i < adorners.Length; i++)
                    if (adorners[i] is T)
                        layer.Remove(adorners[i]);
        }

        /// <summary>
        /// select first TextBox inside the listViewItem given by the DataObject 
        /// within the given ListView by FindVisualChild<TextBox>
        /// </summary>
        public static void SelectFirstTextBox(this ListView listView, object dataObject)
        {
            // WORKAROUND:
            // Binding IsSelected="True" has the visual effect of 
            //   selecting it, but we want to ensure that
            //   the selected item gets keyboard focus too.
            DelayedInvoke(listView.Dispatcher,
                TimeSpan.FromMilliseconds(50), () =>
                {
                    // ContainerFromItem gives null when no container exists for the item yet, for
                    // instance while virtualized, and then nothing is selected or focused.
                    var listViewItem = listView.ItemContainerGenerator.ContainerFromItem(dataObject) as ListViewItem;
                    if (listViewItem != null)
                    {
                        listViewItem.IsSelected = true;
                        var tb = FindVisualChild<TextBox>(listViewItem);
                        if (tb != null)
                        {
                            tb.SelectAll();
                            tb.Focus();
                        }
                    }
                });
        }

        public static void SelectFirstTextBox(this ListViewItem listViewItem)
        {
            // WORKAROUND:
            // Binding IsSelected="True" has the visual effect of 
            //   selecting it, but we want to ensure that
            //   the selected item gets keyboard focus too.
            DelayedInvoke(listViewItem.Dispatcher,
                TimeSpan.FromMilliseconds(50), () =>
                {
                    listViewItem.IsSelected = true;
                    var tb = FindVisualChild<TextBox>(listViewItem);
                    if (tb != null)
                    {
                        tb.SelectAll();
                        tb.Focus();
                    }
                });
        }


        public static string DumpControlTemplate(this Control ctrl)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            StringBuilder sb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(sb, settings);

            // Serializes the control's current Template through an indenting XmlWriter into the
            // builder, giving readable XAML text.
            XamlWriter.Save(ctrl.Template, xmlw);
            return sb.ToString();
        }

        public static void DelayedInvoke(this Dispatcher dispatcher, TimeSpan timespan, Action action)
        {
            var dt = new DispatcherTimer(DispatcherPriority.Background, dispatcher);
            dt.Interval = timespan;
            // The timer stops on its first tick before the action runs, so the action fires once,
            // on the dispatcher's thread, after about timespan at Background priority.
            dt.Tick += (sender, e) =>
            {
                ((DispatcherTimer)sender).Stop();
                action.Invoke();
            };
            dt.Start();

        }
    }
}
