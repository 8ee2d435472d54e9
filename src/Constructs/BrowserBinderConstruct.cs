using System;
using System.Collections.Generic;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Plugins.Dissection.Shelob;

namespace BelveNex.Recorder.Core.Constructs
{
    /// <summary>
    /// This class serves as information translator between our browser-based binder to a normal c# class.  This conduit will then take this data
    /// to a browser-selenium binder object to be used by our task and later saved.
    /// </summary>
    public class BrowserBinderConstruct
    {
        public BrowserBinderConstruct()
        {
            // Make sure out data is null initially.
            ParentTable = null;
        }

        /// <summary>
        /// Gets and sets our parent table binder (only if it exists).
        /// </summary>
        public BrowserBinderConstruct ParentTable { get; private set; }

        /// <summary>
        /// Returns whether our ParentTable binder object is valid.
        /// </summary>
        public bool IsParentTableAvailable => ParentTable != null;

        /// <summary>
        /// Gets and sets the DOM path we found our element in
        /// </summary>
        private string FramePath { get; set; }

        /// <summary>
        /// Gets and sets the Html Element id 
        /// </summary>
        private string Id { get; set; }

        /// <summary>
        /// Gets and sets the Html Element's name
        /// </summary>
        private string Name { get; set; }

        /// <summary>
        /// Gets and sets the Html Element's tag name
        /// </summary>
        private string Tag { get; set; }

        /// <summary>
        /// Gets and sets the Html Element's inner Text
        /// </summary>
        private string Content { get; set; }

        /// <summary>
        /// Gets and sets which match index to grab from results
        /// </summary>
        private string MatchIndex { get; set; }

        /// <summary>
        /// Gets and sets the Html Element's attributes (like class, type etc.)
        /// </summary>
        private IList<HtmlAttribute> Attributes { get; set; }

        /// <summary>
        /// Gets and sets if we should attempt to use Id when seeking out results
        /// </summary>
        private bool IsFindByIdEnabled { get; set; }
        
        /// <summary>
        /// Gets and sets if we should attempt to use Name when seeking out results
        /// </summary>
        private bool IsFindByNameEnabled { get; set; }

        /// <summary>
        /// Gets and sets if we should attempt to use Tag Name when seeking out results
        /// </summary>
        private bool IsFindByTagEnabled { get; set; }

        /// <summary>
        /// Gets and sets if we should attempt to use any of the Attribute values when seeking out results
        /// </summary>
        private bool IsFindAttributeEnabled { get; set; }

        /// <summary>
        /// Gets and sets if we should attempt to use our inner Text value when seeking out results
        /// </summary>
        private bool IsFindByContentEnabled { get; set; }

        /// <summary>
        /// Gets and sets if we should want to use the specific MatchIndex when seeking out results
        /// </summary>
        private bool UseSpecificMatch { get; set; }

        /// <summary>
        /// Loads data from our provided BrowserSelection args object (This is always the "newest" selection.).
        /// This also populates the binders from our collection for us.
        /// </summary>
        /// <param name="args"></param>
        public void LoadFromSelection(BrowserSelectionEndedEventArgs args)
        {
            // Both checks run before anything is loaded, so a rejected call leaves the previous
            // state untouched.
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            if (args.Element == null)
                throw new ArgumentNullException(nameof(args.Element));

            // Load builds a new Attributes list, so attributes from an earlier selection are not
            // carried over.
            Load(args.Element, args.MatchIndex);

            // The parent table is rebuilt or cleared on every selection, so a table found for an
            // earlier element never sticks to a new one.
            if (args.ParentTableElement != null)
            {
                ParentTable = new BrowserBinderConstruct();
                ParentTable.Load(args.ParentTableElement, args.ParentTableMatchIndex);
            }
            else
            {
                ParentTable = null;
            }
        }

