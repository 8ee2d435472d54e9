// Stand-in for the BelveNex expression builder's dialog: the view base a host window shows, and a
// plain editor of the expression text that offers the provider's expressions (its variables) for
// insertion.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace BelveNex.ExpressionBuilder
{
    public class PresentationBase : UserControl
    {
        public Window ParentWindow { get; set; }
    }

    public class ExpressionBuilderViewModel
    {
        public ExpressionBuilderViewModel(IExpressionBuilderProvider provider, string expression)
        {
            Expression = expression;
            Expressions = XDocument.Parse(provider.GetExpressionBuilderXML()).Descendants("Expression").Select(e => e.Value).ToList();
        }

        public string Expression { get; set; }

        public IList<string> Expressions { get; }

        public void CleanUp()
        {
        }
    }

    /// <summary>
    /// The expression text, the expressions to insert (double-click), and OK.
    /// </summary>
    public class ExpressionBuilderView : PresentationBase
    {
        public ExpressionBuilderView()
        {
            var text = new TextBox { MinWidth = 300, AcceptsReturn = true };
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(ExpressionBuilderViewModel.Expression)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            var expressions = new ListBox { MinHeight = 100, Margin = new Thickness(0, 8, 0, 0) };
            expressions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ExpressionBuilderViewModel.Expressions)));
            expressions.MouseDoubleClick += (sender, args) =>
            {
                if (expressions.SelectedItem is string expression)
                    text.SelectedText = expression;
            };

            var ok = new Button { Content = "OK", IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), MinWidth = 75 };
            ok.Click += (sender, args) =>
            {
                ParentWindow.DialogResult = true;
                ParentWindow.Close();
            };

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(text);
            panel.Children.Add(expressions);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
