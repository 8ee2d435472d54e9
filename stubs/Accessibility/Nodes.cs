// Stand-in for the BelveNex accessibility engine's object model: windows, the nodes (controls) in
// them, their properties and the capabilities a control offers. No engine runs here, so nothing
// creates them but their callers.
using System;
using System.Collections.Generic;

namespace BelveNex.Accessibility
{
    public class AccessibleProperty
    {
        public AccessibleProperty(string name, string value, bool isEnabled)
        {
            Name = name;
            Value = value;
            IsEnabled = isEnabled;
        }

        public string Name { get; }
        public string Value { get; }
        public bool IsEnabled { get; }
    }

    public class BoundingRect
    {
        public BoundingRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }

    public interface IWindow : IDisposable
    {
        IntPtr Handle { get; }
        string Title { get; }
        string Class { get; }
        INode GetAtScreenCoords(int x, int y);
    }

    public interface INode
    {
        IWindow Window { get; }
        INode Parent { get; }
        IEnumerable<INode> Children { get; }
        BoundingRect BoundingRectangle { get; }
        IEnumerable<AccessibleProperty> Properties { get; }
        IEnumerable<AccessibleProperty> BrowserProperties { get; }
    }

    // What a control offers, as the engine reports it.
    public interface IShowable : INode { }
    public interface ISelectableContainer : INode { }
    public interface ISelectable : INode { }
    public interface IListView : INode { }
    public interface IGrid : INode { }
    public interface ITable : INode { }
    public interface ITreeView : INode { }
    public interface IEditableText : INode { }
    public interface ICheckable : INode { }

    public interface IReadOnlyText : INode
    {
        string Text { get; }
    }
}
