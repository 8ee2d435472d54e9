// Stand-in for the BelveNex expression builder's dialog content: the view base a host window
// shows and the view model it cleans up on closing. No expression editor is shown here.
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.ExpressionBuilder
{
    public class PresentationBase : UserControl
    {
        public Window ParentWindow { get; set; }
    }

    public class ExpressionBuilderViewModel
    {
        public void CleanUp()
        {
        }
    }
}
