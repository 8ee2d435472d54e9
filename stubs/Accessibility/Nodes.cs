// Stand-in for the BelveNex accessibility engine's object model: windows, the nodes (controls) in
// them and their properties. No engine runs here, so nothing creates them but their callers.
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

    public interface IWindow : IDisposable
    {
        IntPtr Handle { get; }
        string Title { get; }
        string Class { get; }
    }

    public interface INode
    {
        IWindow Window { get; }
        IEnumerable<AccessibleProperty> Properties { get; }
    }
}
