/*
 * Keeps a straight-line history of cloneable snapshots with a pointer to the current one. Add
 * throws away any redo entries beyond the pointer before appending; Undo and Redo only move the
 * pointer. CurrentUndoStateItem returns a clone of the entry under the pointer.
 * GalnoVikUndoStateItem is the snapshot type, a map from keys to relocated elements.
 */
using System;
using System.Collections.Generic;

namespace GalnoVik
{
    public class GalnoVikUndoHandler<T> where T: ICloneable
    {
        protected List<T> myUndoStack;
        protected int myUndoStackPointer;
        protected bool myIsDirtyTopStateItem;
        protected T myCurrentUndoStateItem;

        /// <summary>
        /// The default state sits at index 0 and is never removed, so undo stops there and Empty
        /// returns to it.
        /// </summary>
        public GalnoVikUndoHandler(T defaultUndoState)
        {
            myUndoStack = new List<T>();
            myUndoStack.Add(defaultUndoState);
            myUndoStackPointer = 0;
            myIsDirtyTopStateItem = true;
        }

        /// <summary>
        /// Example: the stack is [S0, S1, S2] with the pointer at 1 after one Undo. Add(S3) drops
        /// S2 and gives [S0, S1, S3] with the pointer at 2, so the old redo step is lost.
        /// </summary>
        public void Add(T undoStateItem)
        {
            while (myUndoStack.Count > myUndoStackPointer + 1)
            {
                myUndoStack.RemoveAt(myUndoStack.Count - 1);
            }
            myUndoStack.Add(undoStateItem);
            myUndoStackPointer++;
        } // Add

        public bool CanUndo
        {
            get { return myUndoStackPointer > 0; }
        } // CanUndo

        public bool CanRedo
        {
            get { return myUndoStackPointer < myUndoStack.Count - 1; }
        } // CanRedo

        public void Undo()
        {
            if (CanUndo)
            {
                myUndoStackPointer--;
                myIsDirtyTopStateItem = true;
            }
        } // Undo

        public void Redo()
        {
            if (CanRedo)
            {
                myUndoStackPointer++;
                myIsDirtyTopStateItem = true;
            }
        } // Redo

        public T CurrentUndoStateItem
        {
            get
            {
                // While the dirty flag is set, each read returns a new clone of the entry at the
                // pointer, so changes to the returned item do not touch the stored snapshot's
                // dictionary.
                if (myIsDirtyTopStateItem)
                    myCurrentUndoStateItem = (T)myUndoStack[myUndoStackPointer].Clone();
                return myCurrentUndoStateItem;
            }
        } // CurrentUndoStateItem

        public void Empty()
        {
            // Does nothing when only the default state is stored; otherwise removes every entry
            // after index 0 and points back at it.
            if (myUndoStack.Count > 1)
            {
                while (myUndoStack.Count > 1)
                {
                    myUndoStack.RemoveAt(1);
                }
                myIsDirtyTopStateItem = true;
                myUndoStackPointer = 0;
            }
        } // Empty
    } // GalnoVikUndoHandler

    public class GalnoVikUndoStateItem : ICloneable
    {
        protected Dictionary<string, GalnoVikRelocatedElement> myItems;

        //
        // Class properties
        //
        public Dictionary<string, GalnoVikRelocatedElement> Items
        {
            get { return myItems; }
        } // Items

        /// <summary>
        /// Constructor
        /// </summary>
        public GalnoVikUndoStateItem()
        {
            myItems = new Dictionary<string,GalnoVikRelocatedElement>();
        } // GalnoVikUndoStateItem

        #region ICloneable Members

        public object Clone()
        {
            // Each value is rebuilt with new GalnoVikRelocatedElement, so the copy holds no element
            // instances from this snapshot.
            GalnoVikUndoStateItem result = new GalnoVikUndoStateItem();
            foreach (KeyValuePair<string, GalnoVikRelocatedElement> item in myItems)
            {
                result.Items.Add(item.Key, new GalnoVikRelocatedElement(item.Value));
            }
            return result;
        } // Clone

        #endregion
    } // GalnoVikUndoStateItem
}
