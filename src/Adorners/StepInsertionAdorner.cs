/*
 * Draws a red line along the top edge of a marker rectangle over the adorned element. Hit testing
 * is off, so clicks reach the element below.
 */
#region Imports

using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

#endregion Imports

namespace BelveNex.Recorder.Core.Adorners
{
	public class StepInsertionAdorner : Adorner
	{
		public StepInsertionAdorner(UIElement adornedElement)
			 : base(adornedElement)
		{
			Marker = new Rect(this.AdornedElement.DesiredSize);
			RenderPen = new Pen(new SolidColorBrush(Colors.Red), 1.5);
			IsHitTestVisible = false;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawLine(RenderPen, Marker.TopLeft, Marker.TopRight);
		}

		private Pen RenderPen { get; set; }

		private Rect Marker { get; set; }

		public void SetVerticalPosition(double y)
		{
			// The marker's top-left corner at (0, y) puts the line at height y across the
			// element's rendered width. When the adorner has no AdornerLayer parent, no redraw is
			// requested.
			Marker = new Rect(new Point(0, y), this.AdornedElement.RenderSize);

			var adornerLayer = Parent as AdornerLayer;
			if (adornerLayer != null)
				adornerLayer.Update(AdornedElement);
		}
	}
}
