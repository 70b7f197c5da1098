using System;
using System.Collections.Generic;
using System.Drawing;

using BxLib;
using BxLibCore;
using SAPbouiCOM;

using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.MRPBAL;


namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Handles the showing of the results of MRP run to the user
    /// <para>Contains methods for the requirements grid</para>
    /// </summary>
    public class MRPResultsGridUI : MRPResultsGridUIBase
    {
        
        /// <summary>
        /// Contains the information about the focus cells 
        /// </summary>
        protected class FocusedItemData
        {
            /// <summary>
            /// Grid row
            /// </summary>
            public int Item;
            /// <summary>
            /// Grid column
            /// </summary>
            public object Column;
            /// <summary>
            /// Color of cell
            /// </summary>
            public UInt32 Color;
            /// <summary>
            /// Font needs to be bold
            /// </summary>
            public bool Bold;
            /// <summary>
            /// Cell has a button
            /// </summary>
            public bool HasButton;
       
        }
        ///<summary>Variable to store focused items</summary>
        protected List<FocusedItemData> myHighlightedItems;
        /// <summary>
        /// Maps a string key to an int; it is not read anywhere in this class.
        /// </summary>
        protected BxDictionary<string, int> myItemsIDMap;

        /// <summary>
        /// Constructor for MRPResultsGridUI 
        /// </summary>
        /// <param name="app">Instance of ValmeTor</param>
        /// <param name="mrpStats">Instance of BxPPSMRPStatistics, contains the processed MRP data</param>
        public MRPResultsGridUI(ValmeTor app, BxPPSMRPStatistics mrpStats)
            : base(app, mrpStats)
        {
            
        }
        
        /// <summary>
        /// The first four grid columns stay fixed while the user scrolls horizontally.
        /// </summary>
        protected override int LockedColumns { get { return 4; } }

        

        /// <summary>
        /// Returns color value for R,G,B values in a UInt32 data type
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        protected UInt32 RGB(byte r, byte g, byte b)
        {
            // Packs the channels as 0x00BBGGRR, red in the low byte; for example r=255, g=128, b=0
            // gives 0x000080FF, which is 33023.
            return (UInt32)(((UInt32)r) + ((UInt32)g << 8) + ((UInt32)b << 16));
        }

        /// <summary>
        /// Returns color value in a UInt32 data type
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected UInt32 RGB(System.Drawing.Color c)
        {
            // Only R, G and B are used; the alpha channel of the Color is dropped.
            return RGB(c.R, c.G, c.B);
        }



        /// <summary>
        /// Returns whether the given cell is highlighted
        /// </summary>
        /// <param name="item">Grid row</param>
        /// <param name="col">Column data</param>
        /// <returns></returns>
        public bool IsHighlighted(int item, object col)
        {
            // Throws if myHighlightedItems has not been assigned. Column is compared by reference
            // (object ==), so the caller must pass the same column instance that was stored, not
            // an equal copy.
            foreach (var highlightedItem in myHighlightedItems)
                if (highlightedItem.Item == item && highlightedItem.Column == col)
                    return true;
            return false;
        }

    }
}
