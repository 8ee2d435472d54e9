// Stand-in for the BelveNex accessibility UI's selection events (what a selector reports while the
// user picks a control or a point) and its highlight rectangle, which draws nothing here.
using System;
using System.Drawing;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Utilities.WinApi;

namespace BelveNex.Accessibility.UI
{
    public class ObjectSelectionStartedEventArgs : EventArgs
    {
    }

    public class ObjectSelectionChangedEventArgs : EventArgs
    {
        public ObjectSelectionChangedEventArgs(INode node)
        {
            Selected = node;
        }

        public INode Selected { get; set; }
        public bool IsSelectable { get; set; }
    }

    public class ObjectSelectionEndedEventArgs : EventArgs
    {
        public INode Selected { get; set; }
        public LiveNodeBinding ShowableContext { get; set; }
    }

    public class PositionSelectionEndedEventArgs : EventArgs
    {
        public int MouseX { get; set; }
        public int MouseY { get; set; }
        public int WindowX { get; set; }
        public int WindowY { get; set; }
        public IWindow Window { get; set; }
    }

    public delegate void OnObjectSelectionStarted(object sender, ObjectSelectionStartedEventArgs e);
    public delegate void OnObjectSelectionChanged(object sender, ObjectSelectionChangedEventArgs args);
    public delegate void OnObjectSelectionEnded(object sender, ObjectSelectionEndedEventArgs args);
    public delegate void OnPositionSelectionEnded(object sender, PositionSelectionEndedEventArgs args);

    public class HighlightRectangle
    {
        public bool IsVisible { get; set; }
        public RECT Location { get; set; }

        public void SetColor(Color color)
        {
        }
    }
}
