/*
 * Subclasses ButtonBase without adding any members or behavior of its own.
 */
using System.Windows.Controls.Primitives;

namespace BelveNex.Recorder.Core.Controls
{
	public class PlainButton : ButtonBase
	{
	}
}
