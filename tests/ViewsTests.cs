/*
 * Checks the hold/release key list that MultiSelectUtility builds: five modifier keys in a fixed
 * order with only Shift selected. Each call returns new item objects, so a selection made on one
 * list never carries over to the next.
 */
using System.Linq;
using BelveNex.Recorder.Core.Controls;
using Xunit;

namespace BelveNex.Recorder.Core.Tests
{
    public class ViewsTests
    {
        public ViewsTests()
        {
            // Registers the service-locator services before any view code runs.
            TestServices.Register();
        }

        [Fact]
        public void HoldReleaseKeysOfferTheFiveModifiersWithShiftCheckedInAFreshListEachTime()
        {
            var first = MultiSelectUtility.GetHoldReleaseKeys();
            Assert.Equal(new[] { "SHIFT", "CTRL", "ALTGR", "ALT", "WINKEY" }, first.Select(k => k.ItemValue));
            Assert.Equal(new[] { "Shift" }, first.Where(k => k.IsSelected).Select(k => k.DisplayName));

            // One step's choice must not show up in the next step's list.
            first[1].IsSelected = true;
            var second = MultiSelectUtility.GetHoldReleaseKeys();
            Assert.False(second[1].IsSelected);
            Assert.DoesNotContain(second, k => first.Contains(k));
        }
    }
}
