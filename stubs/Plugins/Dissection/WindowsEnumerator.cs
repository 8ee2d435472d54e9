// Stand-in for the Dissection plugin's window enumerator: it lists the titles of the open top-level
// windows through the accessibility engine, which finds no window on Linux, so the list is empty.
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins.Dissection
{
    public static class WindowsEnumerator
    {
        public static IEnumerable<string> AvailableWindows()
        {
            return Enumerable.Empty<string>();
        }
    }
}
