namespace BxLib
{
    /// <summary>How high a component is.</summary>
    public enum BxItemVerticalStyle
    {
        /// <summary>All the height that is left below the components above.</summary>
        Fill,
    }

    /// <summary>Where a component goes in its row.</summary>
    public enum BxLayoutPosition
    {
        /// <summary>After the components before it, from the left.</summary>
        Left,
    }

    /// <summary>Column layouts of an item box, as its column count.</summary>
    public enum LayoutColumnsEnum
    {
        /// <summary>One column: a label and its field per row.</summary>
        LABEL_AND_EDIT = 1,
    }

    /// <summary>Where a form opened from another one appears; the value is the form's box stack count.</summary>
    public enum ChildFormPosition
    {
        /// <summary>Over the middle of the client's main window.</summary>
        CenterMainForm = 1,
    }

    /// <summary>Flags of a labeled item beyond BxLabeledItem.FLAG_*.</summary>
    public enum BxFlags : uint
    {
        /// <summary>The data entry item can not be edited.</summary>
        DataEntryReadOnly = 4096u,
    }
}
