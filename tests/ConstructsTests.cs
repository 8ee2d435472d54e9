/*
 * Checks how the browser binder construct turns a browser element selection into the locator
 * settings of a binder. Each test loads a selection or an existing binder into a new construct and
 * then populates a binder from it. The tests then read back which lookup is switched on (id, then
 * name, then tag with attributes), the match index, whether a second selection replaces the first,
 * whether a loaded binder keeps its attributes, and the rejection of a selection that carries no
 * element.
 */
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.Constructs;
using Xunit;

namespace BelveNex.Recorder.Core.Tests
{
    public class ConstructsTests
    {
        private static BrowserBinder Locate(Dictionary<string, string> attributes, int matchIndex)
        {
            // Always reports an "input" element at DOM path "frame/0" and populates a fresh
            // binder, so every value the test reads was written by the construct.
            var construct = new BrowserBinderConstruct();
            construct.LoadFromSelection(new BrowserSelectionEndedEventArgs
            {
                Element = new LocatedElement("input", attributes, "frame/0"),
                MatchIndex = matchIndex
            });
            var binder = new BrowserBinder();
            construct.PopulateBinderForAMLCreation(binder);
            return binder;
        }

        [Fact]
        public void ElementIsLocatedByIdThenNameThenTagAndAttributes()
        {
            // An id wins over a name: Name stays null, tag and attribute lookups stay off, and
            // match index 3 turns on the specific match and is written as the string "3".
            var byId = Locate(new Dictionary<string, string> { ["id"] = "user", ["name"] = "login", ["class"] = "wide" }, 3);
            Assert.Equal(("frame/0", "user", null, true, false, false), (byId.DomPath, byId.Id, byId.Name, byId.IsFindByIdEnabled, byId.IsFindByNameEnabled, byId.IsFindByTagEnabled));
            Assert.Empty(byId.Attributes);
            Assert.True(byId.UseSpecificMatch);
            Assert.Equal("3", byId.MatchIndex);

            // A whitespace-only id counts as no id, so the name is used; match index 0 leaves the
            // specific match off and MatchIndex empty.
            var byName = Locate(new Dictionary<string, string> { ["id"] = " ", ["name"] = "login" }, 0);
            Assert.Equal(("login", false, true), (byName.Name, byName.IsFindByIdEnabled, byName.IsFindByNameEnabled));
            Assert.False(byName.UseSpecificMatch);
            Assert.Equal(string.Empty, byName.MatchIndex);

            // With neither id nor name, the tag and attribute lookups are used; the empty "value"
            // attribute is dropped and the other two come out as class then type, not in the order
            // given.
            var byTag = Locate(new Dictionary<string, string> { ["type"] = "text", ["class"] = "wide", ["value"] = "" }, 1);
            Assert.Equal(("input", true, true), (byTag.Tag, byTag.IsFindByTagEnabled, byTag.IsFindByAttributeEnabled));
            Assert.Equal(new[] { "class=wide", "type=text" }, byTag.Attributes.Select(a => a.Name + "=" + a.Value));
        }

        [Fact]
        public void NewSelectionReplacesTheEarlierLocator()
        {
            var construct = new BrowserBinderConstruct();
            construct.LoadFromSelection(new BrowserSelectionEndedEventArgs { Element = new LocatedElement("input", new Dictionary<string, string> { ["id"] = "user" }, "frame/0") });
            // The second selection has only a name, so the id from the first selection must be
            // cleared and its lookup switched off.
            construct.LoadFromSelection(new BrowserSelectionEndedEventArgs { Element = new LocatedElement("input", new Dictionary<string, string> { ["name"] = "login" }, "frame/0") });
            var binder = new BrowserBinder();
            construct.PopulateBinderForAMLCreation(binder);
            Assert.Equal((null, false, "login", true), (binder.Id, binder.IsFindByIdEnabled, binder.Name, binder.IsFindByNameEnabled));
        }

        [Fact]
        public void LoadedBinderKeepsItsAttributesWhenPopulatedBack()
        {
            var binder = new BrowserBinder { IsFindByAttributeEnabled = true, Attributes = { new HtmlAttribute { Name = "class", Value = "wide" } } };
            var construct = new BrowserBinderConstruct();
            construct.LoadFromIncomingAML(binder);
            // Populating the same binder that was loaded must leave exactly its one attribute,
            // neither dropped nor added twice.
            construct.PopulateBinderForAMLCreation(binder);
            Assert.Equal(new[] { "class=wide" }, binder.Attributes.Select(a => a.Name + "=" + a.Value));
        }

        [Fact]
        public void SelectionWithoutElementIsRejected()
        {
            var construct = new BrowserBinderConstruct();
            // Selection arguments with no Element set are refused with ArgumentNullException.
            Assert.Throws<System.ArgumentNullException>(() => construct.LoadFromSelection(new BrowserSelectionEndedEventArgs()));
        }
    }
}