        /// <summary>
        /// Loads incoming AML generate a construct to be used for population of a binder.
        /// This is only used for matches loaded from data, not if a new selection arrives.
        /// </summary>
        /// <param name="browserBinder"></param>
        public void LoadFromIncomingAML(BrowserBinder browserBinder)
        {
            // Make sure we didn't have previous data loaded
            ParentTable = null;
            Id = Name = Tag = Content = MatchIndex = null;

            // Always load our DOM path
            FramePath = browserBinder.DomPath;

            // Get Id if enabled
            IsFindByIdEnabled = browserBinder.IsFindByIdEnabled;
            if (IsFindByIdEnabled)
            {
                Id = browserBinder.Id;
            }

            // Get Name if enabled
            IsFindByNameEnabled = browserBinder.IsFindByNameEnabled;
            if (IsFindByNameEnabled)
            {
                Name = browserBinder.Name;
            }

            // Get Tag if enabled
            IsFindByTagEnabled = browserBinder.IsFindByTagEnabled;
            if (IsFindByTagEnabled)
            {
                Tag = browserBinder.Tag;
            }

            // Get Attributes
            IsFindAttributeEnabled = browserBinder.IsFindByAttributeEnabled;
            // When attribute matching is off the list is still replaced with an empty one, so
            // PopulateBinderForAMLCreation can iterate it without a null check. A copy is kept, so
            // populating that same binder back does not clear the construct's list with its own.
            if (IsFindAttributeEnabled)
            {
                Attributes = new List<HtmlAttribute>(browserBinder.Attributes);
            }
            else
            {
                Attributes = new List<HtmlAttribute>();
            }

            // Get inner Text if enabled
            IsFindByContentEnabled = browserBinder.IsFindByContentEnabled;
            if (IsFindByContentEnabled)
            {
                Content = browserBinder.Content;
            }

            // Get MatchIndex
            UseSpecificMatch = browserBinder.UseSpecificMatch;
            if (UseSpecificMatch)
            {
                MatchIndex = browserBinder.MatchIndex;
            }
        }

        /// <summary>
        /// Pushes all our locally stored data into the provided binder.
        /// </summary>
        /// <param name="binder"></param>
        public void PopulateBinderForAMLCreation(BrowserBinder binder)
        {
            // Every value is copied regardless of its Find flag; the flags are copied alongside
            // them.
            binder.DomPath = FramePath;
            binder.Id = Id;
            binder.Name = Name;
            binder.Tag = Tag;
            binder.Content = Content;
            binder.MatchIndex = MatchIndex;
            binder.UseSpecificMatch = UseSpecificMatch;
            binder.IsFindByTagEnabled = IsFindByTagEnabled;
            binder.IsFindByNameEnabled = IsFindByNameEnabled;
            binder.IsFindByIdEnabled = IsFindByIdEnabled;
            binder.IsFindByAttributeEnabled = IsFindAttributeEnabled;
            binder.IsFindByContentEnabled = IsFindByContentEnabled;
            // Clearing first makes the binder hold exactly this construct's attributes instead of
            // adding to its earlier list. Attributes is only set by Load or LoadFromIncomingAML,
            // so one of them has to run before this method.
            binder.Attributes.Clear();
            foreach (var attribute in Attributes)
            {
                binder.Attributes.Add(attribute);
            }
        }

        /// <summary>
        /// Main point of collecting and storing all our normal data from a selection.
        /// This data then resides in this construct, ready to be copied into a binder if needed.
        /// </summary>
        /// <param name="locatedElement"></param>
        /// <param name="matchIndex"></param>
        private void Load(LocatedElement locatedElement, int matchIndex)
        {
            Attributes = new List<HtmlAttribute>();
            FramePath = locatedElement.Path;
            // Locators of an earlier selection are dropped, so only this element's are kept.
            Id = Name = Tag = null;

            // Locator priority: a non-blank Id is used alone, otherwise a non-blank Name alone,
            // and only when both are blank are Tag and the common attributes collected. An element
            // with id "a" and name "b" gets Id only.
            if (!string.IsNullOrWhiteSpace(locatedElement.Id))
            {
                Id = locatedElement.Id;
            }
            else if (!string.IsNullOrWhiteSpace(locatedElement.Name))
            {
                Name = locatedElement.Name;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(locatedElement.Tag))
                {
                    Tag = locatedElement.Tag;
                }

                // From the static list, pull off the attributes that are set
                foreach (string attrName in HtmlAttribute.SeleniumCommonAttributes)
                {
                    // Try and get the value
                    string attrValue = locatedElement.GetAttribute(attrName);

                    // All of the entries in this array must have a valid,
                    // non-whitespace value
                    if (string.IsNullOrWhiteSpace(attrValue))
                        continue;

                    // Attributes keep the order of SeleniumCommonAttributes; blank values were
                    // skipped above.
                    Attributes.Add(new HtmlAttribute { Name = attrName, Value = attrValue });
                }
            }

            // Each Find flag is derived from whether its field holds a value, so flags and values
            // agree after a new selection.
            IsFindByIdEnabled = !string.IsNullOrEmpty(Id);
            IsFindByNameEnabled = !string.IsNullOrEmpty(Name);
            IsFindByTagEnabled = !string.IsNullOrEmpty(Tag);
            IsFindAttributeEnabled = Attributes.Count > 0;
            IsFindByContentEnabled = false; // Content matching is always kept off for new selections.
            // Only an index above zero counts as a specific match: 3 becomes "3", while 0 or a
            // negative index leaves MatchIndex as an empty string.
            UseSpecificMatch = matchIndex > 0;
            MatchIndex = UseSpecificMatch ? matchIndex.ToString() : string.Empty;
        }
    }
}
