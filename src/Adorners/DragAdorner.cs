#region Imports

using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

#endregion Imports

namespace BelveNex.Recorder.Core.Adorners
{
	/// <summary>
	/// Draws an image of the dragged element with its top-left corner at the offsets. It is not
	/// hit-testable, so drop events reach the element beneath.
	/// </summary>
	public class DragAdorner : Adorner
	{
		public DragAdorner(UIElement adornedElement, UIElement dragElement, double opacity)
			 : base(adornedElement)
		{
			ImageBrush = new VisualBrush(dragElement) { Opacity = opacity };
			ImageSize = dragElement.RenderSize;
			IsHitTestVisible = false;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawRectangle(ImageBrush, null, new Rect(new Point(m_LeftOffset, m_TopOffset), ImageSize));
		}

		private Brush ImageBrush { get; set; }

		private Size ImageSize { get; set; }

		private double m_LeftOffset;
		private double m_TopOffset;

		/// <summary>
		/// In the adorned element's coordinates.
		/// </summary>
		public double LeftOffset
		{
			set { m_LeftOffset = value; InvalidateVisual(); }
		}

		public double TopOffset
		{
			set { m_TopOffset = value; InvalidateVisual(); }
		}
	}
}
