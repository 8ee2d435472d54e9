// Stand-in for the Dissection plugin's binders of activities on a control: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Interactivity
{
    /// <summary>
    /// How a select step selects the control: always, only when the expression holds, or as the
    /// item chosen from a menu or combobox.
    /// </summary>
    public enum SelectAction
    {
        Select,
        SelectIf,
        SelectItem,
    }

    /// <summary>
    /// Which list items a select-list-item step selects: by text (first, last or all matches), at
    /// an index, or all items.
    /// </summary>
    public enum ListItemSelectionMode
    {
        First,
        Last,
        All,
        AtIndex,
        SelectAll,
    }

    /// <summary>
    /// Which of the selected list items a get-selected-list-item step reads.
    /// </summary>
    public enum ListItemQueryMode
    {
        First,
        Last,
        All,
    }

    /// <summary>
    /// Which columns of the selected list items are read.
    /// </summary>
    public enum ListItemQueryColumns
    {
        Selected,
        All,
    }

    /// <summary>
    /// Also the binder of the focus and press activities, which find their control the same way
    /// and carry nothing else.
    /// </summary>
    public class BamMoveMouseToObjectBinder : DissectionBinder
    {
    }

    public class BamGetTextBinder : DissectionBinder
    {
        public string ResultVar { get; set; }
    }

    public class BamSetTextBinder : DissectionBinder
    {
        public string Text { get; set; }
    }

    public class BamCheckBinder : DissectionBinder
    {
        public CheckAction CheckType { get; set; }

        /// <summary>
        /// The condition of CheckIf and UncheckIf.
        /// </summary>
        public string Expression { get; set; }
    }

    public class BamGetItemsBinder : DissectionBinder
    {
        public string ResultVariable { get; set; }
        public string ResultDataset { get; set; }
    }

    public class BamSelectBinder : DissectionBinder
    {
        public SelectAction SelectType { get; set; }

        /// <summary>
        /// The condition of SelectIf.
        /// </summary>
        public string Expression { get; set; }
    }

    public class BamSetSelectedListItemBinder : DissectionBinder
    {
        /// <summary>
        /// The item text, or the index for AtIndex.
        /// </summary>
        public string ActionParam { get; set; }

        public ListItemSelectionMode SelectionMode { get; set; }
    }

    public class BamGetSelectedTreeItemBinder : DissectionBinder
    {
        public string ResultVariable { get; set; }
        public string ResultDataset { get; set; }
    }

    public class BamGetSelectedListItemBinder : DissectionBinder
    {
        public ListItemQueryMode QueryMode { get; set; }
        public ListItemQueryColumns Columns { get; set; }
        public string ResultVariable { get; set; }
        public string ResultDataset { get; set; }
    }
}
