// Stand-in for the Core plugin's wait binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Core
{
    /// <summary>
    /// The unit of a wait's delay.
    /// </summary>
    public enum DelayUnitMeasure
    {
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
    }
}

namespace BelveNex.Plugins.Core.Binders.Wait
{
    public class WaitTimeBinder : GenericBinder
    {
        /// <summary>
        /// The amount to wait, as entered (a number or an expression).
        /// </summary>
        public string DelayUnits { get; set; }

        public DelayUnitMeasure DelayMeasure { get; set; } = DelayUnitMeasure.Seconds;
    }
}
