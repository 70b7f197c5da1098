/*
 * Specializes the resource strip for tools. It supplies the tool caption and type values, and
 * serves tool records from ParentGantt.Data either by key or by display position.
 */
using System.Windows.Forms;

using ObneTecLocalization;

namespace GalnoVik
{
    public class GalnoVikToolStrip : GalnoVikResourceStrip
    {
        protected override string Caption
        {
            get { return L.Tools; }
        } // Caption

        public override GalnoVikStripType StripType
        {
            get { return GalnoVikStripType.Tools; }
        } // StripType

        public override GalnoVikResourceType ResourceType
        {
            get { return GalnoVikResourceType.Tools; }
        }

        public override int ResourceRecordCount
        {
            // The row count is read from the Gantt's tool collection on each access, so it follows
            // that collection's current size.
            get { return ParentGantt.Data.ToolRecords.Count; }
        } // ResourceRecordCount

        private System.ComponentModel.IContainer components = null;

        public GalnoVikToolStrip()
        {
            InitializeComponent();
        }

        public override GalnoVikIResourceRecord GetResourceRecordByKey(string key)
        {
            return ParentGantt.Data.ToolRecords[key];
        }

        /// <summary>
        /// The position follows the sort option. In alphabetical mode, or when the date-ordered
        /// list has not been built, it indexes ToolRecords.Values; otherwise it indexes the list
        /// ordered by first allocated date. The collection used must hold at least index + 1
        /// entries.
        /// </summary>
        public override GalnoVikIResourceRecord GetResourceRecordByIndex(int index)
        {
            if ((ParentGantt.Options.ResourceSortMode == GalnoVikOptions.ResourceSortModes.Alphabetically) ||
                (ParentGantt.Data.ToolRecordsOrderedByFirstAllocatedDate == null))
                return ParentGantt.Data.ToolRecords.Values[index];
            else
                return ParentGantt.Data.ToolRecordsOrderedByFirstAllocatedDate[index];
        } // GetResourceRecordByIndex

        /// <summary>
        /// Disposes the designer container first, then runs the base strip's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        } // Dispose

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GalnoVikToolStrip
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "GalnoVikToolStrip";
            this.ResumeLayout(false);

        }
        #endregion
    } // GalnoVikToolStrip
}
