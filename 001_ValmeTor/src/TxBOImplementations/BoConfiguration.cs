namespace TxBOImplementations
{
    /// <summary>
    /// Settings the business-object layer reads while it works on documents; the add-on copies
    /// them in from its configuration when it starts (ValmeTor.InitializeBoConfiguration).
    /// </summary>
    public class BoConfiguration
    {
        /// <summary>Make-to-order recommendations are grouped automatically (setting MTOAGRP).</summary>
        public bool MTOAutoGroup { get; set; }

        /// <summary>Days ahead that sales quotations are planned for (setting MTOQHO, 90 by default).</summary>
        public int MTOQuotationHorizon { get; set; } = 90;

        /// <summary>The warehouse-management interface is in use: production documents carry its data.</summary>
        public bool PMXInterfaceEnabled { get; set; }
    }
}
