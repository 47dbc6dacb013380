/*
 * Runs a skinnable list box whose items, selection and check states share one growable entry
 * array. ObjectCollection owns an ItemArray of entries. Each entry holds the item, a cached height
 * and a bit field of states. The selected and checked collections are read-only views that filter
 * that array by masks from CreateMask. The control keeps one selectedIndex as the focus item,
 * while multi-select modes also store a selected bit on each entry. Mouse and keyboard input goes
 * through SetSelectedIndex, SetSelected and SetItemCheckState. Painting walks from the top visible
 * item using a fixed ItemHeight or measured per-item heights. BeginUpdate and EndUpdate must pair
 * up, because extents and invalidation are held back while the update counter is above zero.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using DORLAVIO;
    using DORLAVIO.Engine;
    using System.Drawing;
    using System.Windows.Forms;
    using DORLAVIO.Forms;

    /// <summary>
    /// The vertical scroll range comes from AutoScrollMinSize, which UpdateExtent and
    /// UpdateHorizontalExtent recompute from the item count, item heights and the widest item text.
    /// Nothing else in this class sets the range, so any code that changes items or heights must
    /// end in one of those calls, or in EndUpdate, for the scroll bars to stay correct.
    /// </summary>
    [Designer("DORLAVIO.Ctrls.Design.DefaultGControlDesigner, DORLAVIO.Ctrls.Design"), ToolboxItem(true), ToolboxBitmap(typeof(ListBox))]
    public class GListBox : GScrollableControl, DORLAVIO.Engine.ISkinControl
    {
        /// <summary>
        /// Bit flags packed into the single listBoxtyles field and read and written only through
        /// GetListStyle and SetListStyle. User options such as Sorted, CheckBoxes and ShowZebras
        /// share the field with runtime state such as PressedSelected, MouseInCheckBox and
        /// InsertMarkAfter. Adding a flag needs a fresh power of two, or two properties would
        /// silently share a bit.
        /// </summary>
        [Flags]
        public enum GListBoxStyles
        {
            /// <summary>
            /// When set, AddInternal places new items at their BinarySearch position by display
            /// text instead of appending them, and turning it on sorts the existing items at once.
            /// </summary>
            Sorted = 1,
            /// <summary>
            /// Switches GetItemText from a plain culture-aware ToString to the Format event, so the
            /// display text, sorting and width measuring all depend on Format handlers.
            /// </summary>
            FormattingEnabled = 2,
            /// <summary>
            /// Stored only as a flag here, but UpdateHorizontalExtent skips multi-column lists, and
            /// the MultiColumn setter refuses to combine it with OwnerDrawVariable.
            /// </summary>
            MultiColumn = 4,
            /// <summary>
            /// Enables a horizontal scroll range equal to HorizontalExtent, or to the widest
            /// measured item text when HorizontalExtent is 0.
            /// </summary>
            HorizontalScrollbar = 8,
            /// <summary>
            /// Shows a check glyph on each row and shifts the text past it, and makes mouse-up over
            /// the glyph toggle the check instead of selecting.
            /// </summary>
            CheckBoxes = 0x10,
            /// <summary>
            /// With this flag, clicking a checked box moves it to Indeterminate instead of
            /// Unchecked. Indeterminate then goes back to Unchecked on the next click.
            /// </summary>
            CheckBoxThreeState = 0x20,
            /// <summary>
            /// Lets a mouse-up over the check glyph toggle the check state. When it is off, only
            /// code calling SetItemCheckState changes checks.
            /// </summary>
            CheckOnClick = 0x40,
            /// <summary>
            /// A left click without Shift or Ctrl that hits no item clears the whole selection.
            /// </summary>
            CanClickRemoveSelection = 0x80,
            /// <summary>
            /// Records at mouse-down whether the pressed item was already selected. MouseSelectItem
            /// uses it to decide if a plain MultiExtended click selects on mouse-down or waits for
            /// mouse-up.
            /// </summary>
            PressedSelected = 0x100,
            /// <summary>
            /// While an item is hot, selected items are painted without their highlight, and
            /// arrow-key navigation starts from the hot item instead of SelectedIndex.
            /// </summary>
            HotHideSelection = 0x200,
            /// <summary>
            /// Set by OnMouseMoveHandler while the pointer is over the hot item's check glyph, or
            /// over any part of the item when SelectionMode is None. Mouse handlers read it to
            /// choose between toggling and selecting.
            /// </summary>
            MouseInCheckBox = 0x400,
            /// <summary>
            /// Ties check state and selection together: selecting an item checks it and checking an
            /// item selects it, through SelectedObjectCollection.SetSelected and
            /// CheckedItemCollection.SetCheckedState.
            /// </summary>
            CheckBoxSelectMode = 0x800,
            /// <summary>
            /// Chooses whether the insert mark sits on the bottom edge of insertMarkIndex rather
            /// than on its top edge.
            /// </summary>
            InsertMarkAfter = 0x1000,
            /// <summary>
            /// Turns on PaintZebras, which fills alternating row backgrounds before the items are
            /// painted.
            /// </summary>
            ShowZebras = 0x2000,
            /// <summary>
            /// When set, OnScrolling shifts vertical scroll targets so the top row lands on an item
            /// boundary. It is on by default and is switched off for the duration of
            /// MakeItemVisible.
            /// </summary>
            LineScroll = 0x4000,
            /// <summary>
            /// Keeps hotlightIndex when the pointer leaves the client area or the control, instead
            /// of resetting it to -1.
            /// </summary>
            KeepHotLight = 0x8000,
            /// <summary>
            /// Adds an ellipsis style chosen by EllipsisPosition to the text format flags, so text
            /// wider than its rectangle is cut with an ellipsis.
            /// </summary>
            AutoEllipsis = 0x10000,
            /// <summary>
            /// Lets zebra stripes continue past the last item down to the bottom of the padded
            /// area. Without it, the stripes stop at the last item.
            /// </summary>
            FullZebras = 0x20000,
            /// <summary>
            /// When the control is unfocused, selected items use the normal fore and back colors
            /// instead of the no-focus highlight colors.
            /// </summary>
            HideSelection = 0x40000

        }

        /// <summary>
        /// Growable array of entries shared by every collection view of one list box. The number of
        /// live slots (count) is kept apart from capacity. Structural changes and state-bit changes
        /// bump version, so enumerators and cached counts can detect them, while SetItem and height
        /// writes do not. It also serves as the default comparer, ordering items by display text.
        /// </summary>
        internal sealed class ItemArray : IComparer
        {
            /// <summary>
            /// Appends one entry and returns the Entry object itself rather than an index.
            /// ObjectCollection computes the index as Count before calling, and ignores this return
            /// value.
            /// </summary>
            public object Add(object item)
            {
                this.EnsureSpace(1);
                this.version++;
                this.entries[this.count] = new Entry(item);
                Entry[] entries = this.entries;
                int index = this.count;
                this.count++;
                return entries[index];
            }

            /// <summary>
            /// Reserves room for the whole collection at once, so a batch causes at most one
            /// reallocation. The version is bumped a single time after all entries are in place.
            /// </summary>
            public void AddRange(ICollection items)
            {
                if (items == null)
                {
                    throw new ArgumentNullException("items");
                }
                // EnsureSpace gets the full count up front. The loop then writes entries with no
                // further capacity checks, which relies on items.Count matching what the
                // enumeration yields.
                this.EnsureSpace(items.Count);
                foreach (object item in items)
                {
                    Entry[] entries = this.entries;
                    int count = this.count;
                    this.count++;
                    entries[count] = new Entry(item);
                }
                this.version++;
            }

            /// <summary>
            /// Only resets the live count and bumps the version. The backing array and its capacity
            /// are kept for reuse, and older slots stay referenced until they are overwritten.
            /// </summary>
            public void Clear()
            {
                this.count = 0;
                this.version++;
            }
            /// <summary>
            /// Drops the backing array. A later EnsureSpace allocates a fresh one of at least four
            /// slots, because it treats a null array as never allocated.
            /// </summary>
            internal void Dispose()
            {
                this.entries = null;
            }
            /// <summary>
            /// Hands out successive single-bit masks (1, 2, 4 and so on) from a static counter
            /// shared by all list boxes. SelectedObjectMask, CheckedItemMask and
            /// IndeterminateItemMask each take one bit when their types initialize. The exact bit
            /// each gets depends on initialization order, so code must use the fields and never
            /// literal values.
            /// </summary>
            public static int CreateMask()
            {
                int mask = lastMask;
                lastMask = lastMask << 1;
                return mask;
            }

            /// <summary>
            /// Grows the array to the larger of double its length or exactly what is needed.
            /// Example: length 4, count 4, adding 10 gives max(8, 14) = 14 slots. Growth also
            /// happens when count plus elements exactly equals the length, so the array always
            /// keeps at least one spare slot after growing.
            /// </summary>
            private void EnsureSpace(int elements)
            {
                if (this.entries == null)
                {
                    // The first allocation is at least four slots, even for a single element, to
                    // avoid regrowing on the next few adds.
                    this.entries = new Entry[Math.Max(elements, 4)];
                }
                else if ((this.count + elements) >= this.entries.Length)
                {
                    // Doubling keeps repeated single adds at amortized constant cost, while a
                    // large batch gets exactly enough room in one step.
                    int length = Math.Max(this.entries.Length * 2, this.entries.Length + elements);
                    Entry[] destinationArray = new Entry[length];
                    this.entries.CopyTo(destinationArray, 0);
                    this.entries = destinationArray;
                }
            }

            /// <summary>
            /// Maps a position within the filtered view to the raw array index by counting matching
            /// entries. An entry matches when it has any bit of stateMask set. Example: states
            /// [sel, none, sel] with mask sel and virtualIndex 1 returns 2. Mask 0 means no filter
            /// and returns the index unchanged, without a bounds check. Too few matches gives -1.
            /// </summary>
            public int GetActualIndex(int virtualIndex, int stateMask)
            {
                if (stateMask == 0)
                {
                    return virtualIndex;
                }
                int matchIndex = -1;
                for (int i = 0; i < this.count; i++)
                {
                    if ((this.entries[i].state & stateMask) != 0)
                    {
                        matchIndex++;
                        if (matchIndex == virtualIndex)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }

            /// <summary>
            /// Counts entries having any bit of stateMask set, which is a linear scan over the live
            /// slots. Mask 0 returns the raw count directly.
            /// </summary>
            public int GetCount(int stateMask)
            {
                if (stateMask == 0)
                {
                    return this.count;
                }
                int matchCount = 0;
                for (int i = 0; i < this.count; i++)
                {
                    if ((this.entries[i].state & stateMask) != 0)
                    {
                        matchCount++;
                    }
                }
                return matchCount;
            }

            /// <summary>
            /// Uses anyBit false, which requires every bit of the mask to be set. GetCount and
            /// GetActualIndex accept any single bit, so the two agree only for single-bit masks.
            /// </summary>
            public IEnumerator GetEnumerator(int stateMask)
            {
                return this.GetEnumerator(stateMask, false);
            }

            /// <summary>
            /// anyBit true makes the enumerator accept any bit of the mask. CheckedItemCollection
            /// needs this so its AnyMask view yields both checked and indeterminate items.
            /// </summary>
            public IEnumerator GetEnumerator(int stateMask, bool anyBit)
            {
                return new EntryEnumerator(this, stateMask, anyBit);
            }

            /// <summary>
            /// Resolves a filtered index to its item and throws IndexOutOfRangeException when the
            /// filtered view has too few entries.
            /// </summary>
            public object GetItem(int virtualIndex, int stateMask)
            {
                int actualIndex = this.GetActualIndex(virtualIndex, stateMask);
                if (actualIndex == -1)
                {
                    throw new IndexOutOfRangeException();
                }
                return this.entries[actualIndex].item;
            }

            /// <summary>
            /// Returns the cached height for a raw index. A value of 0 means the item has not been
            /// measured yet, which the control's GetItemHeight and the painters treat as a request
            /// to raise MeasureItem.
            /// </summary>
            public int GetItemHeight(int index)
            {
                return this.entries[index].height;
            }

            /// <summary>
            /// Returns the Entry wrapper itself as an identity token. IndexOfIdentifier can then
            /// find that same entry's position in a different filtered view, even when several
            /// items are equal.
            /// </summary>
            internal object GetEntryObject(int virtualIndex, int stateMask)
            {
                int actualIndex = this.GetActualIndex(virtualIndex, stateMask);
                if (actualIndex == -1)
                {
                    throw new IndexOutOfRangeException();
                }
                return this.entries[actualIndex];
            }

            /// <summary>
            /// Reports true only when every bit of stateMask is set on the raw entry. That is a
            /// stricter test than GetCount's any-bit test, so callers pass single-bit masks here.
            /// </summary>
            public bool GetState(int index, int stateMask)
            {
                return ((this.entries[index].state & stateMask) == stateMask);
            }

            /// <summary>
            /// Returns the position within the filtered view, not the raw index, comparing with the
            /// item's Equals. The first equal match wins. Example: states [sel, none, sel] with
            /// mask sel, and an item equal to entry 2, gives 1.
            /// </summary>
            public int IndexOf(object item, int stateMask)
            {
                int virtualIndex = -1;
                for (int i = 0; i < this.count; i++)
                {
                    if ((stateMask == 0) || ((this.entries[i].state & stateMask) != 0))
                    {
                        virtualIndex++;
                        if (this.entries[i].item.Equals(item))
                        {
                            return virtualIndex;
                        }
                    }
                }
                return -1;
            }

            /// <summary>
            /// Counts positions the same way as IndexOf but compares Entry references. Duplicates
            /// of an equal item are therefore told apart, which the index views need when
            /// converting between raw and filtered positions.
            /// </summary>
            public int IndexOfIdentifier(object identifier, int stateMask)
            {
                int virtualIndex = -1;
                for (int i = 0; i < this.count; i++)
                {
                    if ((stateMask == 0) || ((this.entries[i].state & stateMask) != 0))
                    {
                        virtualIndex++;
                        if (this.entries[i] == identifier)
                        {
                            return virtualIndex;
                        }
                    }
                }
                return -1;
            }

            /// <summary>
            /// Inserts at a raw position without a bounds check. An index equal to count appends.
            /// ObjectCollection.Insert validates the range first, and AddInternal passes a
            /// BinarySearch insertion point, which is always within range.
            /// </summary>
            public void Insert(int index, object item)
            {
                this.EnsureSpace(1);
                if (index < this.count)
                {
                    // Array.Copy handles overlapping source and destination within the same array,
                    // so shifting the tail one slot right does not overwrite itself.
                    Array.Copy(this.entries, index, this.entries, index + 1, this.count - index);
                }
                this.entries[index] = new Entry(item);
                this.count++;
                this.version++;
            }

            /// <summary>
            /// Removes the first entry whose item equals the argument. Searching with mask 0 makes
            /// the found position a raw index, which is what RemoveAt expects.
            /// </summary>
            public void Remove(object item)
            {
                int index = this.IndexOf(item, 0);
                if (index != -1)
                {
                    this.RemoveAt(index);
                }
            }

            /// <summary>
            /// Shifts later entries left one slot and bumps the version. Example: count 3, removing
            /// 0 moves entries 1 and 2 down and empties slot 2. The entry's state bits go with it,
            /// so a removed selected or checked item leaves those views.
            /// </summary>
            public void RemoveAt(int index)
            {
                this.count--;
                for (int i = index; i < this.count; i++)
                {
                    this.entries[i] = this.entries[i + 1];
                }
                // Clearing the vacated last slot stops the array from holding on to the removed
                // entry's item.
                this.entries[this.count] = null;
                this.version++;
            }

            /// <summary>
            /// Replaces the item but keeps the entry's state bits and cached height. The version is
            /// not bumped, so running enumerators continue and see the new item.
            /// </summary>
            public void SetItem(int index, object item)
            {
                this.entries[index].item = item;
            }

            /// <summary>
            /// Writing 0 marks the item for re-measurement the next time its height is needed. The
            /// painters and GetItemHeight store the measured result here.
            /// </summary>
            public void SetItemHeight(int index, int itemHeight)
            {
                this.entries[index].height = itemHeight;
            }
            /// <summary>
            /// RefreshItems calls this with 0, so every variable-height item is measured again on
            /// the next layout or paint.
            /// </summary>
            public void ResetAllItemHeight(int itemHeight)
            {
                for (int index = 0; index < this.count; index++)
                {
                    this.entries[index].height = itemHeight;
                }
            }
            /// <summary>
            /// Sets or clears the mask bits and bumps the version. That makes open enumerators
            /// throw on their next step, and makes SelectedObjectCollection.Count scan again.
            /// </summary>
            public void SetState(int index, int stateMask, bool value)
            {
                if (value)
                {
                    this.entries[index].state |= stateMask;
                }
                else
                {
                    this.entries[index].state &= ~stateMask;
                }
                this.version++;
            }

            /// <summary>
            /// Binary search over the live slots using this array's own Compare, which unwraps
            /// entries and compares display text. A negative result is the bitwise complement of
            /// the insertion point, which AddInternal complements back. The result is only
            /// meaningful when the entries are already in this text order.
            /// </summary>
            public int BinarySearch(object element)
            {
                return Array.BinarySearch(this.entries, 0, this.count, element, this);
            }

            /// <summary>
            /// Sorts the live slots by display text. An empty array skips both the sort and the
            /// version bump. Array.Sort is not stable, so items with equal text may swap places.
            /// </summary>
            public void Sort()
            {
                if (this.count > 0)
                {
                    Array.Sort(this.entries, 0, this.count, this);
                    this.version++;
                }
            }

            /// <summary>
            /// Sorts a caller-supplied array with the same culture-aware text comparison. This
            /// array's entries and version are left untouched.
            /// </summary>
            public void Sort(Array externalArray)
            {
                Array.Sort(externalArray, this);
            }

            /// <summary>
            /// Wraps the caller's comparer so it receives raw items rather than Entry objects. As
            /// with the default sort, an empty array is left alone and its version is not bumped.
            /// </summary>
            public void Sort(IComparer comparer)
            {
                if (this.count > 0)
                {
                    Array.Sort(this.entries, 0, this.count, new ItemArrayComparer(comparer));
                    this.version++;
                }
            }

            /// <summary>
            /// Reverses the live slots in place. The version is bumped even when no array was ever
            /// allocated.
            /// </summary>
            public void Reverse()
            {
                if (this.entries != null)
                {
                    Array.Reverse(this.entries, 0, this.count);
                }
                this.version++;
            }

            /// <summary>
            /// Nulls sort first. Entry arguments are unwrapped, so the same method serves
            /// Array.Sort over entries and BinarySearch with a bare item as the probe.
            /// </summary>
            int IComparer.Compare(object item1, object item2)
            {
                if (item1 == null)
                {
                    if (item2 == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                if (item2 == null)
                {
                    return 1;
                }
                // BinarySearch passes the new item unwrapped while the array side is an Entry, so
                // each argument is checked separately.
                if (item1 is Entry)
                {
                    item1 = ((Entry)item1).item;
                }
                if (item2 is Entry)
                {
                    item2 = ((Entry)item2).item;
                }
                // Texts come from the owner's GetItemText, so FormattingEnabled and Format
                // handlers change both the sort order and the insertion points.
                string itemText = this.listControl.GetItemText(item1);
                string otherItemText = this.listControl.GetItemText(item2);
                // Compares with StringSort under the application's current culture. Changing the
                // culture while Sorted is on can leave the existing order inconsistent with later
                // inserts.
                System.Globalization.CompareInfo compareInfo = System.Windows.Forms.Application.CurrentCulture.CompareInfo;
                return compareInfo.Compare(itemText, otherItemText, System.Globalization.CompareOptions.StringSort);
            }

            /// <summary>
            /// Read by SelectedObjectCollection to cache its selected count, and captured by
            /// EntryEnumerator to detect changes.
            /// </summary>
            public int Version
            {
                get
                {
                    return this.version;
                }
            }
            /// <summary>
            /// The owning control is needed only for GetItemText during comparisons.
            /// </summary>
            public ItemArray(GListBox listControl)
            {
                this.listControl = listControl;
            }
            // Fields
            private GListBox listControl;
            /// <summary>
            /// Backing store. Slots at count and above are unused, and may still reference old
            /// entries after Clear.
            /// </summary>
            private Entry[] entries;
            /// <summary>
            /// Number of live entries, which is independent of entries.Length.
            /// </summary>
            private int count;
            /// <summary>
            /// Change counter, bumped by adds, removals, sorts, reversals, clears and state-bit
            /// writes.
            /// </summary>
            private int version;
            /// <summary>
            /// Next bit to hand out. It is static, so every mask is shared by all list box
            /// instances and types.
            /// </summary>
            private static int lastMask = 1;

            // Nested Types
            private sealed class ItemArrayComparer : IComparer
            {
                /// <summary>
                /// Adapter that orders nulls first and unwraps Entry objects before delegating to
                /// the user comparer. Comparers written for the item type therefore work when
                /// sorting the entry array.
                /// </summary>
                public ItemArrayComparer(IComparer comparer)
                {
                    this.comparer = comparer;
                }

                public int Compare(object item1, object item2)
                {
                    if (item1 == null)
                    {
                        if (item2 == null)
                        {
                            return 0;
                        }
                        return -1;
                    }
                    if (item2 == null)
                    {
                        return 1;
                    }
                    if (item1 is Entry)
                    {
                        item1 = ((Entry)item1).item;
                    }
                    if (item2 is Entry)
                    {
                        item2 = ((Entry)item2).item;
                    }
                    return this.comparer.Compare(item1, item2);
                }

                // Fields
                private IComparer comparer;
            }

            /// <summary>
            /// Per-item record holding the item, a cached height (0 until measured) and the state
            /// bit field. Its reference identity is what IndexOfIdentifier matches on.
            /// </summary>
            private class Entry
            {
                // Methods
                public Entry(object item)
                {
                    this.item = item;
                    this.state = 0;
                }

                // Fields
                public object item;
                /// <summary>
                /// Pixel height from MeasureItem in variable-height mode. Fixed-height layout
                /// ignores it.
                /// </summary>
                public int height;
                /// <summary>
                /// Selected, checked and indeterminate bits live here, each at the position given
                /// by its static mask.
                /// </summary>
                public int state;
            }

            /// <summary>
            /// Enumerates items whose state matches the mask. With anyBit false every mask bit must
            /// be set, and with anyBit true any one bit is enough. Mask 0 with anyBit false matches
            /// every entry. Once the array's version differs from the one captured at creation, any
            /// further step throws.
            /// </summary>
            private class EntryEnumerator : IEnumerator
            {
                // Methods
                public EntryEnumerator(ItemArray items, int state, bool anyBit)
                {
                    this.items = items;
                    this.state = state;
                    this.anyBit = anyBit;
                    // The version captured here is what any later add, removal, sort or state
                    // change will no longer match.
                    this.version = items.version;
                    this.current = -1;
                }

                /// <summary>
                /// Checks the version, then scans forward to the next matching entry. On exhaustion
                /// it parks current at count, so Current throws until Reset.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    if (this.version != this.items.version)
                    {
                        throw new InvalidOperationException(ListEnumVersionMismatch);
                    }
                    // The loop bound is re-read from items.count each time, but a change in count
                    // would already have failed the version check above.
                    while (this.current < (this.items.count - 1))
                    {
                        this.current++;
                        if (this.anyBit)
                        {
                            if ((this.items.entries[this.current].state & this.state) == 0)
                            {
                                continue;
                            }
                            return true;
                        }
                        if ((this.items.entries[this.current].state & this.state) == this.state)
                        {
                            return true;
                        }
                    }
                    // Parking at count lets Current tell "past the end" apart from "before the
                    // start" at -1.
                    this.current = this.items.count;
                    return false;
                }

                /// <summary>
                /// Reset also checks the version, so an enumerator over a list that has changed
                /// cannot be rewound and reused.
                /// </summary>
                void IEnumerator.Reset()
                {
                    if (this.version != this.items.version)
                    {
                        throw new InvalidOperationException(ListEnumVersionMismatch);
                    }
                    this.current = -1;
                }

                // Properties
                object IEnumerator.Current
                {
                    // Throws both before the first MoveNext and after the last one, rather than
                    // returning stale data.
                    get
                    {
                        if ((this.current == -1) || (this.current == this.items.count))
                        {
                            throw new InvalidOperationException(ListEnumCurrentOutOfRange);
                        }
                        return this.items.entries[this.current].item;
                    }
                }

                // Fields
                private const string ListEnumVersionMismatch = "List that this enumerator is bound to has been modified. An enumerator can only be used if the list does not change.";
                private const string ListEnumCurrentOutOfRange = "Enumerator's current position is out of the bounds of the list.";
                private ItemArray items;
                private bool anyBit;
                private int state;
                private int current;
                private int version;
            }

        }
        /// <summary>
        /// Public item list. Every mutation goes through the owner, so selection indices, sorting,
        /// scroll extents and the cached max width stay in step with the array. The ItemArray is
        /// created lazily by InnerArray, so the owner must be set before the first access.
        /// </summary>
        public class ObjectCollection : IList, ICollection, IEnumerable
        {
            private GListBox owner;
            private GListBox.ItemArray items;

            public ObjectCollection(GListBox owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The copying constructors go through AddRange, so the owner's sort order, selection
            /// shifting and width tracking apply to each copied item.
            /// </summary>
            public ObjectCollection(GListBox owner, ObjectCollection value)
            {
                this.owner = owner;
                this.AddRange(value);
            }

            public ObjectCollection(GListBox owner, object[] value)
            {
                this.owner = owner;
                this.AddRange(value);
            }
            /// <summary>
            /// Only releases the inner array if one was ever created.
            /// </summary>
            internal void Dispose()
            {
                if (this.items != null)
                {
                    this.items.Dispose();
                }
            }
            /// <summary>
            /// Captures the selected item before reordering and finds it again afterwards by
            /// Equals. The selection therefore follows the item rather than staying at its old
            /// position, and the item is scrolled into view. With equal duplicates the first match
            /// wins. OnBeforeSort and OnItemIndexChanged bracket the reorder for derived classes.
            /// </summary>
            public void Reverse()
            {
                object selectedItem = this.owner.SelectedItem;
                this.owner.OnBeforeSort(EventArgs.Empty);
                this.items.Reverse();
                this.owner.OnItemIndexChanged(EventArgs.Empty);
                if (selectedItem != null)
                {
                    // Writes the field directly, so SelectedIndexChanged is not raised even though
                    // the numeric index usually changes. Selected bits move with their entries and
                    // need no adjustment.
                    this.owner.selectedIndex = this.IndexOf(selectedItem);
                    this.owner.EnsureVisible(this.owner.selectedIndex);
                }
                this.owner.Invalidate();
            }

            /// <summary>
            /// Same flow as Reverse, but ordered by display text through ItemArray.Sort.
            /// </summary>
            public void Sort()
            {
                object selectedItem = this.owner.SelectedItem;
                this.owner.OnBeforeSort(EventArgs.Empty);
                this.items.Sort();
                this.owner.OnItemIndexChanged(EventArgs.Empty);
                if (selectedItem != null)
                {
                    this.owner.selectedIndex = this.IndexOf(selectedItem);
                    this.owner.EnsureVisible(this.owner.selectedIndex);
                }
                this.owner.Invalidate();
            }

            /// <summary>
            /// Same flow as Reverse, but ordered by the caller's comparer applied to the raw items.
            /// </summary>
            public void Sort(IComparer comparer)
            {
                object selectedItem = this.owner.SelectedItem;
                this.owner.OnBeforeSort(EventArgs.Empty);
                this.items.Sort(comparer);
                this.owner.OnItemIndexChanged(EventArgs.Empty);
                if (selectedItem != null)
                {
                    this.owner.selectedIndex = this.IndexOf(selectedItem);
                    this.owner.EnsureVisible(this.owner.selectedIndex);
                }
                this.owner.Invalidate();
            }


            /// <summary>
            /// The internal setter can re-point the collection at another control. An existing
            /// ItemArray keeps the control it was created with for text comparison.
            /// </summary>
            public GListBox Owner
            {
                get
                {
                    return this.owner;
                }
                internal set
                {
                    this.owner = value;
                }
            }
            /// <summary>
            /// Raw entry count. The mask 0 path returns it without scanning.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.InnerArray.GetCount(0);
                }
            }
            /// <summary>
            /// Creates the array on first use, bound to the current owner for text comparison.
            /// </summary>
            internal ItemArray InnerArray
            {
                get
                {
                    if (this.items == null)
                    {
                        this.items = new ItemArray(this.owner);
                    }
                    return this.items;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            bool IList.IsFixedSize
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Always writable, unlike the selected and checked views, which reject every IList
            /// mutation.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
            /// <summary>
            /// Returns where the item actually landed, which differs from Count when Sorted. The
            /// horizontal extent is updated once per call. Batch callers use AddRangeInternal,
            /// which does it once for the whole batch.
            /// </summary>
            public int Add(object item)
            {
                this.owner.CheckNoDataSource();
                int result = this.AddInternal(item);
                this.owner.UpdateHorizontalExtent();
                return result;
            }

            /// <summary>
            /// Adds one item without touching the horizontal extent, so that batch adds can defer
            /// it. OnItemAdded shifts selectedIndex when the insertion point is at or before the
            /// current focus item.
            /// </summary>
            private int AddInternal(object item)
            {
                // Nulls are rejected because comparison, IndexOf and text lookup all call members
                // on the item.
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                int index = -1;
                // Unsorted items are appended, and their index is the count before appending.
                if (!this.owner.Sorted)
                {
                    index = this.Count;
                    this.InnerArray.Add(item);
                    this.owner.OnItemAdded(item, index);
                }
                else
                {
                    if (this.Count > 0)
                    {
                        // Example: texts [a, c] and adding b. The search returns ~1, which is
                        // complemented to 1, so b lands between them. An exact text match returns
                        // that match's position, and the new item goes in before it.
                        index = this.InnerArray.BinarySearch(item);
                        if (index < 0)
                        {
                            // A non-negative search result means an equal text exists, and the new
                            // item goes at that position.
                            index = ~index;
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                    this.InnerArray.Insert(index, item);
                    this.owner.OnItemAdded(item, index);
                }
                // Widens maxWidth when the new text is wider than the cached value, so the whole
                // list need not be measured again.
                this.owner.UpdateMaxItemWidth(item, false);
                // Marks SelectedItems as out of date, if that collection has been created.
                this.owner.SelectedDirty();
                return index;
            }

            int IList.Add(object item)
            {
                return this.Add(item);
            }

            /// <summary>
            /// Both overloads go through AddRangeInternal, which holds back layout for the whole
            /// batch.
            /// </summary>
            public void AddRange(ObjectCollection value)
            {
                this.owner.CheckNoDataSource();
                this.AddRangeInternal(value);
            }

            public void AddRange(object[] items)
            {
                this.owner.CheckNoDataSource();
                this.AddRangeInternal(items);
            }

            /// <summary>
            /// BeginUpdate holds back per-item extent updates and repaints. The finally block runs
            /// even if an item throws partway, after earlier items have already been added. It then
            /// recomputes the horizontal extent and leaves the update through EndUpdate, which
            /// refreshes the vertical extent and repaints.
            /// </summary>
            internal void AddRangeInternal(ICollection items)
            {
                if (items == null)
                {
                    throw new ArgumentNullException("items");
                }
                // Every OnItemAdded calls UpdateExtent, which does nothing while the counter is
                // above zero, so a batch of N items costs one layout instead of N.
                this.owner.BeginUpdate();
                try
                {
                    foreach (object o in items)
                    {
                        this.AddInternal(o);
                    }
                }
                finally
                {
                    // Runs before EndUpdate while the counter is still raised, so this call does
                    // nothing. EndUpdate then calls UpdateExtent, which applies the horizontal
                    // extent once the counter reaches zero.
                    this.owner.UpdateHorizontalExtent();
                    this.owner.EndUpdate();
                }
            }

            /// <summary>
            /// Bounds are checked against the raw count before lookup. The setter replaces the item
            /// in place, keeping its selected and checked bits and its cached height.
            /// </summary>
            [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public virtual object this[int index]
            {
                get
                {
                    if ((index < 0) || (index >= this.InnerArray.GetCount(0)))
                    {
                        throw new ArgumentOutOfRangeException("index", string.Format(GListBox.InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
                    }
                    return this.InnerArray.GetItem(index, 0);
                }
                set
                {
                    this.owner.CheckNoDataSource();
                    this.SetItemInternal(index, value);
                }
            }
            /// <summary>
            /// Public entry that clears all items through ClearInternal, which suspends layout
            /// while the items are removed one by one.
            /// </summary>
            public virtual void Clear()
            {
                this.owner.CheckNoDataSource();
                this.ClearInternal();
            }

            /// <summary>
            /// Measures each item on the way out so a stale maxWidth is dropped when the widest one
            /// goes. Items are then removed from the end backwards, which keeps each removal at the
            /// last index.
            /// </summary>
            internal void ClearInternal()
            {
                this.owner.BeginUpdate();
                try
                {
                    int itemCount = this.owner.Items.Count;
                    // Each measure creates a Graphics when maxWidth is cached, so a large clear
                    // costs one text measurement per item.
                    for (int i = 0; i < itemCount; i++)
                    {
                        this.owner.UpdateMaxItemWidth(this.InnerArray.GetItem(i, 0), true);
                    }
                    // Removing from the end means OnItemRemoved never has to shift the focus index
                    // for later items. When the loop reaches the focused item, SelectedIndex
                    // becomes -1 through the property and raises its events.
                    for (int j = itemCount - 1; j >= 0; j--)
                    {
                        this.RemoveAt(j);
                    }
                    // The array is already empty by now; this only bumps the version once more.
                    this.InnerArray.Clear();
                }
                finally
                {
                    // Forces MaxItemWidth to measure again from scratch the next time it is read.
                    this.owner.maxWidth = -1;
                    this.owner.UpdateHorizontalExtent();
                    this.owner.EndUpdate();
                }
            }

            /// <summary>
            /// Goes through IndexOf, so a null argument throws instead of returning false.
            /// </summary>
            public bool Contains(object value)
            {
                return (this.IndexOf(value) != -1);
            }

            /// <summary>
            /// No bounds validation. The destination must have room for Count elements starting at
            /// arrayIndex, or the array assignment throws.
            /// </summary>
            public void CopyTo(object[] destination, int arrayIndex)
            {
                int count = this.InnerArray.GetCount(0);
                for (int i = 0; i < count; i++)
                {
                    destination[i + arrayIndex] = this.InnerArray.GetItem(i, 0);
                }
            }

            void ICollection.CopyTo(Array destination, int index)
            {
                int count = this.InnerArray.GetCount(0);
                for (int i = 0; i < count; i++)
                {
                    destination.SetValue(this.InnerArray.GetItem(i, 0), i + index);
                }
            }

            /// <summary>
            /// The enumerator fails on its next step once the list changes. That includes selection
            /// and check-state changes, because those bump the same version.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return this.InnerArray.GetEnumerator(0);
            }

            /// <summary>
            /// Raw position of the first item equal to value. Null throws, because entries never
            /// hold null.
            /// </summary>
            public virtual int IndexOf(object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                return this.InnerArray.IndexOf(value, 0);
            }

            /// <summary>
            /// Finds the raw position of a specific Entry, as returned by GetEntryObject, rather
            /// than of an equal item.
            /// </summary>
            internal int IndexOfIdentifier(object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                return this.InnerArray.IndexOfIdentifier(value, 0);
            }

            /// <summary>
            /// An index equal to Count appends. When Sorted, the requested index is ignored and Add
            /// places the item at its sorted position.
            /// </summary>
            public void Insert(int index, object item)
            {
                this.owner.CheckNoDataSource();
                if ((index < 0) || (index > this.InnerArray.GetCount(0)))
                {
                    throw new ArgumentOutOfRangeException("index", string.Format(GListBox.InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
                }
                // With Sorted on, inserting at an arbitrary position would break the text order
                // that BinarySearch depends on, so the item goes through Add instead.
                if (this.owner.Sorted)
                {
                    this.Add(item);
                }
                else
                {
                    // The unsorted path writes the item at the given index, then shifts the focus
                    // index and widens the width cache as Add would.
                    this.InnerArray.Insert(index, item);
                    this.owner.OnItemAdded(item, index);
                    this.owner.UpdateMaxItemWidth(item, false);
                }
                this.owner.UpdateHorizontalExtent();
            }

            /// <summary>
            /// Silently ignores values that are not in the list, and removes only the first equal
            /// occurrence.
            /// </summary>
            public void Remove(object value)
            {
                int index = this.InnerArray.IndexOf(value, 0);
                if (index != -1)
                {
                    this.RemoveAt(index);
                }
            }

            /// <summary>
            /// Reads the item before removing it so OnItemRemoved can pass it along. Removing the
            /// focus item clears SelectedIndex, and removing an earlier item shifts it down by one.
            /// </summary>
            public void RemoveAt(int index)
            {
                this.owner.CheckNoDataSource();
                if ((index < 0) || (index >= this.InnerArray.GetCount(0)))
                {
                    throw new ArgumentOutOfRangeException("index", string.Format(GListBox.InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
                }
                // Goes through the indexer, which repeats the bounds check just done.
                object item = this[index];
                this.InnerArray.RemoveAt(index);
                this.owner.OnItemRemoved(item, index);
                this.owner.UpdateHorizontalExtent();
            }

            /// <summary>
            /// Shared by the indexer setter. The entry keeps its selected and checked bits and its
            /// cached height, and only the horizontal extent is recomputed.
            /// </summary>
            internal void SetItemInternal(int index, object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if ((index < 0) || (index >= this.InnerArray.GetCount(0)))
                {
                    throw new ArgumentOutOfRangeException("index", string.Format(GListBox.InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
                }
                this.InnerArray.SetItem(index, value);
                this.owner.UpdateHorizontalExtent();
            }
        }

        /// <summary>
        /// Read-only list of the raw indices of selected items. In multi-select modes it walks the
        /// entries carrying SelectedObjectMask. In single-select mode it holds just SelectedIndex,
        /// or nothing. Its public Add, Remove and Clear forward to the owner, while the IList
        /// members throw.
        /// </summary>
        public class SelectedIndexCollection : IList, ICollection, IEnumerable
        {
            public SelectedIndexCollection(GListBox owner)
            {
                this.owner = owner;
            }
            internal void Dispose()
            {
            }
            [Browsable(false)]
            public int Count
            {
                // Delegates to SelectedItems.Count, which caches the scan result for each array
                // version.
                get
                {
                    return this.owner.SelectedItems.Count;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            bool IList.IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }
            /// <summary>
            /// Goes through IndexOf, so in single-select mode only the current SelectedIndex counts
            /// as contained.
            /// </summary>
            public bool Contains(int selectedIndex)
            {
                return (this.IndexOf(selectedIndex) != -1);
            }

            /// <summary>
            /// The object overload accepts only boxed int values. Anything else is simply not
            /// contained.
            /// </summary>
            bool IList.Contains(object selectedIndex)
            {
                return ((selectedIndex is int) && this.Contains((int)selectedIndex));
            }

            /// <summary>
            /// Returns the position within the selection, not the raw index. Example: selected raw
            /// indices [1, 4, 6], and IndexOf(4) finds item 4 at position 1 of the selected view.
            /// The lookup compares items by Equals, so a selected earlier duplicate of the same
            /// item is found first. Single-select returns 0 only for the current SelectedIndex.
            /// </summary>
            public int IndexOf(int selectedIndex)
            {
                if (this.owner.IsMultiSelectionMode)
                {
                    if (((selectedIndex >= 0) && (selectedIndex < this.InnerArray.GetCount(0))) && this.owner.GetItemState(selectedIndex, SelectedObjectCollection.SelectedObjectMask))
                    {
                        return this.InnerArray.IndexOf(this.InnerArray.GetItem(selectedIndex, 0), SelectedObjectCollection.SelectedObjectMask);
                    }
                    return -1;
                }
                if (selectedIndex == this.owner.SelectedIndex)
                {
                    return 0;
                }
                return -1;
            }

            int IList.IndexOf(object selectedIndex)
            {
                if (selectedIndex is int)
                {
                    return this.IndexOf((int)selectedIndex);
                }
                return -1;
            }

            int IList.Add(object value)
            {
                throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
            }

            void IList.Clear()
            {
                throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
            }

            void IList.Insert(int index, object value)
            {
                throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
            }

            void IList.Remove(object value)
            {
                throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
            }

            void IList.RemoveAt(int index)
            {
                throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
            }

            /// <summary>
            /// Converts a selection position to a raw index by fetching the Entry from the filtered
            /// view and locating it in the unfiltered view. Example: selected raw indices [1, 4,
            /// 6], this[2] fetches entry 6 and returns 6. Each call makes two linear scans.
            /// Single-select allows only index 0, while something is selected.
            /// </summary>
            public int this[int index]
            {
                get
                {
                    if (this.owner.IsMultiSelectionMode)
                    {
                        // Using the Entry as a token keeps equal duplicates apart, where an item
                        // lookup by Equals could return the wrong index.
                        object entryObject = this.InnerArray.GetEntryObject(index, SelectedObjectCollection.SelectedObjectMask);
                        return this.InnerArray.IndexOfIdentifier(entryObject, 0);
                    }
                    if ((this.owner.SelectedIndex >= 0) && (index == 0))
                    {
                        return this.owner.SelectedIndex;
                    }
                    throw new IndexOutOfRangeException();
                }
            }

            object IList.this[int index]
            {
                get
                {
                    return this[index];
                }
                set
                {
                    throw new NotSupportedException(GListBox.ListBoxSelectedIndexCollectionIsReadOnly);
                }
            }
            /// <summary>
            /// Calls EnsureUpToDate on SelectedItems before handing out the owner's array.
            /// </summary>
            private GListBox.ItemArray InnerArray
            {
                get
                {
                    this.owner.SelectedItems.EnsureUpToDate();
                    return this.owner.Items.InnerArray;
                }
            }
            /// <summary>
            /// Single-select writes at most one element, at the given index.
            /// </summary>
            public void CopyTo(Array destination, int index)
            {
                if (this.owner.IsMultiSelectionMode)
                {
                    int count = this.Count;
                    for (int i = 0; i < count; i++)
                    {
                        destination.SetValue(this[i], i + index);
                    }
                }
                else if (this.owner.SelectedIndex >= 0)
                {
                    destination.SetValue(this.owner.SelectedIndex, index);
                }
            }
            /// <summary>
            /// Forwards to ClearSelected, which raises SelectionChanged when something was
            /// selected.
            /// </summary>
            public void Clear()
            {
                if (this.owner != null)
                {
                    this.owner.ClearSelected();
                }
            }

            /// <summary>
            /// Selects through owner.SetSelected only when the index is not already in the
            /// selection. An index of -1 is ignored, and SetSelected drops any other out-of-range
            /// index.
            /// </summary>
            public void Add(int index)
            {
                if (this.owner != null)
                {
                    GListBox.ObjectCollection items = this.owner.Items;
                    if (((items != null) && (index != -1)) && !this.Contains(index))
                    {
                        this.owner.SetSelected(index, true);
                    }
                }
            }

            /// <summary>
            /// Deselects through owner.SetSelected, which also moves the focus index and raises
            /// SelectionChanged.
            /// </summary>
            public void Remove(int index)
            {
                if (this.owner != null)
                {
                    GListBox.ObjectCollection items = this.owner.Items;
                    if (((items != null) && (index != -1)) && this.Contains(index))
                    {
                        this.owner.SetSelected(index, false);
                    }
                }
            }

            public IEnumerator GetEnumerator()
            {
                return new SelectedIndexEnumerator(this);
            }
            /// <summary>
            /// Walks positions 0 to Count-1 and reads each through the indexer. Unlike
            /// EntryEnumerator it has no version check, and it re-reads Count on every step.
            /// </summary>
            private class SelectedIndexEnumerator : IEnumerator
            {
                public SelectedIndexEnumerator(GListBox.SelectedIndexCollection items)
                {
                    this.items = items;
                    this.current = -1;
                }

                /// <summary>
                /// Count is re-read each step, so removing selections during enumeration shortens
                /// the walk rather than throwing.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    if (this.current < (this.items.Count - 1))
                    {
                        this.current++;
                        return true;
                    }
                    this.current = this.items.Count;
                    return false;
                }

                void IEnumerator.Reset()
                {
                    this.current = -1;
                }

                // Properties
                object IEnumerator.Current
                {
                    get
                    {
                        if ((this.current == -1) || (this.current == this.items.Count))
                        {
                            throw new InvalidOperationException(ListEnumCurrentOutOfRange);
                        }
                        return this.items[this.current];
                    }
                }

                // Fields
                private GListBox.SelectedIndexCollection items;
                private int current;
            }


            // Fields
            private GListBox owner;
        }

        /// <summary>
        /// Read-only view of selected items. In multi-select modes the per-entry selected bit is
        /// the source of truth, and Count is cached against the array version. In single-select
        /// mode the view comes from SelectedIndex alone. SetSelected here is the low-level bit
        /// writer the control's selection code calls, and it mirrors selection into check state
        /// when CheckBoxSelectMode is on.
        /// </summary>
        public class SelectedObjectCollection : IList, ICollection, IEnumerable
        {
            /// <summary>
            /// lastVersion starts at -1 and the array's version starts at 0, so the first
            /// multi-select Count always scans.
            /// </summary>
            public SelectedObjectCollection(GListBox owner)
            {
                this.owner = owner;
                this.stateDirty = true;
                this.lastVersion = -1;
            }
            internal void Dispose()
            {
            }
            /// <summary>
            /// Example: 5 items with 2 selected. Count scans once and returns 2 until any add,
            /// removal, sort or state change bumps the version.
            /// </summary>
            public int Count
            {
                get
                {
                    if (this.owner.IsMultiSelectionMode)
                    {
                        // A check-state change bumps the same version, so it also forces a rescan
                        // even though the selection is unchanged.
                        if (this.lastVersion != this.InnerArray.Version)
                        {
                            this.lastVersion = this.InnerArray.Version;
                            this.count = this.InnerArray.GetCount(SelectedObjectMask);
                        }
                        return this.count;
                    }
                    if (this.owner.SelectedIndex >= 0)
                    {
                        return 1;
                    }
                    return 0;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            bool IList.IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            internal void Dirty()
            {
                this.stateDirty = true;
            }

            private GListBox.ItemArray InnerArray
            {
                get
                {
                    this.EnsureUpToDate();
                    return this.owner.Items.InnerArray;
                }
            }

            internal void EnsureUpToDate()
            {
                if (this.stateDirty)
                {
                    this.stateDirty = false;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }
            public bool Contains(object selectedObject)
            {
                return (this.IndexOf(selectedObject) != -1);
            }

            /// <summary>
            /// In multi-select mode this returns the position within the selection, found by
            /// Equals. In single-select mode it compares by reference against SelectedItem and
            /// returns 0 or -1.
            /// </summary>
            public int IndexOf(object selectedObject)
            {
                if (this.owner.IsMultiSelectionMode)
                {
                    return this.InnerArray.IndexOf(selectedObject, SelectedObjectMask);
                }
                // Reference comparison here means an equal but distinct object is not reported as
                // selected.
                if (selectedObject != this.owner.SelectedItem)
                {
                    return -1;
                }
                return 0;
            }

            int IList.Add(object value)
            {
                throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
            }

            void IList.Clear()
            {
                throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
            }

            void IList.Insert(int index, object value)
            {
                throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
            }

            void IList.Remove(object value)
            {
                throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
            }

            void IList.RemoveAt(int index)
            {
                throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
            }

            /// <summary>
            /// In multi-select mode this returns the Entry token. In single-select mode it returns
            /// the item itself, or null for any index other than 0.
            /// </summary>
            internal object GetObjectAt(int index)
            {
                if (this.owner.IsMultiSelectionMode)
                {
                    return this.InnerArray.GetEntryObject(index, SelectedObjectMask);
                }
                if (index != 0)
                {
                    return null;
                }
                return this.owner.SelectedItem;
            }

            [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public object this[int index]
            {
                // In multi-select mode, positions count only entries with the selected bit, in raw
                // order.
                get
                {
                    if (this.owner.IsMultiSelectionMode)
                    {
                        return this.InnerArray.GetItem(index, SelectedObjectMask);
                    }
                    if ((this.owner.SelectedIndex >= 0) && (index == 0))
                    {
                        return this.owner.SelectedItem;
                    }
                    throw new IndexOutOfRangeException();
                }
                set
                {
                    throw new NotSupportedException(ListBoxSelectedObjectCollectionIsReadOnly);
                }
            }

            /// <summary>
            /// Counts again directly rather than using the cached Count.
            /// </summary>
            public void CopyTo(Array destination, int index)
            {
                if (this.owner.IsMultiSelectionMode)
                {
                    int count = this.InnerArray.GetCount(SelectedObjectMask);
                    for (int i = 0; i < count; i++)
                    {
                        destination.SetValue(this.InnerArray.GetItem(i, SelectedObjectMask), i + index);
                    }
                }
                else if (this.owner.SelectedIndex >= 0)
                {
                    destination.SetValue(this.owner.SelectedItem, index);
                }
            }

            public IEnumerator GetEnumerator()
            {
                return this.InnerArray.GetEnumerator(SelectedObjectMask);
            }

            /// <summary>
            /// Reads the raw bit without checking the selection mode. The control's GetSelected
            /// handles single-select separately.
            /// </summary>
            internal bool GetSelected(int index)
            {
                return this.owner.GetItemState(index, SelectedObjectMask);
            }

            /// <summary>
            /// Writes the selected bit without raising events or moving the focus index; callers do
            /// both. In CheckBoxSelectMode the item's check is set to match through
            /// SetItemCheckState. That calls back into the owner's SetSelected, which finds the bit
            /// already equal in multi-select modes and stops the loop.
            /// </summary>
            internal void SetSelected(int index, bool value)
            {
                this.owner.SetItemState(index, SelectedObjectMask, value);
                // Selecting while CheckBoxSelectMode is on can raise ItemCheck and ItemChecked as
                // a side effect.
                if (this.owner.CheckBoxSelectMode)
                {
                    this.owner.SetItemChecked(index, value);
                }
            }


            public void Clear()
            {
                if (this.owner != null)
                {
                    this.owner.ClearSelected();
                }
            }

            /// <summary>
            /// Looks the object up by Equals in Items and sets its selected bit only when it is not
            /// already set. Null and absent values are ignored.
            /// </summary>
            public void Add(object value)
            {
                if (this.owner != null)
                {
                    GListBox.ObjectCollection items = this.owner.Items;
                    if ((items != null) && (value != null))
                    {
                        int index = items.IndexOf(value);
                        if ((index != -1) && !this.GetSelected(index))
                        {
                            this.SetSelected(index, true);
                        }
                    }
                }
            }

            /// <summary>
            /// Clears through owner.SetSelected, which also moves selectedIndex to the next
            /// selected item and raises SelectionChanged.
            /// </summary>
            public void Remove(object value)
            {
                if (this.owner != null)
                {
                    GListBox.ObjectCollection items = this.owner.Items;
                    if ((items != null) && (value != null))
                    {
                        int index = items.IndexOf(value);
                        if ((index != -1) && this.GetSelected(index))
                        {
                            this.owner.SetSelected(index, false);
                        }
                    }
                }
            }
            // Fields
            private GListBox owner;
            private bool stateDirty;
            private int lastVersion;
            private int count;
            /// <summary>
            /// Bit reserved for the selected state in every entry. It is allocated once, when this
            /// type initializes.
            /// </summary>
            internal static int SelectedObjectMask = ItemArray.CreateMask();
        }
        /// <summary>
        /// Read-only list of the raw indices of entries that are checked or indeterminate. It
        /// converts between positions and raw indices using Entry identities, in both directions.
        /// </summary>
        public class CheckedIndexCollection : IList, ICollection, IEnumerable
        {
            private GListBox owner;

            internal CheckedIndexCollection(GListBox owner)
            {
                this.owner = owner;
            }
            internal void Dispose()
            {
            }
            /// <summary>
            /// Same count as CheckedItems: entries with either check bit set.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.owner.CheckedItems.Count;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            bool IList.IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }
            [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public int this[int index]
            {
                // Example: check bits on raw entries [0, 3]; this[1] fetches entry 3 from the
                // AnyMask view and returns 3.
                get
                {
                    object entryObject = this.InnerArray.GetEntryObject(index, CheckedItemCollection.AnyMask);
                    return this.InnerArray.IndexOfIdentifier(entryObject, 0);
                }
            }

            object IList.this[int index]
            {
                get
                {
                    return this[index];
                }
                set
                {
                    throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
                }
            }

            int IList.Add(object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
            }

            void IList.Clear()
            {
                throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
            }

            void IList.Insert(int index, object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
            }

            void IList.Remove(object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
            }

            void IList.RemoveAt(int index)
            {
                throw new NotSupportedException(CheckedListBoxCheckedIndexCollectionIsReadOnly);
            }

            public bool Contains(int index)
            {
                return (this.IndexOf(index) != -1);
            }

            bool IList.Contains(object index)
            {
                return ((index is int) && this.Contains((int)index));
            }

            /// <summary>
            /// Each element costs two linear scans through the indexer.
            /// </summary>
            public void CopyTo(Array dest, int index)
            {
                int count = this.owner.CheckedItems.Count;
                for (int i = 0; i < count; i++)
                {
                    dest.SetValue(this[i], i + index);
                }
            }

            private GListBox.ItemArray InnerArray
            {
                get
                {
                    return this.owner.Items.InnerArray;
                }
            }
            /// <summary>
            /// Enumerates a snapshot array, so later check changes neither affect nor break an
            /// enumeration already under way.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                int[] dest = new int[this.Count];
                this.CopyTo(dest, 0);
                return dest.GetEnumerator();
            }

            /// <summary>
            /// Maps a raw index to its position among checked entries. Returns -1 when the index is
            /// out of range or the item is unchecked.
            /// </summary>
            public int IndexOf(int index)
            {
                if ((index >= 0) && (index < this.owner.Items.Count))
                {
                    object entryObject = this.InnerArray.GetEntryObject(index, 0);
                    return this.owner.CheckedItems.IndexOfIdentifier(entryObject);
                }
                return -1;
            }

            int IList.IndexOf(object index)
            {
                if (index is int)
                {
                    return this.IndexOf((int)index);
                }
                return -1;
            }

        }
        /// <summary>
        /// Read-only view of checked or indeterminate items, plus internal accessors that map
        /// CheckState onto two entry bits. Only three combinations are written: checked only,
        /// indeterminate only, or neither.
        /// </summary>
        public class CheckedItemCollection : IList, ICollection, IEnumerable
        {
            internal CheckedItemCollection(GListBox owner)
            {
                this.owner = owner;
            }

            internal void Dispose()
            {
            }

            /// <summary>
            /// Counts entries with either bit, because GetCount accepts any bit of AnyMask.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.InnerArray.GetCount(AnyMask);
                }
            }

            private GListBox.ItemArray InnerArray
            {
                get
                {
                    return this.owner.Items.InnerArray;
                }
            }

            /// <summary>
            /// Positions count checked and indeterminate entries alike, in raw order.
            /// </summary>
            [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public object this[int index]
            {
                get
                {
                    return this.InnerArray.GetItem(index, AnyMask);
                }
                set
                {
                    throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
                }
            }
            object ICollection.SyncRoot
            {
                get
                {
                    return this;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            bool IList.IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }
            public bool Contains(object item)
            {
                return (this.IndexOf(item) != -1);
            }

            public int IndexOf(object item)
            {
                return this.InnerArray.IndexOf(item, AnyMask);
            }

            internal int IndexOfIdentifier(object item)
            {
                return this.InnerArray.IndexOfIdentifier(item, AnyMask);
            }

            int IList.Add(object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
            }

            void IList.Clear()
            {
                throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
            }

            void IList.Insert(int index, object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
            }

            void IList.Remove(object value)
            {
                throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
            }

            void IList.RemoveAt(int index)
            {
                throw new NotSupportedException(CheckedListBoxCheckedItemCollectionIsReadOnly);
            }

            public void CopyTo(Array dest, int index)
            {
                int count = this.InnerArray.GetCount(AnyMask);
                for (int i = 0; i < count; i++)
                {
                    dest.SetValue(this.InnerArray.GetItem(i, AnyMask), i + index);
                }
            }

            /// <summary>
            /// Indeterminate takes precedence if both bits are set. SetCheckedState never writes
            /// that combination.
            /// </summary>
            internal CheckState GetCheckedState(int index)
            {
                bool itemState = this.owner.GetItemState(index, CheckedItemMask);
                bool isIndeterminate = this.owner.GetItemState(index, IndeterminateItemMask);
                // Each GetItemState call is a direct array lookup, so this costs two lookups and
                // no scan.
                if (isIndeterminate)
                {
                    return CheckState.Indeterminate;
                }
                if (itemState)
                {
                    return CheckState.Checked;
                }
                return CheckState.Unchecked;
            }

            /// <summary>
            /// anyBit true is required here. The default enumerator would demand both bits and
            /// yield nothing for ordinarily checked items.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return this.InnerArray.GetEnumerator(AnyMask, true);
            }

            /// <summary>
            /// Maps the enum onto the two bits, treating unknown values as Unchecked. Each
            /// SetItemState bumps the version. In CheckBoxSelectMode the checked bit is mirrored
            /// into selection, and Indeterminate counts as not selected.
            /// </summary>
            internal void SetCheckedState(int index, CheckState value)
            {
                bool state;
                bool indeterminate;
                switch (value)
                {
                    case CheckState.Unchecked:
                        state = false;
                        indeterminate = false;
                        break;

                    case CheckState.Indeterminate:
                        state = false;
                        indeterminate = true;
                        break;

                    case CheckState.Checked:
                        state = true;
                        indeterminate = false;
                        break;

                    default:
                        state = false;
                        indeterminate = false;
                        break;
                }
                bool wasChecked = this.owner.GetItemState(index, CheckedItemMask);
                bool wasIndeterminate = this.owner.GetItemState(index, IndeterminateItemMask);
                this.owner.SetItemState(index, CheckedItemMask, state);
                this.owner.SetItemState(index, IndeterminateItemMask, indeterminate);
                // The round trip through the owner's SetSelected stops there, because the selected
                // bit already matches or SelectedIndex is unchanged.
                if (this.owner.CheckBoxSelectMode)
                {
                    this.owner.SetSelected(index, state);
                }
            }

            // Fields
            private GListBox owner;
            /// <summary>
            /// Two more bits from the shared counter, each taken once when this type initializes.
            /// </summary>
            internal static int CheckedItemMask = ItemArray.CreateMask();
            internal static int IndeterminateItemMask = ItemArray.CreateMask();
            /// <summary>
            /// Combined mask for the views that treat indeterminate as checked.
            /// </summary>
            internal static int AnyMask = CheckedItemMask | IndeterminateItemMask;
        }


        /// <summary>
        /// Pixel thickness of the insert mark above the marked edge. InsertMarkRect reaches this
        /// far up and half of it plus one down, and ScaleControl rescales it.
        /// </summary>
        protected int InsertMarkSize = 6;
        /// <summary>
        /// Defaults to One, where only selectedIndex matters and the per-entry selected bits are
        /// not maintained.
        /// </summary>
        private SelectionMode selectionMode = SelectionMode.One;
        /// <summary>
        /// Focus index, -1 for none. In single-select mode it is the whole selection. In
        /// multi-select modes it marks the item drawn with focus, while the selected bits live in
        /// the entries.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Item under the mouse, or -1. It drives the hot colors and tooltips, and with
        /// HotHideSelection it also hides selection highlights and steers keyboard navigation.
        /// </summary>
        private int hotlightIndex = -1;
        /// <summary>
        /// Anchor for Shift-range selection. It is reset to -1 when SelectionMode changes and
        /// seeded from the current item on the first key press.
        /// </summary>
        private int extendStartIndex = -1;
        /// <summary>
        /// Item under the mouse at button-down. Mouse-up acts only on that same item, and losing
        /// capture or any mouse-up clears it.
        /// </summary>
        private int pressedIndex = -1;
        /// <summary>
        /// Item carrying the insert mark, or -1 for none.
        /// </summary>
        private int insertMarkIndex = -1;
        /// <summary>
        /// Check glyph size. It is replaced by the skin's size whenever a skin state is loaded or
        /// drawn, and ScaleControl scales it.
        /// </summary>
        protected Size idealCheckSize = new System.Drawing.Size(14, 14);
        /// <summary>
        /// Cached widest item text in pixels, with -1 meaning stale. MaxItemWidth recomputes it
        /// when needed.
        /// </summary>
        private int maxWidth = -1;
        private ObjectCollection items;
        /// <summary>
        /// First visible item, refreshed by CalcTopItem and by the painters.
        /// </summary>
        private int topIndex;
        /// <summary>
        /// Client Y of topIndex, also read by OnScrolling to line the scroll position up with an
        /// item boundary.
        /// </summary>
        internal int topItemY;
        /// <summary>
        /// Non-positive means automatic, that is Font.Height. It is stored as a short.
        /// </summary>
        private short itemHeight = -1;
        private DrawMode drawMode;
        private GSmartSkinHelper skinHelper;
        private GSmartSkinHelper checkBoxSkin;
        private SelectedObjectCollection selectedItems;
        private SelectedIndexCollection selectedIndices;
        private CheckedItemCollection checkedItemCollection;
        private CheckedIndexCollection checkedIndexCollection;
        /// <summary>
        /// Pixel gap between the check glyph and the text.
        /// </summary>
        private short checkboxSpacing = 4;
        /// <summary>
        /// Left padding inside each item in pixels. ContentMargin exposes it as X.
        /// </summary>
        private short leftborder = 2;
        private IComparer listItemSorter;
        private GListBoxStyles listBoxtyles;
        private HorizontalAlignment textAlign;
        private EllipsisPosition ellipsisPosition;
        /// <summary>
        /// Fixed horizontal scroll width. 0 means it is derived from the widest item.
        /// </summary>
        private short horizontalExtent = 0;
        /// <summary>
        /// Nesting depth of BeginUpdate. Extents and repaints wait until it returns to 0.
        /// </summary>
        private short updateCount = 0;
        /// <summary>
        /// Right padding inside each item in pixels. ContentMargin exposes it as Y.
        /// </summary>
        private short rightborder = 2;
        internal const string DefaultSkin = "ListBox";
        internal const string DefaultCheckBoxSkin = "CheckBox";
        private const string InvalidArgument = "Value of '{1}' is not valid for '{0}'.";
        private const string ListBoxVarHeightMultiCol = "ListBox cannot have variable height and be multicolumn. Either make the ListBox owner-draw fixed height, or make the ListBox single column.";
        private const string ListBoxSelectedIndexCollectionIsReadOnly = "ListBox.SelectedIndexCollection is read only.";
        private const string ListBoxSelectedObjectCollectionIsReadOnly = "ListBox.SelectedObjectCollection is read only.";
        private const string ListEnumCurrentOutOfRange = "Enumerator's current position is out of the bounds of the list.";
        private const string CheckedListBoxCheckedItemCollectionIsReadOnly = "CheckedListBox.CheckedItemCollection is read only.";
        private const string CheckedListBoxCheckedIndexCollectionIsReadOnly = "CheckedListBox.CheckedIndexCollection is read only.";

        /// <summary>
        /// The skin helpers are created first so SkinChanged can load render data. Items comes from
        /// the virtual CreateItemCollection, so an override runs before this constructor finishes
        /// and before any derived constructor body.
        /// </summary>
        public GListBox()
        {
            skinHelper = new GSmartSkinHelper(this, GListBox.DefaultSkin);
            skinHelper.SkinChanged += new EventHandler(OnLoadSkin);

            checkBoxSkin = new GSmartSkinHelper(this, GListBox.DefaultCheckBoxSkin);
            // Only the ObjectCollection is created here; its ItemArray and the selected and
            // checked views are created on first use.
            items = CreateItemCollection();
            this.SetStyle(ControlStyles.Selectable, true);
            // Default styles: check on click, click to clear the selection, line scrolling and
            // full zebra stripes.
            SetListStyle(GListBoxStyles.CheckOnClick | GListBoxStyles.CanClickRemoveSelection | GListBoxStyles.LineScroll | GListBoxStyles.FullZebras, true);
            this.TabStop = true;
            this.Pressable = true;
            // Virtual scrolling is on, so the content is positioned by AutoScrollPosition and
            // AutoScrollMinSize rather than by child controls.
            VirtualScroll = true;
        }

        /// <summary>
        /// Clears both skin caches so the next paint reloads the states.
        /// </summary>
        public virtual void OnSkinChanged()
        {
            skinHelper.ClearCache();
            checkBoxSkin.ClearCache();
        }

        /// <summary>
        /// Sets Disposing and releases both skin helpers on every call. The collections are
        /// released only when disposing is true, and base.Dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Set before anything is released, so code that checks it during teardown sees the
            // control as going away.
            Disposing = true;
            this.skinHelper.Dispose();
            this.checkBoxSkin.Dispose();
            if (disposing)
            {
                if (this.items != null)
                {
                    this.items.Dispose();
                }
                if (this.selectedItems != null)
                {
                    this.selectedItems.Dispose();
                }
                if (selectedIndices != null)
                {
                    selectedIndices.Dispose();
                }
                if (checkedItemCollection != null)
                {
                    checkedItemCollection.Dispose();
                }
                if (checkedIndexCollection != null)
                {
                    checkedIndexCollection.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets or clears every bit in flag.
        /// </summary>
        private void SetListStyle(GListBoxStyles flag, bool value)
        {
            listBoxtyles = value ? (listBoxtyles | flag) : (listBoxtyles & ~flag);
        }

        /// <summary>
        /// True only when all bits of flag are set. Every caller passes a single flag.
        /// </summary>
        private bool GetListStyle(GListBoxStyles flag)
        {
            return (listBoxtyles & flag) == flag;
        }

        /// <summary>
        /// Runs when the list skin changes. It takes the render extension from the list skin and
        /// the check size from the check box skin's first state.
        /// </summary>
        private void OnLoadSkin(object sender, EventArgs e)
        {
            // Other painting code reads the render extension from the list skin's first state.
            RenderExtension = skinHelper.GetRenderExtension(0);

            // A skinned check box dictates the glyph size, which GetCheckBoxRect and the text
            // layout both use.
            SkinItemState state = checkBoxSkin.LoadSkinState(0);
            if (state != null)
            {
                idealCheckSize = state.Size;
            }
            else
            {
                // Falls back to the visual-style glyph size, measured on a temporary Graphics for
                // the current handle.
                using (Graphics g = CreateGraphics())
                {
                    idealCheckSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }
            }  

        }
        /// <summary>
        /// Create the item collection for this list box.
        /// </summary>
        protected virtual ObjectCollection CreateItemCollection()
        {
            return new ObjectCollection(this);
        }

        /// <summary>
        /// Each ShouldSerialize method reports whether the property store holds an explicit color.
        /// Empty means the default is in effect and nothing is written to designer code.
        /// </summary>
        private bool ShouldSerializeHighlightForeColor()
        {
            return !Properties.GetColor(KeyHighlightForeColor).IsEmpty;
        }

        private bool ShouldSerializeHighlightBackColor()
        {
            return !Properties.GetColor(KeyHighlightBackColor).IsEmpty;
        }

        private bool ShouldSerializeHighlightNoFocusForeColor()
        {
            return !Properties.GetColor(KeyHighlightNoFocusForeColor).IsEmpty;
        }

        private bool ShouldSerializeHighlightNoFocusBackColor()
        {
            return !Properties.GetColor(KeyHighlightNoFocusBackColor).IsEmpty;
        }

        private bool ShouldSerializeHotlightForeColor()
        {
            return !Properties.GetColor(KeyHotlightForeColor).IsEmpty;
        }

        private bool ShouldSerializeHotlightBackColor()
        {
            return !Properties.GetColor(KeyHotlightBackColor).IsEmpty;
        }

        /// <summary>
        /// Serialized only when an explicit positive height was set.
        /// </summary>
        internal bool ShouldSerializeItemHeight()
        {
            return (this.itemHeight > 0);
        }

        /// <summary>
        /// Back to automatic, so ItemHeight follows Font.Height again.
        /// </summary>
        private void ResetItemHeight()
        {
            itemHeight = -1;
        }

        /// <summary>
        /// Virtual so derived controls can intercept state-bit reads. The selected and checked
        /// views route their reads through here.
        /// </summary>
        protected virtual bool GetItemState(int index, int stateMask)
        {
            return items.InnerArray.GetState(index, stateMask);
        }

        /// <summary>
        /// Virtual counterpart for writes. Every write bumps the array version.
        /// </summary>
        protected virtual void SetItemState(int index, int stateMask, bool value)
        {
            items.InnerArray.SetState(index, stateMask, value);
        }

        /// <summary>
        /// Returns client coordinates that include the scroll offset, or Rectangle.Empty for an
        /// out-of-range index. Fixed height: Top = padded top + index × height − scroll Y. For
        /// example, index 3 at height 16, scroll 20 and top 0 gives 28. Variable height sums the
        /// measured heights of all earlier items, so its cost grows with the index.
        /// </summary>
        public virtual Rectangle GetItemRect(int index)
        {
            if (index < 0 || index >= this.items.Count)
            {
                return Rectangle.Empty;
            }
            Rectangle r = PaddingClientRectangle;
            Point scrollOffset = AutoScrollPosition;
            int height = ItemHeight;
            // Every mode except OwnerDrawVariable uses uniform rows of ItemHeight.
            if (this.DrawMode != DrawMode.OwnerDrawVariable)
            {
                return new Rectangle(r.Left - scrollOffset.X,
                      r.Top + index * height - scrollOffset.Y,
                      r.Width, height);
            }
            // var -- this is slow...
            Point loc = r.Location;
            loc.Offset(-scrollOffset.X, -scrollOffset.Y);
            int count = this.items.Count;
            for (int i = 0; i < count; i++)
            {
                // GetItemHeight measures and caches any item whose height is still 0, so the first
                // call after RefreshItems raises MeasureItem for every earlier item.
                int variableHeight = GetItemHeight(i);
                if (i == index)
                {
                    return new Rectangle(loc.X, loc.Y, r.Width, variableHeight);
                }
                loc.Offset(0, variableHeight);
            }
            return Rectangle.Empty;
        }
        /// <summary>
        /// Updates the index and the side together and repaints once if either changed. Pass -1 to
        /// hide the mark, because InsertMarkRect is empty for out-of-range indices.
        /// </summary>
        public void SetInsertMark(int index, bool after)
        {
            bool invalidate = false;
            if (index != this.insertMarkIndex)
            {
                this.insertMarkIndex = index;
                invalidate = true;
            }

            if (after != this.InsertMarkAfter)
            {
                this.InsertMarkAfter = after;
                invalidate = true;

            }
            if (invalidate)
            {
                this.Invalidate();
            }
        }
        /// <summary>
        /// Returns -1 outside the client area or past the last item. Fixed height example: a point
        /// at Y 50 with scroll 20, top padding 2 and height 16 gives (70 − 2) / 16 = 4.
        /// </summary>
        public virtual int IndexFromPoint(Point p)
        {
            Rectangle rcclient = ClientRectangle;
            // Only the client bounds are tested here; padding is subtracted afterwards for the row
            // arithmetic.
            if (!rcclient.Contains(p))
            {
                return -1;
            }
            rcclient.X += this.Padding.Left;
            rcclient.Y += this.Padding.Top;
            rcclient.Width -= this.Padding.Horizontal;
            rcclient.Height -= this.Padding.Vertical;
            Point scrollOffset = AutoScrollPosition;
            Point loc = p;
            loc.Offset(scrollOffset.X, scrollOffset.Y);
            // The fixed case is a single division, while the variable case walks the items adding
            // up measured heights.
            if (DrawMode != DrawMode.OwnerDrawVariable)
            {
                // special case
                int index = (loc.Y - rcclient.Top) / ItemHeight;
                // A point past the last item gives an index of Count or more and falls through to
                // -1.
                if (index >= 0 && index < this.items.Count)
                {
                    return index;
                }
            }
            else
            {
                // slow case: variable height items
                int y = rcclient.Top - scrollOffset.Y;
                // Each step may raise MeasureItem for an item that has not been measured yet.
                for (int i = 0; i < this.items.Count; i++)
                {
                    int variableHeight = GetItemHeight(i);
                    if (p.Y < (y + variableHeight))
                    {
                        return i;
                    }
                    y += variableHeight;
                }
            }
            return -1;
        }
        /// <summary>
        /// For fixed heights, finds the item at a point, or for a point above or below the items
        /// the nearest one in the given direction. SelectByRect uses it to pull rubber-band corners
        /// inward. Example: 10 items and a point below them gives indexUnderPoint 12, and Up
        /// returns min(12, 10) − 1 = 9.
        /// </summary>
        public virtual int FindNearestIndex(SearchDirectionHint dir, Point pt)
        {
            int numItems = this.Items.Count;
            if (numItems == 0)
            {
                return -1;
            }
            Rectangle r = PaddingClientRectangle;
            Point loc = r.Location;
            Point offset = AutoScrollPosition;
            loc.Offset(-offset.X, -offset.Y);
            Point p = new Point(pt.X - loc.X, pt.Y - loc.Y);
            int itemHeight = ItemHeight;
            int indexUnderPoint = -1;
            // Points left or right of the item column return -1 whatever the direction.
            if (p.X < 0 || p.X > r.Width)
            {
                return -1;
            }
            if (p.Y >= 0)
            {
                indexUnderPoint = (p.Y / itemHeight);
            }
            // A point inside the rows returns its row directly.
            if (indexUnderPoint >= 0 && indexUnderPoint < numItems)
            {
                return indexUnderPoint;
            }
            else
            {
                // Above the first item, indexUnderPoint stays -1. Up then gives -1, while Down
                // turns it into min(numItems − 1, 0) = 0.
                switch (dir)
                {
                    case SearchDirectionHint.Left:
                    case SearchDirectionHint.Up:
                        if (indexUnderPoint > 0)
                        {
                            // Clamps to the last item, so for 10 items any point below the list
                            // maps to 9.
                            return Math.Max(0, Math.Min(indexUnderPoint, numItems) - 1);
                        }
                        break;

                    case SearchDirectionHint.Right:
                    case SearchDirectionHint.Down:
                        if (indexUnderPoint < numItems - 1)
                        {
                            // With indexUnderPoint -1 this returns 0, the first item.
                            return Math.Min(numItems - 1, indexUnderPoint + 1);
                        }
                        break;
                }
            }
            return -1;
        }
        /// <summary>
        /// Maps a frame-selection rectangle to an index range using its top and bottom midpoints,
        /// rounding toward the inside. The selection is then replaced with that range. Rectangles
        /// with no area are ignored.
        /// </summary>
        public override void SelectByRect(Rectangle rect)
        {
            if (rect.Width > 0 && rect.Height > 0)
            {
                int nStartIndex = 0;
                int nEndIndex = 0;
                Point topCenter = new Point(rect.X + rect.Width / 2, rect.Top);
                Point bottomCenter = new Point(rect.X + rect.Width / 2, rect.Bottom);
                nStartIndex = this.FindNearestIndex(SearchDirectionHint.Down, topCenter);
                nEndIndex = this.FindNearestIndex(SearchDirectionHint.Up, bottomCenter);
                SelectByRange(nStartIndex, nEndIndex);
            }
        }
        /// <summary>
        /// Multi-select only. Deselects everything outside [startIndex, endIndex], selects
        /// everything inside, and moves the focus index to startIndex without changing the Shift
        /// anchor. One SelectionChanged is raised if any bit changed. A negative start or a
        /// reversed range does nothing.
        /// </summary>
        public void SelectByRange(int startIndex, int endIndex)
        {
            if (!IsMultiSelectionMode)
            {
                return;
            }
            if (endIndex >= startIndex && startIndex >= 0)
            {
                bool selectionChanged = false;
                BeginUpdate();
                try
                {
                    // Bits are changed directly through SelectedItems so that only one
                    // SelectionChanged is raised, after all three passes.
                    for (int i = 0; i < startIndex; ++i)
                    {
                        if (GetSelected(i))
                        {
                            selectionChanged = true;
                            SelectedItems.SetSelected(i, false);
                        }
                    }

                    // Already selected items are skipped, so selectionChanged reflects real
                    // changes only.
                    for (int i = startIndex; i <= endIndex; ++i)
                    {
                        if (!GetSelected(i))
                        {
                            selectionChanged = true;
                            SelectedItems.SetSelected(i, true);
                        }
                    }
                    // Clears whatever lies after the range, up to the current item count.
                    for (int i = endIndex + 1; i < Items.Count; ++i)
                    {
                        if (GetSelected(i))
                        {
                            selectionChanged = true;
                            SelectedItems.SetSelected(i, false);
                        }
                    }
                    // partialOk true allows a partly visible start item to stay where it is
                    // instead of scrolling.
                    SetSelectedIndex(startIndex, false, false, false, true);
                    if (selectionChanged)
                    {
                        OnSelectionChanged(EventArgs.Empty);
                    }
                }
                finally
                {
                    // EndUpdate(false) repaints without recomputing extents, since the set of
                    // items has not changed.
                    EndUpdate(false);
                }
            }
        }
        /// <summary>
        /// Sorts again only when Sorted is on, preferring ListBoxItemSorter over the built-in text
        /// order. The ObjectCollection sort keeps the selected item selected and visible.
        /// </summary>
        public void Sort()
        {
            SelectedObjectCollection tempSelectedItems = this.SelectedItems;
            tempSelectedItems.EnsureUpToDate();

            if (this.Sorted && (this.items != null))
            {
                // A derived DefaultItemSorter applies when no explicit sorter was set.
                IComparer tempListItemSorter = this.ListBoxItemSorter;
                if (tempListItemSorter != null)
                {
                    this.items.Sort(tempListItemSorter);
                }
                else
                {
                    this.items.Sort();
                }
            }
        }

        /// <summary>
        /// Runs only when Sorted is off. With Sorted on, AddInternal relies on the entries being in
        /// text order for BinarySearch.
        /// </summary>
        public void Sort(IComparer comparer)
        {
            SelectedObjectCollection tempSelectedItems = this.SelectedItems;
            tempSelectedItems.EnsureUpToDate();

            // A null comparer is ignored rather than falling back to text order.
            if (!this.Sorted && (this.items != null) && (comparer != null))
            {
                this.items.Sort(comparer);
            }
        }

        /// <summary>
        /// Case-insensitive unless the five-argument overload is used.
        /// </summary>
        internal int FindStringInternal(string str, IList items, int startIndex, bool exact)
        {
            return FindStringInternal(str, items, startIndex, exact, true);
        }

        /// <summary>
        /// Searches the given list cyclically, starting just after startIndex and wrapping around,
        /// checking each item once. A startIndex of -1 starts at 0. Example: 5 items with
        /// startIndex 3 are checked in the order 4, 0, 1, 2, 3. Texts come from GetItemText, so
        /// Format handlers apply.
        /// </summary>
        internal int FindStringInternal(string str, IList items, int startIndex, bool exact, bool ignorecase)
        {
            if (str == null || items == null)
            {
                return -1;
            }

            // startIndex must be -1 or a valid index; anything else returns -1 without searching.
            if (startIndex < -1 || startIndex >= items.Count)
            {
                return -1;
            }

            // Get the starting point
            bool fSameAsPrefix = false;
            int length = str.Length;
            int count = 0;

            // Starting after startIndex lets repeated calls step through successive matches.
            int thisItemIndex = (startIndex + 1) % items.Count;

            while (count < items.Count)
            {
                count++;

                // Exact mode compares whole texts under the current culture.
                if (exact)
                {
                    fSameAsPrefix = (String.Compare(str, GetItemText(items[thisItemIndex]), ignorecase, CultureInfo.CurrentCulture) == 0);
                }
                else
                {
                    // Prefix mode compares only the first str.Length characters, so "ab" matches
                    // "abc".
                    fSameAsPrefix = (String.Compare(str, 0, GetItemText(items[thisItemIndex]), 0, length, ignorecase, CultureInfo.CurrentCulture) == 0);
                }
                if (fSameAsPrefix)
                {
                    return thisItemIndex;
                }
                thisItemIndex = (thisItemIndex + 1) % items.Count;
            }
            return -1;
        }
        /// <summary>
        /// Sets the vertical small change to one item height, so clicking a scroll arrow moves one
        /// row.
        /// </summary>
        protected override void SyncScrollBars(bool autoScroll)
        {
            base.SyncScrollBars(autoScroll);
            if (this.VerticalScroll != null)
            {
                this.VerticalScroll.SmallChange = ItemHeight;
            }
        }
        /// <summary>
        /// Returns the content height as the Height of the size; the local named width actually
        /// holds that height. Fixed mode uses count × ItemHeight. Variable mode raises MeasureItem
        /// for every item and sums the results, without reading or filling the height cache.
        /// </summary>
        protected virtual Size CalcExtent()
        {
            if (items == null)
            {
                return Size.Empty;
            }
            int height = ItemHeight;
            int count = System.Math.Max(0, items.Count);
            int width = 0;
            // Example: 25 items at height 16 give a content height of 400 pixels.
            if (drawMode != DrawMode.OwnerDrawVariable)
            {
                width = count * height;
            }
            else
            {
                // A temporary Graphics is created for each call, so large variable-height lists
                // make this expensive.
                using (Graphics g = CreateGraphics())
                {
                    for (int i = 0; i < count; i++)
                    {
                        var ea = new MeasureItemEventArgs(g, i, height);
                        OnMeasureItem(ea);
                        width += ea.ItemHeight;
                    }
                }
            }
            return new System.Drawing.Size(0, width);
        }

        /// <summary>
        /// Skipped while updates are held back; EndUpdate(true) calls it once the counter reaches
        /// 0. It sets the vertical scroll range first, then replaces the width when horizontal
        /// scrolling applies.
        /// </summary>
        public void UpdateExtent()
        {
            if (this.updateCount == 0)
            {
                Size extent = this.CalcExtent();
                AutoScrollMinSize = extent;
                this.UpdateHorizontalExtent();
            }
        }
        /// <summary>
        /// Applies only to single-column lists with HorizontalScrollbar on. It uses
        /// HorizontalExtent when set, otherwise MaxItemWidth, and keeps the current height.
        /// </summary>
        private void UpdateHorizontalExtent()
        {
            if ((!this.MultiColumn && this.HorizontalScrollbar) && (this.updateCount == 0))
            {
                int width = this.horizontalExtent;
                if (width == 0)
                {
                    width = this.MaxItemWidth;
                }
                AutoScrollMinSize = new Size(width, AutoScrollMinSize.Height);
            }
        }

        /// <summary>
        /// Keeps maxWidth current without measuring everything again. An added item can widen it,
        /// while removing an item at least as wide marks it stale as -1. If the cache is already
        /// stale nothing is measured, and MaxItemWidth recomputes it later.
        /// </summary>
        private void UpdateMaxItemWidth(object item, bool removing)
        {
            // With no horizontal scroll bar, or with a fixed extent, the cache is unused, so it is
            // simply marked stale.
            if (!this.HorizontalScrollbar || (this.horizontalExtent > 0))
            {
                this.maxWidth = -1;
            }
            else if (this.maxWidth > -1)
            {
                int itemWidth;
                using (Graphics dc = this.CreateGraphics())
                {
                    itemWidth = (int)Math.Ceiling((double)dc.MeasureString(this.GetItemText(item), this.Font).Width);
                }
                // Example: cached 120. Removing a 120-pixel item marks the cache stale, while
                // removing a 90-pixel item leaves it at 120.
                if (removing)
                {
                    if (itemWidth >= this.maxWidth)
                    {
                        this.maxWidth = -1;
                    }
                }
                else if (itemWidth > this.maxWidth)
                {
                    this.maxWidth = itemWidth;
                }
            }
        }

        /// <summary>
        /// Measures every item's text and returns the larger of that width and oldMax. MaxItemWidth
        /// passes -1, so the measured width wins.
        /// </summary>
        internal virtual int ComputeMaxItemWidth(int oldMax)
        {
            string[] itemTextCache = new string[Items.Count];
            for (int i = 0; i < Items.Count; i++)
            {
                itemTextCache[i] = GetItemText(Items[i]);
            }

            Size extent = LayoutUtils.OldGetLargestStringSizeInCollection(Font, itemTextCache);

            return Math.Max(oldMax, extent.Width);
        }

        private void CheckNoDataSource()
        {
        }

        /// <summary>
        /// Each call must be matched by EndUpdate. Calls nest, and only the outermost EndUpdate
        /// applies extents and repaints.
        /// </summary>
        public void BeginUpdate()
        {
            this.updateCount++;
        }

        public void EndUpdate()
        {
            this.EndUpdate(true);
        }

        /// <summary>
        /// Decrements the counter. When it reaches 0, extents are recomputed if updateLayout is set
        /// and the whole control is repainted. Callers that only changed selection pass false.
        /// </summary>
        public void EndUpdate(bool updateLayout)
        {
            this.updateCount--;
            if (this.updateCount == 0)
            {
                if (updateLayout)
                {
                    this.UpdateExtent();
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Drops repaint requests while updates are held back. The final EndUpdate repaints
        /// everything instead.
        /// </summary>
        public override void Invalidate(Rectangle rect, GControlInvalidateFlags flags)
        {
            if (this.updateCount == 0)
            {
                base.Invalidate(rect, flags);
            }
        }

        /// <summary>
        /// Clears the cached height so a variable-height item is measured again, then repaints.
        /// </summary>
        protected void RefreshItem(int index)
        {
            if (index >= 0 && index < this.items.Count)
            {
                this.items.InnerArray.SetItemHeight(index, 0);
                Invalidate();
            }
        }
        /// <summary>
        /// Forces every item to be measured again, then Refresh raises MeasureItem in variable mode
        /// and repaints.
        /// </summary>
        protected virtual void RefreshItems()
        {
            this.items.InnerArray.ResetAllItemHeight(0);
            Refresh();
        }

        /// <summary>
        /// When CheckBoxSelectMode is switched on, sets every item's check state to match its
        /// selection. Each change goes through SetItemCheckState and raises the check events.
        /// </summary>
        private void ResetItemsCheckBoxSelect()
        {
            if (CheckBoxSelectMode)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    SetItemChecked(i, GetSelected(i)); //check object selcted
                }
            }
        }

        /// <summary>
        /// In variable mode raises MeasureItem for every item before the base repaint. The results
        /// are not stored in the height cache here.
        /// </summary>
        public override void Refresh()
        {
            int height = this.ItemHeight;
            if (drawMode == DrawMode.OwnerDrawVariable)
            {
                int count = this.Items.Count;
                using (Graphics g = CreateGraphics())
                {
                    for (int i = 0; i < count; i++)
                    {
                        var ea = new MeasureItemEventArgs(g, i, height);
                        OnMeasureItem(ea);
                    }
                }
            }
            base.Refresh();
        }

        /// <summary>
        /// Multi-select only. Selects every item, sets the focus index to 0 if nothing had focus,
        /// and raises SelectionChanged once if anything changed.
        /// </summary>
        public void SelectAll()
        {
            if (this.IsMultiSelectionMode)
            {
                this.BeginUpdate();
                try
                {
                    bool selectionChanged = false;
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        if (!this.GetSelected(i))
                        {
                            selectionChanged = true;
                            this.SelectedItems.SetSelected(i, true);
                        }
                    }
                    // Focus moves to 0 silently, with no events and no anchor change, because
                    // SelectionChanged is raised just below.
                    if ((this.SelectedIndex < 0) && (this.items.Count > 0))
                    {
                        this.SetSelectedIndex(0, false, false, false);
                    }
                    if (selectionChanged)
                    {
                        this.OnSelectionChanged(EventArgs.Empty);
                    }
                }
                finally
                {
                    this.EndUpdate(false);
                }
            }
        }

        /// <summary>
        /// Single-select clears through SelectedIndex, which raises its own events whatever
        /// raiseSelectionChanged says. Multi-select first moves the focus index and anchor to -1
        /// without raising anything. It then clears each set bit and raises one event only when
        /// asked and something changed. Keyboard navigation passes false and raises its own event
        /// afterwards.
        /// </summary>
        protected void InnerClearSelected(bool raiseSelectionChanged)
        {
            switch (this.SelectionMode)
            {
                // None also lands here, so clearing in None mode only resets SelectedIndex.
                case SelectionMode.One:
                default:
                    this.SelectedIndex = -1;
                    return;

                // Both multi modes clear by walking every item, since the selected bits live in
                // the entries.
                case SelectionMode.MultiSimple:
                case SelectionMode.MultiExtended:
                    this.BeginUpdate();
                    try
                    {
                        bool selectionChanged = false;
                        // Moving focus to -1 first means the later bit clears leave no focused
                        // item behind.
                        this.SetSelectedIndex(-1, false, false, true);
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            if (this.GetSelected(i))
                            {
                                selectionChanged = true;
                                this.SelectedItems.SetSelected(i, false);
                            }
                        }
                        if (raiseSelectionChanged)
                        {
                            if (selectionChanged)
                            {
                                this.OnSelectionChanged(EventArgs.Empty);
                            }
                        }
                    }
                    finally
                    {
                        this.EndUpdate(false);
                    }
                    return;
            }
        }
        /// <summary>
        /// Public clear that always raises SelectionChanged when something was selected.
        /// </summary>
        public void ClearSelected()
        {
            this.InnerClearSelected(true);
        }

        /// <summary>
        /// Same as MakeItemVisible without partialOk: the item ends up fully in view.
        /// </summary>
        public void EnsureVisible(int index)
        {
            this.MakeItemVisible(index, false);
        }

        public void MakeItemVisible(int index)
        {
            this.MakeItemVisible(index, false);
        }
        /// <summary>
        /// Scrolls vertically just far enough to bring the item into view. With partialOk, an item
        /// that is already partly visible is left alone. Example: an item at Y −10..6 in a client
        /// area 0..100 scrolls up by 10. Out-of-range indices do nothing.
        /// </summary>
        public void MakeItemVisible(int index, bool partialOk)
        {
            Rectangle itemRect = this.GetItemRect(index);
            if (!itemRect.IsEmpty)
            {
                Rectangle clientRectangle = this.ClientRectangle;
                Point point = this.AutoScrollPosition;
                bool ctls = this.LineScroll;
                // LineScroll is turned off so OnScrolling does not move the exact target; the
                // finally block turns it back on.
                this.LineScroll = false;
                try
                {
                    // An item above the client top is brought down to the top edge; an item below
                    // the bottom is brought up to the bottom edge.
                    if (itemRect.Top < clientRectangle.Top)
                    {
                        if (itemRect.Bottom < clientRectangle.Bottom && (!partialOk || itemRect.Bottom <= clientRectangle.Top))
                        {
                            // Example from above: max(−10, 6 − 100) = −10, and the new scroll Y is
                            // clamped so it never goes below 0.
                            int delta = Math.Max(itemRect.Top - clientRectangle.Top, itemRect.Bottom - clientRectangle.Bottom);
                            int y = Math.Max(0, point.Y + delta);
                            AutoScrollPosition = new Point(point.X, y);
                        }
                    }
                    else if (itemRect.Bottom > clientRectangle.Bottom && itemRect.Top > clientRectangle.Top)
                    {
                        if (!partialOk || itemRect.Top >= itemRect.Bottom)
                        {
                            int delta = Math.Min(itemRect.Top - clientRectangle.Top, itemRect.Bottom - clientRectangle.Bottom);
                            AutoScrollPosition = new Point(point.X, point.Y + delta);
                        }
                    }
                }
                finally
                {
                    this.LineScroll = ctls;
                }
            }
        }

        /// <summary>
        /// Marks SelectedItems as out of date only if that collection has been created.
        /// </summary>
        private void SelectedDirty()
        {
            if (this.selectedItems != null)
            {
                this.selectedItems.Dirty();
            }
        }

        /// <summary>
        /// Returns false for out-of-range indices instead of throwing. In One mode it compares with
        /// selectedIndex, otherwise it reads the entry bit, which None mode uses too.
        /// </summary>
        public bool GetSelected(int index)
        {
            if (index < 0 || index >= this.items.Count)
            {
                return false;
            }
            // In One mode the entry bits are not maintained, so selectedIndex is the only source.
            if (this.SelectionMode == SelectionMode.One)
            {
                return (index == this.selectedIndex);
            }
            SelectedObjectCollection selectedObjectCollection = this.SelectedItems;
            return selectedObjectCollection.GetSelected(index);
        }
        /// <summary>
        /// Out-of-range indices are ignored. In One mode it just moves or clears SelectedIndex. In
        /// other modes the bit changes only on a real change. Selecting when nothing has focus
        /// moves focus there, and deselecting the focused item moves focus to the first remaining
        /// selected index. SelectionChanged fires once for each real change.
        /// </summary>
        public void SetSelected(int index, bool selected)
        {
            if (index < 0 || index >= this.items.Count)
            {
                return;
            }

            // SelectedIndex raises its own events, so this branch returns right after setting it.
            if (this.selectionMode == SelectionMode.One)
            {
                if (selected)
                {
                    this.SelectedIndex = index;
                }
                else
                {
                    this.SelectedIndex = -1;
                }
                return;
            }
            // The early comparison means selecting an already selected item raises nothing.
            SelectedObjectCollection selectedObjectCollection = this.SelectedItems;
            if (selectedObjectCollection.GetSelected(index) != selected)
            {
                selectedObjectCollection.SetSelected(index, selected);
                // The first selected item in an empty selection also becomes the focus item.
                if (selected)
                {
                    if (this.selectedIndex < 0)
                    {
                        this.selectedIndex = index;
                    }
                }
                else if (this.selectedIndex == index)
                {
                    // Marked out of date before SelectedIndices is enumerated below to find the
                    // new focus item.
                    this.selectedIndex = -1;
                    this.SelectedDirty();
                    // Takes the first selected raw index, or leaves -1 when nothing else is
                    // selected.
                    foreach (int i in this.SelectedIndices)
                    {
                        this.selectedIndex = i;
                        break;
                    }
                }
                // Raised for every real change, including ones made through SelectedIndices.Add or
                // Remove.
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the cached height, measuring through MeasureItem on first use with ItemHeight as
        /// the proposed value. Out-of-range indices give 0. If a handler reports 0, the item is
        /// measured again the next time.
        /// </summary>
        public int GetItemHeight(int index)
        {
            if ((index < 0) || (index >= this.items.Count))
            {
                return 0;
            }
            int itemHeight = this.ItemHeight;
            int variableHeight = this.items.InnerArray.GetItemHeight(index);
            // A temporary Graphics is created only when the height has to be measured.
            if (variableHeight <= 0)
            {
                using (Graphics g = CreateGraphics())
                {
                    var ea = new MeasureItemEventArgs(g, index, itemHeight);
                    OnMeasureItem(ea);
                    SetItemHeight(index, ea.ItemHeight);
                    variableHeight = ea.ItemHeight;
                }
            }
            return variableHeight;
        }

        /// <summary>
        /// Stores a height and repaints. The scroll extent is not recomputed here.
        /// </summary>
        public void SetItemHeight(int index, int newItemHeight)
        {
            if ((index < 0) || (index >= this.items.Count))
            {
                return;
            }
            this.items.InnerArray.SetItemHeight(index, newItemHeight);
            this.Invalidate();
        }

        /// <summary>
        /// Throws for out-of-range indices, unlike the selection getters, which return false.
        /// </summary>
        public CheckState GetItemCheckState(int index)
        {
            if ((index < 0) || (index >= this.Items.Count))
            {
                throw new ArgumentOutOfRangeException("index", string.Format(InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
            }
            CheckedItemCollection checkedItemCollection = this.CheckedItems;
            return checkedItemCollection.GetCheckedState(index);
        }

        /// <summary>
        /// Indeterminate counts as checked.
        /// </summary>
        public bool GetItemChecked(int index)
        {
            return (this.GetItemCheckState(index) != CheckState.Unchecked);
        }

        /// <summary>
        /// Checks the index and enum value, then raises ItemCheck with the old and new values. A
        /// handler may change NewValue, and the state is written only if that final value differs
        /// from the current one. ItemChecked and a repaint of that item follow the write.
        /// </summary>
        public void SetItemCheckState(int index, CheckState value)
        {
            if ((index < 0) || (index >= this.Items.Count))
            {
                throw new ArgumentOutOfRangeException("index", string.Format(InvalidArgument, "index", index.ToString(CultureInfo.CurrentCulture)));
            }
            // Accepts only the range Unchecked through Indeterminate; any other numeric value
            // throws.
            if (!ClientUtils.IsEnumValid(value, (int)value, (int)CheckState.Unchecked, (int)CheckState.Indeterminate))
            {
                throw new InvalidEnumArgumentException("value", (int)value, typeof(CheckState));
            }
            CheckedItemCollection checkedItemCollection = this.CheckedItems;
            CheckState checkedState = checkedItemCollection.GetCheckedState(index);
            if (value != checkedState)
            {
                // The handler sees the current state as its old value, so it can veto a change by
                // setting NewValue back to it.
                ItemCheckEventArgs itemCheckArg = new ItemCheckEventArgs(index, value, checkedState);
                this.OnItemCheck(itemCheckArg);
                // A vetoed change leaves the bits, the events and the painting untouched.
                if (itemCheckArg.NewValue != checkedState)
                {
                    checkedItemCollection.SetCheckedState(index, itemCheckArg.NewValue);
                    this.OnItemChecked(new GListBoxItemCheckedEventArgs(index));
                    this.InvalidateItem(index);
                }
            }
        }

        /// <summary>
        /// Maps true to Checked and false to Unchecked; Indeterminate needs SetItemCheckState.
        /// </summary>
        public void SetItemChecked(int index, bool value)
        {
            this.SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);
        }

        /// <summary>
        /// Repaints only the item's rectangle; out-of-range items are skipped.
        /// </summary>
        public void InvalidateItem(int index)
        {
            Rectangle rc = this.GetItemRect(index);
            if (!rc.IsEmpty)
            {
                Invalidate(rc);
            }
        }
        /// <summary>
        /// Empty unless CheckBoxes is on. Mouse moves test the pointer against this rectangle.
        /// </summary>
        public virtual Rectangle GetItemCheckBoxRect(int index)
        {
            if (this.CheckBoxes)
            {
                Rectangle itemRect = this.GetItemRect(index);
                return GetCheckBoxRect(itemRect);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Centers the glyph vertically, using an offset of 0 when the glyph is as tall as the
        /// item. It places the glyph leftborder from the left, or for right-to-left at the right
        /// edge minus the glyph, rightborder and spacing. Example: item height 20 and a 14-pixel
        /// glyph give a Y offset of 3.
        /// </summary>
        public virtual Rectangle GetCheckBoxRect(Rectangle itemRect)
        {
            int yOffset = Math.Max((itemRect.Height - idealCheckSize.Height) / 2, 0);
            // Keeps the glyph's bottom from passing the item's bottom.
            if (yOffset + idealCheckSize.Height > itemRect.Height)
            {
                yOffset = itemRect.Height - idealCheckSize.Height;
            }
            Rectangle rc = new Rectangle(itemRect.X + leftborder, itemRect.Y + yOffset, idealCheckSize.Width, idealCheckSize.Height);
            // Right-to-left mirrors only the glyph. GetItemTextRect and PaintItemDefault move the
            // text to the left to match.
            if (this.RightToLeft == RightToLeft.Yes)
            {
                rc.X = (itemRect.X + itemRect.Width) - idealCheckSize.Width - rightborder - checkboxSpacing;

            }
            return rc;
        }

        /// <summary>
        /// Picks one of three skin states from the check flags: index 0 for plain checked, 1 for
        /// unchecked, 2 for checked plus Inactive (indeterminate). A found skin also resets
        /// idealCheckSize and the box to its size. Without a skin it falls back to visual-style
        /// rendering, then to classic drawing, which flags the paint args for alpha correction.
        /// </summary>
        public void DrawCheckBox(SkinPaintEventArgs e, Rectangle box,
             ButtonState checkState, bool isEnabled, bool isHot, bool isPressed)
        {
            SkinItemState uncheckedSkin = checkBoxSkin.LoadSkinState(0, isEnabled, isHot, isPressed);
            SkinItemState uncheckedSkin2 = checkBoxSkin.LoadSkinState(1, isEnabled, isHot, isPressed);
            SkinItemState checkedSkin = checkBoxSkin.LoadSkinState(2, isEnabled, isHot, isPressed);
            SkinItemState skin;
            bool isInactive = false;
            // Indeterminate is encoded as Checked plus Inactive by PaintItem, so the Inactive bit
            // matters only inside the checked branch.
            if ((checkState & ButtonState.Checked) == ButtonState.Checked)
            {
                isInactive = (checkState & ButtonState.Inactive) == ButtonState.Inactive;

                if (isInactive)
                {
                    skin = checkedSkin;
                }
                else
                {
                    skin = uncheckedSkin;
                }
            }
            else
            {
                skin = uncheckedSkin2;
            }

            // The skin size overrides the size used for later layout too, so a skin with a
            // different glyph size changes text placement.
            if (skin != null)
            {
                this.idealCheckSize = skin.Size;
                box.Size = skin.Size;
                skin.Draw(e.WinGraphics, box);
                return;
            }
            else if (System.Windows.Forms.Application.RenderWithVisualStyles)
            {
                // Inactive is removed from the button state and passed as a separate flag instead.
                checkState &= ~ButtonState.Inactive;
                System.Windows.Forms.VisualStyles.CheckBoxState cbstate = CheckBoxRenderer.ConvertFromButtonState(checkState, isInactive, isHot);
                CheckBoxRenderer.DrawCheckBox(e.WinGraphics, new Point(box.X, box.Y), cbstate);
            }
            else
            {
                // Classic drawing goes through GDI, which loses alpha on layered surfaces, so the
                // paint args are flagged for correction.
                GControlPaint.DrawCheckBox(e.WinGraphics, box, checkState);
                e.NeedFixAlpha = true;
            }
        }
        /// <summary>
        /// Both fill helpers paint e.BackColor, which PaintItem has already set to the hot or
        /// highlight color.
        /// </summary>
        private void FillItemSelected(SkinDrawItemEventArgs e, Rectangle bounds)
        {
            GControlPaint.PaintBackColor(e.Args, bounds, e.BackColor);
        }

        private void FillItemHotLight(SkinDrawItemEventArgs e, Rectangle bounds)
        {
            GControlPaint.PaintBackColor(e.Args, bounds, e.BackColor);
        }

        /// <summary>
        /// Default painting when DrawDefault is still set after DrawItem. It paints the background
        /// for a hot or selected state, then the check box, then the text inside the borders, then
        /// a focus rectangle. With HotHideSelection and a hot item, selected items get no
        /// background fill.
        /// </summary>
        protected void PaintItemDefault(SkinDrawItemEventArgs e)
        {
            Rectangle r = e.Bounds;
            Rectangle textBounds;
            bool isHotLight = (e.State & DrawItemState.HotLight) == DrawItemState.HotLight;
            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            // None mode paints neither hot nor selected backgrounds.
            if (selectionMode != SelectionMode.None)
            {
                if (isHotLight && !HotlightBackColor.IsEmpty)
                {
                    FillItemHotLight(e, r);
                }
                else if (isSelected && !(HotHideSelection && hotlightIndex >= 0))
                {
                    FillItemSelected(e, r);
                }
            }
            // The pressed look appears only while the mouse is down over the hot item's own glyph.
            if (CheckBoxes)
            {
                ButtonState checkState = e.checkState;
                bool mouseInCheckOver = isHotLight && MouseInCheckBox;
                bool isPressed = mouseInCheckOver && Pressed;
                Rectangle box = GetCheckBoxRect(r);
                DrawCheckBox(e.Args, box, checkState, Enabled, mouseInCheckOver, isPressed);

                // Text starts after the glyph plus the left border and spacing. Right-to-left
                // keeps the same width but moves the text to the left border, leaving the glyph on
                // the right.
                textBounds = new Rectangle(r.X + box.Width + leftborder + checkboxSpacing, r.Y, r.Width - (box.Width + leftborder + rightborder + checkboxSpacing), r.Height);

                // Mirrors the layout to match GetCheckBoxRect's right-to-left placement.
                if (RightToLeft == RightToLeft.Yes)
                {
                    textBounds.X = r.X + leftborder;
                }
            }
            else
            {
                textBounds = new Rectangle(r.Left + leftborder,
                    r.Top, r.Width - leftborder - rightborder, r.Height);
            }

            // GetItemText applies FormattingEnabled and the Format event, so the painted text
            // matches the sort and width text.
            string text = GetItemText(e.Item);
            Rectangle rt;
            // Both branches use the same rectangle.
            if (CheckBoxes)
                rt = new Rectangle(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height);
            else
                rt = textBounds;
            Color foreColor = e.ForeColor;
            // Compatible mode draws with GDI+; otherwise GDI draws the text, and the paint args
            // are flagged for alpha correction.
            if (UseCompatibleTextRendering)
            {
                GPTextRenderer.DrawText(e.Graphics, text,
                e.Font, rt, foreColor, e.textFlags);
            }
            else
            {

                GDITextRenderer.DrawText(e.WinGraphics, text,
                    e.Font, rt, foreColor, e.textFlags);
                e.Args.NeedFixAlpha = true;
            }
            // A focus rectangle is drawn only when the item has focus, the control is focused and
            // focus cues are shown.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus && Focused && ShowFocusCues)
            {
                Rectangle shadow = Rectangle.Inflate(textBounds, -1, -1);
                GControlPaint.DrawFocusRectangle(e.WinGraphics, shadow);
            }
        }
        /// <summary>
        /// Builds the draw state: selected comes from the entry bit in multi modes and from
        /// selectedIndex otherwise, focus needs the control focused, and hot comes from
        /// hotlightIndex. It then picks hot or highlight colors, adds check flags and raises
        /// DrawItem. Default painting follows when DrawDefault is true afterwards.
        /// </summary>
        protected virtual void PaintItem(SkinPaintEventArgs e, object item,
            int index, Rectangle itemRect, TextFormatFlags textFlags, Color foreColor, Color backColor)
        {
            DrawItemState state = DrawItemState.None;
            // In multi modes the selected bit and the focus index are independent, so an item can
            // have focus without being selected.
            if (this.SelectionMode == SelectionMode.MultiSimple || this.SelectionMode == SelectionMode.MultiExtended)
            {
                if (this.SelectedItems.GetSelected(index))
                {
                    state |= DrawItemState.Selected;
                }
                if (index == this.selectedIndex && this.Focused)
                {
                    state |= DrawItemState.Focus;
                }
            }
            else if (index == this.selectedIndex)
            {
                if (this.Focused)
                {
                    state |= DrawItemState.Focus;
                }
                state |= DrawItemState.Selected;
            }
            // Hot state is independent of selection and takes color precedence below.
            if (index == this.hotlightIndex)
            {
                state |= DrawItemState.HotLight;
            }
            // Hot colors take precedence over selection colors, and an empty hot color keeps the
            // selection or normal color.
            if (selectionMode != SelectionMode.None)
            {
                if ((state & DrawItemState.HotLight) == DrawItemState.HotLight)
                {
                    Color c = HotlightBackColor;
                    if (!c.IsEmpty)
                    {
                        backColor = this.HotlightBackColor;
                    }
                }
                else if ((state & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    // Check to see if we are supposed to hide the selection
                    // when moving around in list box with the arrow keys.  If the hotlightIndex
                    // is greater than or equal to zero, we should hide the selection.
                    if (!(HotHideSelection && HotLightIndex >= 0))
                    {
                        backColor = ActualHighlightBackColor;
                    }
                }
                // Fore color follows the same precedence: a hot item's fore color replaces the
                // selected one when it is set.
                if ((state & DrawItemState.HotLight) == DrawItemState.HotLight)
                {
                    if (!HotlightForeColor.IsEmpty)
                    {
                        foreColor = HotlightForeColor;
                    }
                }
                else if ((state & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    // Check to see if we are supposed to hide the selection
                    // when moving around in list box with the arrow keys.  If the hotlightIndex
                    // is greater than or equal to zero, we should hide the selection.
                    if (!(HotHideSelection && HotLightIndex >= 0))
                    {
                        foreColor = ActualHighlightForeColor;
                    }
                }
            }
            // The pushed state needs the mouse down, the item hot and the pointer over its glyph.
            ButtonState cbstate = ButtonState.Normal;
            if (CheckBoxes)
            {
                if (Pressed &&
                    ((state & DrawItemState.HotLight) == DrawItemState.HotLight) &&
                     MouseInCheckBox)
                {
                    cbstate |= ButtonState.Pushed;
                }

                // Indeterminate is reported as Checked plus Inactive, the combination DrawCheckBox
                // reads.
                switch (this.CheckedItems.GetCheckedState(index))
                {
                    case CheckState.Checked:
                        state |= DrawItemState.Checked;
                        cbstate |= ButtonState.Checked;
                        break;
                    case CheckState.Indeterminate:
                        state |= DrawItemState.Checked;
                        state |= DrawItemState.Inactive;
                        cbstate |= ButtonState.Checked | ButtonState.Inactive;
                        break;
                }
            }

            // Handlers receive the final colors and state; DrawItem can paint everything itself or
            // leave DrawDefault set.
            SkinDrawItemEventArgs dc = new SkinDrawItemEventArgs(this, e, Font,
                itemRect, index, item, state, foreColor, backColor);
            dc.checkState = cbstate;
            dc.textFlags = textFlags;
            OnDrawItem(dc);
            // PaintItemDefault reads the check flags and text flags stored on the args above.
            if (dc.DrawDefault)
            {
                PaintItemDefault(dc);
            }
        }
        /// <summary>
        /// Finds the first visible item and its Y. Fixed height starts one row above the row at the
        /// scroll offset. Example: scroll 50 at height 16 gives (50 − 17) / 16 = 2, with Y = top −
        /// 50 + 32. Variable height walks the items adding heights, measuring and caching unknown
        /// ones, until one reaches the client top.
        /// </summary>
        protected void CalcTopItem()
        {
            int height = ItemHeight;
            if (DrawMode != DrawMode.OwnerDrawVariable)
            {
                Rectangle r = PaddingClientRectangle;
                Point scrollOffset = AutoScrollPosition;
                int firstIndex = 0;
                // Scroll offsets within the first row keep firstIndex at 0.
                if (scrollOffset.Y > height)
                {
                    firstIndex = (scrollOffset.Y - height - 1) / height;
                }
                topIndex = firstIndex;
                topItemY = r.Top - scrollOffset.Y + firstIndex * height;
                return;
            }
            // Variable height must walk from the first item, because positions depend on every
            // earlier height.
            Rectangle clipRect = ClientRectangle;
            Rectangle bounds = PaddingClientRectangle;
            topItemY = bounds.Top;
            Point point = AutoScrollPosition;
            Rectangle itemBounds = new Rectangle(bounds.Left - point.X, bounds.Top - point.Y,
                bounds.Width, height);
            bool isVariableHeight = drawMode == DrawMode.OwnerDrawVariable;
            int index = 0;
            // Enumerating the items means a change to the items during measuring would throw.
            foreach (object item in items)
            {
                int variableHeight = height;
                Rectangle r = itemBounds;
                if (isVariableHeight)
                {
                    variableHeight = items.InnerArray.GetItemHeight(index);
                    if (variableHeight > 0)
                    {
                        r.Height = variableHeight;
                    }
                    else
                    {
                        using (Graphics g = CreateGraphics())
                        {
                            var ea = new MeasureItemEventArgs(g, index, variableHeight);
                            ea.ItemWidth = bounds.Width;
                            OnMeasureItem(ea);
                            variableHeight = ea.ItemHeight;
                            r.Width = ea.ItemWidth;
                            r.Height = variableHeight;
                            items.InnerArray.SetItemHeight(index, variableHeight);
                        }
                    }
                }
                // The first item whose bottom reaches the client top is the top item.
                if (r.Bottom >= clipRect.Top)
                {
                    topItemY = itemBounds.Y;
                    topIndex = index;
                    break;
                }
                itemBounds.Offset(0, variableHeight);
                index++;
            }
        }
        /// <summary>
        /// With LineScroll on, adjusts vertical scroll targets between the top padding and the end
        /// of the range so the top row lines up with an item boundary. NewValue gets the remainder
        /// of (topItemY minus the scroll delta minus the client top) divided by ItemHeight added to
        /// it. Example: a remainder of −20 by 16 is −4, so NewValue drops by 4.
        /// </summary>
        protected override void OnScrolling(ScrollEventArgs se)
        {
            base.OnScrolling(se);
            // MakeItemVisible turns LineScroll off, so its exact targets pass through unchanged.
            if (this.LineScroll && se.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                int itemHeight = ItemHeight;
                if (itemHeight > 0)
                {
                    Rectangle clientRectangle = ClientRectangle;
                    Padding padding = Padding;
                    // Positive when scrolling down.
                    int delta = se.NewValue - se.OldValue;
                    // Reading TopIndex runs CalcTopItem, which refreshes topItemY just before it
                    // is read on the next line.
                    int topItemIndex = TopIndex;
                    int previousY = topItemY;
                    int currentY = previousY - delta;
                    // scrolling down
                    if (se.NewValue > padding.Top)
                    {
                        // Targets at the very top or bottom are left alone, so the range ends stay
                        // reachable.
                        if (se.NewValue < (MaxScrollPosition.Y - padding.Bottom))
                        {
                            // C# remainder keeps the sign of the dividend, so the adjustment can
                            // be negative.
                            se.NewValue = se.NewValue - (((currentY - clientRectangle.Top) / itemHeight * itemHeight) - currentY) - clientRectangle.Top;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single line, no prefix processing, vertically centered. An ellipsis style is added only
        /// when AutoEllipsis is on, and horizontal alignment follows TextAlign.
        /// </summary>
        protected TextFormatFlags CreateTextFormatFlags()
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.TextBoxControl | TextFormatFlags.VerticalCenter;
            // EllipsisPosition None adds no ellipsis flag, even with AutoEllipsis on.
            if (AutoEllipsis)
            {
                switch (ellipsisPosition)
                {
                    case EllipsisPosition.End:
                        flags |= TextFormatFlags.EndEllipsis;
                        break;
                    case EllipsisPosition.Path:
                        flags |= TextFormatFlags.PathEllipsis;
                        break;
                    case EllipsisPosition.Word:
                        flags |= TextFormatFlags.WordEllipsis;
                        break;
                }
            }
            // Right-to-left is not folded into these flags; only TextAlign decides the alignment.
            switch (textAlign)
            {
                case HorizontalAlignment.Left:
                    flags |= 0;
                    break;
                case HorizontalAlignment.Center:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case HorizontalAlignment.Right:
                    flags |= TextFormatFlags.Right;
                    break;
            }

            return flags;
        }

        /// <summary>
        /// Paints from one row above the first visible row down to the first row that starts below
        /// the clip. Rows are at least the client width, and widen to the horizontal scroll extent.
        /// topIndex and topItemY are updated as a side effect.
        /// </summary>
        private void PaintFixedHeightItems(SkinPaintEventArgs e)
        {
            // The device context state is saved and restored in finally, even if a handler throws.
            e.DC.SaveHdc();
            try
            {
                var fc = ForeColor;
                var bc = BackColor;
                // clip to client rect, ignore providen clip, because no visual style
                // узнаем регион для отрисовки
                Rectangle clipRect = Rectangle.Intersect(e.ClipRectangle, ClientRectangle);

                // Item positions are relative to the padded client area, shifted by the scroll
                // offset.
                Rectangle bounds = PaddingClientRectangle;
                Point point = AutoScrollPosition;
                TextFormatFlags textFlags = CreateTextFormatFlags();
                // высота ячейки
                int height = ItemHeight;
                int firstIndex = 0;

                // Same first-row formula as CalcTopItem, so painting and hit testing agree on the
                // top item.
                if (point.Y > height)
                {
                    firstIndex = (point.Y - height - 1) / height;
                }
                // Wide rows let horizontally scrolled text and backgrounds cover the full scroll
                // width.
                int itemWidth = bounds.Width;
                if (this.AutoScrollMinSize.Width > itemWidth)
                {
                    itemWidth = AutoScrollMinSize.Width;
                }
                // вычислим первый прямоугольник для отрисовки
                Rectangle r = new Rectangle(bounds.Left - point.X,
                     bounds.Top - point.Y + firstIndex * height,
                        itemWidth, height);

                // Recorded here so OnScrolling can use it without a separate pass.
                topIndex = firstIndex;
                topItemY = r.Y;

                // Items are read through the indexer, which checks bounds on every row.
                for (int i = firstIndex; i < items.Count; i++)
                {
                    var item = items[i];
                    Rectangle itemRect = r;
                    // первый не показанный
                    if (itemRect.Top > clipRect.Bottom)
                    {
                        break;
                    }
                    PaintItem(e, item, i, itemRect, textFlags, fc, bc);

                    r.Offset(0, height);
                }
            }
            finally
            {
                e.DC.RestoreHdc();
            }
        }

        /// <summary>
        /// Main function does draw the items paint
        /// </summary>
        /// <param name="e">Helpfull args</param>
        private void PaintVariableHeightItems(SkinPaintEventArgs e)
        {
            // The first loop only skips items above the clip, measuring unknown heights along the
            // way and recording the first visible item. The second loop paints from there until an
            // item starts below the clip. Measuring reuses the paint Graphics instead of creating
            // one.
            e.DC.SaveHdc();
            try
            {
                var fc = ForeColor;
                var bc = BackColor;

                // узнаем регион для отрисовки
                Rectangle clipRect = e.ClipRectangle;

                Rectangle bounds = PaddingClientRectangle;
                Point point = AutoScrollPosition;
                // высота ячейки
                int height = ItemHeight;
                // вычислим первый прямоугольник для отрисовки
                Rectangle r = new Rectangle(bounds.Left - point.X,
                     bounds.Top - point.Y, bounds.Width, height);
                TextFormatFlags textFlags = CreateTextFormatFlags();
                bool isVariableHeight = drawMode == DrawMode.OwnerDrawVariable;
                int index = 0;
                // Enumerating the items means a MeasureItem handler that changes the items makes
                // the loop throw.
                foreach (object item in items)
                {
                    int variableHeight = height;
                    Rectangle itemRect = r;
                    if (isVariableHeight)
                    {
                        variableHeight = items.InnerArray.GetItemHeight(index);
                        if (variableHeight > 0)
                        {
                            itemRect.Height = variableHeight;
                        }
                        else
                        {
                            Graphics g = e.Graphics;
                            var ea = new MeasureItemEventArgs(g, index, variableHeight);
                            ea.ItemWidth = bounds.Width;
                            OnMeasureItem(ea);
                            variableHeight = ea.ItemHeight;
                            itemRect.Width = ea.ItemWidth;
                            itemRect.Height = variableHeight;
                            items.InnerArray.SetItemHeight(index, variableHeight);
                        }
                    }
                    // Stops at the first item whose bottom reaches the clip top, leaving index and
                    // r ready for the painting loop.
                    if (itemRect.Bottom >= clipRect.Top)
                    {
                        topItemY = r.Y;
                        topIndex = index;
                        break;
                    }
                    r.Offset(0, variableHeight);
                    index++;
                }
                // Continues from the first visible item, measuring any that are still unmeasured.
                while (index < items.Count)
                {
                    int variableHeight = height;
                    var item = items[index];
                    Rectangle itemRect = r;
                    if (isVariableHeight)
                    {
                        variableHeight = items.InnerArray.GetItemHeight(index);
                        if (variableHeight > 0)
                        {
                            itemRect.Height = variableHeight;
                        }
                        else
                        {
                            Graphics g = e.Graphics;
                            var ea = new MeasureItemEventArgs(g, index, variableHeight);
                            ea.ItemWidth = bounds.Width;
                            OnMeasureItem(ea);
                            variableHeight = ea.ItemHeight;
                            itemRect.Width = ea.ItemWidth;
                            itemRect.Height = variableHeight;
                            items.InnerArray.SetItemHeight(index, variableHeight);
                        }
                    }
                    // первый не показанный
                    if (itemRect.Top > clipRect.Bottom)
                    {
                        break;
                    }
                    PaintItem(e, item, index, itemRect, textFlags, fc, bc);
                    r.Offset(0, variableHeight);
                    index++;
                }

            }
            finally
            {
                e.DC.RestoreHdc();
            }
        }

        /// <summary>
        /// Chooses the painter by draw mode; only OwnerDrawVariable takes the slower path that
        /// walks every item.
        /// </summary>
        protected virtual void PaintItems(SkinPaintEventArgs e)
        {
            if (drawMode != DrawMode.OwnerDrawVariable)
            {
                PaintFixedHeightItems(e);
            }
            else
            {
                PaintVariableHeightItems(e);
            }
        }

        /// <summary>
        /// Fills alternating row backgrounds starting at the top visible item, assuming fixed
        /// ItemHeight rows. Index parity picks the color: even indices use OddLineColor and odd
        /// indices use EvenLineColor. Filling stops past the clip bottom, or past the padded bottom
        /// once beyond the last item, or at the last item unless FullZebras is on.
        /// </summary>
        protected virtual void PaintZebras(SkinPaintEventArgs e)
        {
            int itemHeight = ItemHeight;
            if (itemHeight == 0)
            {
                return;
            }
            // Refreshes topIndex and topItemY for the current scroll position before they are
            // read.
            this.CalcTopItem();

            // Fill in background for ListBox rows using alternate BackColors
            Color evenItemColor = this.EvenLineColor;
            Color oddItemColor = this.OddLineColor;
            // Nothing is drawn when both colors are fully transparent, which includes the default
            // empty colors.
            if (oddItemColor.A == 0 && evenItemColor.A == 0)
            {
                return;
            }
            // Rows start at the padded left edge shifted by horizontal scroll, and span FillWidth.
            Rectangle paddingRect = PaddingClientRectangle;
            Rectangle displayRect = DisplayRectangle;
            Rectangle clip = ClientRectangle;
            Point scrollOffset = AutoScrollPosition;
            Size minSz = AutoScrollMinSize;

            Rectangle itemRect = new Rectangle(
                paddingRect.Left - scrollOffset.X,
                paddingRect.Top, 0, paddingRect.Height);
            int left = itemRect.X;
            int right = left + FillWidth;
            // The getter runs CalcTopItem again, so topItemY on the next line is current.
            int firstItemIndex = this.TopIndex;
            int top = topItemY;
            itemRect.Width = right - left;
            int maxCount = this.Items.Count;
            // GDI+ is used when transparency rendering is requested or both colors are
            // semi-transparent; otherwise GDI brushes fill opaque rows faster.
            if (e.RenderTransparency || evenItemColor.A < 0xff && evenItemColor.A > 0 && oddItemColor.A < 0xff && oddItemColor.A > 0)
            {
                var container = e.Graphics.BeginContainer();
                Brush evenBrush = null, oddBrush = null;
                if (evenItemColor.A > 0)
                {
                    evenBrush = new SolidBrush(evenItemColor);
                }
                if (oddItemColor.A > 0)
                {
                    oddBrush = new SolidBrush(oddItemColor);
                }
                try
                {
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    // The loop has no fixed end; the break below ends it, based on the clip and
                    // the item count.
                    for (int i = firstItemIndex; i < int.MaxValue; i++)
                    {
                        // Three exits: past the clip bottom; beyond the last item and at the
                        // padded bottom; or beyond the last item with FullZebras off.
                        if (top > clip.Bottom || i > maxCount - 1 && top + 1 >= paddingRect.Bottom || !this.FullZebras && i > maxCount - 1)
                        {
                            break;
                        }
                        var rc = new Rectangle(left, top, itemRect.Width,
                            itemHeight);
                        Brush b;
                        // Example: row 0 gets the odd color, row 1 the even color, row 2 the odd
                        // color again.
                        if ((i & 1) == 0)
                        {
                            b = oddBrush;
                        }
                        else
                        {
                            b = evenBrush;
                        }
                        if (b != null)
                        {
                            e.Graphics.FillRectangle(b, rc);
                        }
                        top += itemHeight;
                    }
                }
                finally
                {
                    e.Graphics.EndContainer(container);
                    if (evenBrush != null)
                    {
                        evenBrush.Dispose();
                    }
                    if (oddBrush != null)
                    {
                        oddBrush.Dispose();
                    }
                }
            }
            else
            {
                // The GDI path fills through native brushes on the device context, released in
                // finally.
                var dc = e.DC;
                GDI.WindowsBrush evenBrush = null;
                if (evenItemColor.A > 0)
                {
                    evenBrush = new GDI.WindowsSolidBrush(dc, evenItemColor);
                }
                GDI.WindowsBrush oddBrush = null;
                if (oddItemColor.A > 0)
                {
                    oddBrush = new GDI.WindowsSolidBrush(dc, oddItemColor);
                }
                try
                {
                    for (int i = firstItemIndex; i < int.MaxValue; i++)
                    {
                        if (top > clip.Bottom || i > maxCount - 1 && top + 1 >= paddingRect.Bottom || !this.FullZebras && i > maxCount - 1)
                        {
                            break;
                        }
                        var rc = new Rectangle(left, top, itemRect.Width,
                            itemHeight);
                        GDI.WindowsBrush b;
                        if ((i & 1) == 0)
                        {
                            b = oddBrush;
                        }
                        else
                        {
                            b = evenBrush;
                        }
                        if (b != null)
                        {
                            e.WinGraphics.FillRectangle(b, rc);
                        }
                        top += itemHeight;
                    }

                }
                finally
                {
                    if (evenBrush != null)
                    {
                        evenBrush.Dispose();
                    }
                    if (oddBrush != null)
                    {
                        oddBrush.Dispose();
                    }
                }
            }
        }
        protected override Rectangle GetBackgroundContentRectangle(System.Drawing.IDeviceContext dc)
        {
            SkinItemState state = skinHelper.LoadSkinState(Enabled, Hot, Focused);
            if (state != null)
            {
                var rect = new Rectangle(0, 0, Width, Height);
                rect.X += state.DestMargins.Left; rect.Y += state.DestMargins.Top;
                rect.Width -= state.DestMargins.Left + state.DestMargins.Right;
                rect.Height -= state.DestMargins.Bottom + state.DestMargins.Bottom;
                return rect;
            }
            return base.GetBackgroundContentRectangle(dc);
        }

        /// <summary>
        /// Draws the skin state over the whole control when one is loaded for the current enabled,
        /// hot and focus state; otherwise the base border is drawn.
        /// </summary>
        protected override void OnPaintBorder(SkinPaintEventArgs e)
        {
            var rect = new System.Drawing.Rectangle(0, 0, Width, Height);
            SkinItemState state = skinHelper.LoadSkinState(Enabled, Hot, Focused);
            if (state != null)
            {
                state.Draw(e.WinGraphics, rect);
                return;
            }
            base.OnPaintBorder(e);
        }
        /// <summary>
        /// Order matters: zebra stripes first, then the items over them, then the insert mark on
        /// top.
        /// </summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            base.OnPaintForeground(e);
            // Flags alpha correction when GDI text may be used, the fore color is opaque, or
            // classic check boxes are drawn.
            if (this.items.Count > 0)
            {
                if (!this.UseCompatibleTextRendering || ForeColor.A == 0xff || CheckBoxes && !Application.RenderWithVisualStyles)
                {
                    e.NeedFixAlpha = true;
                }
            }
            // Stripes are drawn before the items so item backgrounds and text cover them.
            if (ShowZebras)
            {
                PaintZebras(e);
            }
            // The insert mark is painted last so rows cannot cover it.
            this.PaintItems(e);
            OnPaintInsertMark(e);
        }
        /// <summary>
        /// Drawn only when the mark rectangle exists and meets the clip.
        /// </summary>
        protected virtual void OnPaintInsertMark(SkinPaintEventArgs e)
        {
            Rectangle rc = InsertMarkRect;
            if (!rc.IsEmpty)
            {
                if (e.ClipRectangle.IntersectsWith(rc))
                {
                    GControlPaint.DrawInsertMark(e, rc, false, InsertMarkColor);
                }
            }
        }

        /// <summary>
        /// Applies a click to the selection; it is called on both mouse-down and mouse-up, and
        /// isMouseDown tells which. One selects at once. MultiSimple toggles on down. MultiExtended
        /// handles Shift ranges on down and Ctrl toggles on up. A plain click acts on down for an
        /// unselected item, or on up for an already selected one.
        /// </summary>
        private void MouseSelectItem(int index, bool isMouseDown)
        {
            if (index < 0)
            {
                return;
            }
            // Negative indices were already rejected, so every branch has a valid item.
            switch (this.SelectionMode)
            {
                case SelectionMode.None:
                    return;

                // One mode selects on both down and up; the second call finds the index unchanged
                // and does nothing.
                case SelectionMode.One:
                    SetSelectedIndex(index, true, true, true, true);
                    return;

                // Only the mouse-down toggles, so a full click does not undo itself.
                case SelectionMode.MultiSimple:
                    if (isMouseDown)
                    {
                        this.BeginUpdate();
                        try
                        {
                            this.SetSelectedIndex(index, false, false, true, true);
                            SetSelected(index, !GetSelected(index));
                        }
                        finally
                        {
                            this.EndUpdate(false);
                        }
                    }
                    return;

                // All changes sit inside one update, so the list repaints once.
                case SelectionMode.MultiExtended:
                    this.BeginUpdate();
                    try
                    {
                        int itemCount = this.items.Count;
                        // Shift makes the selection exactly the span between the anchor and the
                        // clicked index. Example: anchor 2 and a click on 5 selects 2 through 5
                        // and clears the rest; focus moves to 5 while the anchor stays at 2.
                        if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        {
                            if (isMouseDown)
                            {
                                bool changedSelection = false;
                                // Clamps a stale anchor into range, for example after items were
                                // removed.
                                if (this.extendStartIndex >= itemCount)
                                {
                                    this.extendStartIndex = itemCount - 1;
                                }
                                else if (this.extendStartIndex < 0)
                                {
                                    this.extendStartIndex = 0;
                                }
                                // Anchor before the click: clear below, select anchor through
                                // click, clear above.
                                if (this.extendStartIndex < index)
                                {
                                    for (int i = 0; i < this.extendStartIndex; i++)
                                    {
                                        if (this.SelectedItems.GetSelected(i))
                                        {
                                            this.SelectedItems.SetSelected(i, false);
                                            changedSelection = true;
                                        }
                                    }
                                    for (int j = this.extendStartIndex; j <= index; j++)
                                    {
                                        if (!this.SelectedItems.GetSelected(j))
                                        {
                                            this.SelectedItems.SetSelected(j, true);
                                            changedSelection = true;
                                        }
                                    }
                                    for (int k = index + 1; k < itemCount; k++)
                                    {
                                        if (this.SelectedItems.GetSelected(k))
                                        {
                                            this.SelectedItems.SetSelected(k, false);
                                            changedSelection = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Click before the anchor: clear below the click, select the
                                    // click through the anchor, clear above.
                                    for (int l = 0; l < index; l++)
                                    {
                                        if (this.SelectedItems.GetSelected(l))
                                        {
                                            this.SelectedItems.SetSelected(l, false);
                                            changedSelection = true;
                                        }
                                    }
                                    for (int m = index; m <= this.extendStartIndex; m++)
                                    {
                                        if (!this.SelectedItems.GetSelected(m))
                                        {
                                            this.SelectedItems.SetSelected(m, true);
                                            changedSelection = true;
                                        }
                                    }
                                    for (int n = this.extendStartIndex + 1; n < itemCount; n++)
                                    {
                                        if (this.SelectedItems.GetSelected(n))
                                        {
                                            this.SelectedItems.SetSelected(n, false);
                                            changedSelection = true;
                                        }
                                    }
                                }
                                // changeSelStartIndex false keeps the anchor for further Shift
                                // clicks.
                                this.SetSelectedIndex(index, false, false, false, true);
                                if (changedSelection)
                                {
                                    this.OnSelectionChanged(EventArgs.Empty);
                                }
                            }
                        }
                        else
                        {
                            // Any click without Shift moves the anchor to the clicked item.
                            this.extendStartIndex = index;
                            // Ctrl toggles only on mouse-up, moving focus and anchor there and
                            // raising SelectionChanged.
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                if (!isMouseDown)
                                {
                                    this.SelectedItems.SetSelected(index, !this.GetSelected(index));
                                    this.SetSelectedIndex(index, false, false, true, true);
                                    this.OnSelectionChanged(EventArgs.Empty);
                                }
                            }
                            else if (isMouseDown ^ this.PressedSelected)
                            {
                                // The XOR of down and PressedSelected acts on down for unselected
                                // items and on up for selected ones. The selection collapses to
                                // the clicked item.
                                bool changedSelection = false;
                                for (int before = 0; before < index; before++)
                                {
                                    if (this.SelectedItems.GetSelected(before))
                                    {
                                        this.SelectedItems.SetSelected(before, false);
                                        changedSelection = true;
                                    }
                                }
                                for (int after = index + 1; after < itemCount; after++)
                                {
                                    if (this.SelectedItems.GetSelected(after))
                                    {
                                        this.SelectedItems.SetSelected(after, false);
                                        changedSelection = true;
                                    }
                                }
                                if (!this.SelectedItems.GetSelected(index))
                                {
                                    this.SelectedItems.SetSelected(index, true);
                                    changedSelection = true;
                                }
                                // Focus and anchor both move to the clicked item.
                                this.SetSelectedIndex(index, false, false, true, true);
                                if (changedSelection)
                                {
                                    this.OnSelectionChanged(EventArgs.Empty);
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.EndUpdate(false);
                    }
                    return;
            }

        }

        /// <summary>
        /// Convenience overload with partialOk false, so the target item is scrolled fully into
        /// view.
        /// </summary>
        private void SetSelectedIndex(int value, bool changeItemState, bool fireSelectionChanged, bool changeSelStartIndex)
        {
            this.SetSelectedIndex(value, changeItemState, fireSelectionChanged, changeSelStartIndex, false);
        }

        /// <summary>
        /// Clamps value to the range −1 to Count − 1, and does nothing if it is unchanged.
        /// Otherwise it updates focus, optionally the Shift anchor, scrolls the item into view,
        /// optionally sets its selected bit in multi modes, and optionally raises SelectionChanged.
        /// Example: 12 with 10 items becomes 9.
        /// </summary>
        private void SetSelectedIndex(int value, bool changeItemState, bool fireSelectionChanged, bool changeSelStartIndex, bool partialOk)
        {
            // Any negative value becomes −1, meaning no focus item.
            value = Math.Max(-1, value);
            value = Math.Min(value, this.items.Count - 1);
            if (value != this.selectedIndex)
            {
                this.selectedIndex = value;
                // Keyboard navigation passes false so Shift extensions keep their anchor.
                if (changeSelStartIndex)
                {
                    this.extendStartIndex = value;
                }
                this.SelectedDirty();
                // MakeItemVisible ignores −1, so clearing focus never scrolls.
                this.MakeItemVisible(value, partialOk);
                // Other selected bits are left as they are; callers clear them when needed.
                if (changeItemState && value >= 0 && this.IsMultiSelectionMode)
                {
                    this.SelectedItems.SetSelected(value, true);
                }
                if (fireSelectionChanged)
                {
                    this.OnSelectionChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Records the pressed item, then selects unless the press is on a check glyph without
        /// modifiers, in which case toggling waits for mouse-up. A click in empty space clears the
        /// selection when allowed, and may start frame selection in multi modes. Left clicks are
        /// marked handled.
        /// </summary>
        protected override void OnMouseDownHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled)
            {
                if (this.ClientRectangle.Contains(e.Location))
                {
                    // Any button selects an item when no modifier is held; with Shift or Ctrl
                    // held, only the left button does.
                    bool left = (e.Button == MouseButtons.Left);
                    // Either Shift or Ctrl counts as a modifier here.
                    bool control = ((ModifierKeys & (Keys.Shift | Keys.Control)) != Keys.None);

                    // found item, if any
                    int index = this.IndexFromPoint(e.Location);
                    // update pressed item
                    this.pressedIndex = index;


                    // A press inside the glyph without modifiers skips selection, so check
                    // toggling does not also change the selection.
                    if (!CheckBoxes || !MouseInCheckBox || control)
                    {
                        // PressedSelected must be captured before MouseSelectItem changes the bit.
                        if (index >= 0 && (left || !control))
                        {
                            // fix pressed item selected state
                            this.PressedSelected = GetSelected(index);
                            MouseSelectItem(index, true);
                        }
                        else if (left && CanClickRemoveSelection && !control)
                        {
                            // Requires the left button and no modifiers, so Ctrl-clicking empty
                            // space keeps the selection.
                            ClearSelected();
                        }

                        // Frame selection starts only in multi modes and only on empty space.
                        if (left && FrameSelection)
                        {
                            this.FrameSelecting = IsMultiSelectionMode && index == -1;
                        }
                    }
                    // Marking left clicks handled stops base handling from acting on them again.
                    if (left)
                    {
                        e.Handled = true;
                    }
                }
            }
            base.OnMouseDownHandler(e);
        }
        /// <summary>
        /// Losing capture cancels the pending click, so a later mouse-up over the item does
        /// nothing.
        /// </summary>
        protected override void OnLostCapture(EventArgs e)
        {
            base.OnLostCapture(e);
            pressedIndex = -1;
        }
        /// <summary>
        /// Acts only when the left button is released over the same item that was pressed. Over its
        /// glyph without Shift it toggles the check; otherwise it completes the click selection.
        /// pressedIndex is cleared in every case.
        /// </summary>
        protected override void OnMouseUpHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled)
            {
                if (!IsDisposed && e.Button == MouseButtons.Left)
                {
                    // The hit test uses the release point, so dragging off the pressed item
                    // cancels the click.
                    int index = IndexFromPoint(e.Location);
                    if (index >= 0 && index == pressedIndex)
                    {
                        // Shift over the glyph selects instead of toggling, which allows range
                        // selection through check boxes.
                        if (CheckBoxes && MouseInCheckBox &&
                            ((ModifierKeys & Keys.Shift) != Keys.Shift))
                        {
                            ToggleCheckState(index);
                        }
                        else
                        {
                            MouseSelectItem(index, false);
                        }
                    }
                    e.Handled = true;
                }
            }
            // Cleared even when the event was already handled, so a stale press never carries
            // over.
            pressedIndex = -1;
            base.OnMouseUpHandler(e);
        }

        /// <summary>
        /// Cycles Unchecked to Checked, Checked to Unchecked (or to Indeterminate in three-state
        /// mode), and Indeterminate to Unchecked. ItemCheck handlers see the proposed value first;
        /// the write and ItemChecked follow only when the handler's NewValue differs from the
        /// current state. Nothing happens unless both CheckBoxes and CheckOnClick are on.
        /// </summary>
        private void ToggleCheckState(int index)
        {
            if (CheckBoxes && CheckOnClick)
            {
                CheckState state = CheckedItems.GetCheckedState(index);
                CheckState newValue;
                // The default branch covers Indeterminate.
                switch (state)
                {
                    case CheckState.Unchecked:
                        newValue = CheckState.Checked;
                        break;

                    case CheckState.Checked:
                        if (!CheckBoxThreeState)
                        {
                            newValue = CheckState.Unchecked;
                        }
                        else
                        {
                            newValue = CheckState.Indeterminate;
                        }
                        break;

                    default:
                        newValue = CheckState.Unchecked;
                        break;
                }

                // The event carries the proposed value and the current state as the old value.
                ItemCheckEventArgs itemCheckedArg = new ItemCheckEventArgs(index, newValue, state);
                OnItemCheck(itemCheckedArg);
                // A handler that sets NewValue back to the old state vetoes the change.
                if (itemCheckedArg.NewValue != state)
                {
                    CheckedItems.SetCheckedState(index, newValue);
                    OnItemChecked(new GListBoxItemCheckedEventArgs(index));
                }
            }
        }
        /// <summary>
        /// Turns wheel notches into pixels: item height × notches × system scroll lines. Example:
        /// delta 120, scroll delta 120, 3 lines and height 16 give 48. Integer division means a
        /// partial notch below one full delta scrolls 0. The hot item is then found again, since
        /// the content moved under the cursor.
        /// </summary>
        protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
        {
            int wheelthing = ItemHeight;

            // A system setting of 0 lines, or a zero item height, passes the original event
            // through unchanged.
            if (!e.Handled && SystemInformation.MouseWheelScrollLines > 0 && wheelthing > 0)
            {
                // A new args object carries the scaled delta, and its Handled result is copied
                // back below.
                HandledMouseEventArgs hme = new HandledMouseEventArgs(e.Button,
                                                                   e.Clicks, e.X, e.Y,
                                                                   wheelthing * ((e.Delta / SystemInformation.MouseWheelScrollDelta)) *
                                                                                SystemInformation.MouseWheelScrollLines);
                // The base control applies the pixel delta to the scroll position.
                base.OnMouseWheelHandler(hme);
                e.Handled = hme.Handled;
            }
            else
            {
                base.OnMouseWheelHandler(e);
            }
            //Hot-Lighting
            HotLightIndex = IndexFromPoint(this.PointToClient(MousePosition));
        }
        /// <summary>
        /// Tracks the hot item and whether the pointer is inside its glyph. With SelectionMode None
        /// the whole item counts as the glyph, so clicks toggle checks. Moving outside the client
        /// area clears the hot item unless KeepHotLight is on.
        /// </summary>
        protected override void OnMouseMoveHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled)
            {

                // Pointer moves outside the client area can still arrive here while the mouse is
                // captured.
                if (this.ClientRectangle.Contains(e.Location))
                {
                    int index = IndexFromPoint(e.Location);
                    HotLightIndex = index;
                    //Do the check 
                    if (index >= 0 && CheckBoxes)
                    {
                        // The glyph test runs only over an item and with check boxes shown;
                        // otherwise MouseInCheckBox keeps its last value.
                        Rectangle checkArea = GetItemCheckBoxRect(index);
                        // Setting MouseInCheckBox repaints whenever it changes, so the glyph's hot
                        // look follows the pointer.
                        MouseInCheckBox = selectionMode == SelectionMode.None || checkArea.Contains(e.Location);
                    }
                }
                else if (this.KeepHotLight == false)
                {
                    // Clearing the hot item also updates the tooltip through
                    // OnHotLightIndexChanged.
                    HotLightIndex = -1;
                }
            }
            base.OnMouseMoveHandler(e);
        }

        /// <summary>
        /// Leaving the control clears the hot item unless KeepHotLight is on.
        /// </summary>
        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (this.KeepHotLight == false)
            {
                HotLightIndex = -1;
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Claims the Up, Down, Home and End keys as input, so they reach OnKeyDownHandler instead
        /// of being used for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            switch (key)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Moves the focus item with Up, Down, Home and End. With HotHideSelection it starts from
        /// the hot item, and it seeds the Shift anchor if none exists. Without modifiers,
        /// multi-select first clears everything; Ctrl moves focus without selecting; Shift extends
        /// from the anchor. Each move clears the hot item and raises SelectionChanged once inside
        /// one held-back update.
        /// </summary>
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            if (!e.Handled)
            {
                int curSel = this.SelectedIndex;

                // Check to see if we are supposed to hide the selection
                // when moving around in list box with the arrow keys.  If the hotlightIndex
                // is greater than or equal to zero, we should hide the selection.
                if (HotHideSelection && hotlightIndex >= 0)
                {
                    // Navigation continues from where the mouse last pointed, because that item is
                    // the only one highlighted.
                    curSel = hotlightIndex;
                }

                // The first key press anchors Shift ranges at the starting item.
                if (this.extendStartIndex == -1)
                {
                    this.extendStartIndex = curSel;
                }

                int newSel;
                int count = this.items.Count;

                // Modifiers come from the key event, not the live keyboard state.
                bool shift = (e.Modifiers & Keys.Shift) == Keys.Shift;
                bool control = (e.Modifiers & Keys.Control) == Keys.Control;

                // Other keys fall through untouched to the base handler.
                switch (e.KeyCode)
                {
                    // Up moves focus toward index 0 and never past it.
                    case Keys.Up:
                        // Example: curSel 0 stays 0, so nothing happens at the top; curSel −1
                        // becomes 0.
                        newSel = Math.Max(0, curSel - 1);
                        if (newSel != curSel)
                        {
                            BeginUpdate();
                            try
                            {
                                // Only multi modes have per-item bits to clear or shrink.
                                if (IsMultiSelectionMode)
                                {
                                    // No modifiers: the selection collapses to the new item
                                    // without an intermediate event.
                                    if (shift == false && control == false)
                                    {
                                        InnerClearSelected(false);
                                    }
                                    else if (shift == true && newSel < curSel && curSel >= 0 && curSel > extendStartIndex)
                                    {
                                        // Shift moving back toward the anchor deselects the item
                                        // being left. Example: anchor 2 and focus 5, Up deselects
                                        // 5 and leaves 4 selected.
                                        SelectedItems.SetSelected(curSel, false);
                                    }
                                }
                                // Written directly, so no repaint or event fires here; EndUpdate
                                // repaints.
                                hotlightIndex = -1;
                                // changeItemState is true with Shift or without Ctrl, so Ctrl
                                // alone only moves focus.
                                this.SetSelectedIndex(newSel, shift == true ? true : !control, false, false);
                                this.OnSelectionChanged(EventArgs.Empty);
                            }
                            finally
                            {
                                // When this was the outermost update, Update paints the pending
                                // change at once, before the next key press is processed.
                                EndUpdate(false);
                                // Nested updates skip the immediate paint; the outer EndUpdate
                                // repaints.
                                if (this.updateCount == 0)
                                {
                                    Update();
                                }
                            }
                            e.Handled = true;
                        }
                        break;

                    // Down mirrors Up, moving toward the last item.
                    case Keys.Down:
                        // Example: with 5 items, curSel 4 stays 4; an empty list gives −1, which
                        // equals curSel −1, so nothing happens.
                        newSel = Math.Min(curSel + 1, count - 1);
                        if (newSel != curSel)
                        {
                            BeginUpdate();
                            try
                            {
                                if (IsMultiSelectionMode)
                                {
                                    if (shift == false && control == false)
                                    {
                                        InnerClearSelected(false);
                                    }
                                    else if (shift == true && newSel > curSel && curSel >= 0 && curSel < extendStartIndex)
                                    {
                                        // Shift moving forward toward the anchor deselects the
                                        // item being left.
                                        SelectedItems.SetSelected(curSel, false);
                                    }
                                }
                                hotlightIndex = -1;
                                this.SetSelectedIndex(newSel, shift == true ? true : !control, false, false);
                                this.OnSelectionChanged(EventArgs.Empty);
                            }
                            finally
                            {
                                this.EndUpdate(false);
                                if (this.updateCount == 0)
                                {
                                    Update();
                                }
                            }
                            e.Handled = true;
                        }
                        break;

                    // Home jumps to index 0.
                    case Keys.Home:
                        newSel = 0;
                        if (newSel != curSel)
                        {
                            this.BeginUpdate();
                            try
                            {
                                if (this.IsMultiSelectionMode)
                                {
                                    if (shift == false && control == false)
                                    {
                                        InnerClearSelected(false);
                                    }
                                    else if (shift == true && extendStartIndex >= 0)
                                    {
                                        // Shift+Home selects 0 through the anchor and clears
                                        // everything after it.
                                        for (int i = 0; i <= extendStartIndex; i++)
                                        {
                                            SelectedItems.SetSelected(i, true);
                                        }
                                        for (int i = extendStartIndex + 1; i < count; i++)
                                        {
                                            SelectedItems.SetSelected(i, false);
                                        }
                                    }
                                }
                                hotlightIndex = -1;
                                SetSelectedIndex(newSel, shift == true ? true : !control, false, false);
                                OnSelectionChanged(EventArgs.Empty);
                            }
                            finally
                            {
                                this.EndUpdate(false);
                            }
                            e.Handled = true;
                        }
                        break;

                    // End jumps to the last item; an empty list gives −1.
                    case Keys.End:
                        newSel = count - 1;
                        if (newSel != curSel)
                        {
                            this.BeginUpdate();
                            try
                            {
                                if (this.IsMultiSelectionMode)
                                {
                                    if (shift == false && control == false)
                                    {
                                        this.InnerClearSelected(false);
                                    }
                                    else if (shift == true && this.extendStartIndex >= 0)
                                    {
                                        // Shift+End clears everything before the anchor and
                                        // selects the anchor through the last item.
                                        for (int i = 0; i < this.extendStartIndex; i++)
                                        {
                                            this.SelectedItems.SetSelected(i, false);
                                        }
                                        for (int i = this.extendStartIndex; i < count; i++)
                                        {
                                            this.SelectedItems.SetSelected(i, true);
                                        }
                                    }
                                }
                                this.hotlightIndex = -1;
                                this.SetSelectedIndex(newSel, shift == true ? true : !control, false, false);
                                this.OnSelectionChanged(EventArgs.Empty);
                            }
                            finally
                            {
                                this.EndUpdate(false);
                            }
                            e.Handled = true;
                        }
                        break;
                }
            }
            base.OnKeyDownHandler(e);
        }

        /// <summary>
        /// An insertion at or before the focus item shifts selectedIndex by one so it still points
        /// at the same item. The field is written directly, so no event fires. Example: selected 3
        /// and an insert at 1 gives 4. The extent is then recomputed unless updates are held back.
        /// </summary>
        protected virtual void OnItemAdded(object item, int index)
        {
            int curSel = this.selectedIndex;
            if (curSel >= 0 && index <= curSel)
            {
                this.selectedIndex = curSel + 1;
            }
            this.UpdateExtent();
        }

        /// <summary>
        /// Removing the focus item clears SelectedIndex and raises its events; removing an earlier
        /// item shifts it down silently. The extent is then recomputed.
        /// </summary>
        protected virtual void OnItemRemoved(object item, int index)
        {
            int curSel = this.selectedIndex;
            if (index == curSel)
            {
                this.SelectedIndex = -1;
            }
            else if (index < curSel)
            {
                this.selectedIndex = curSel - 1;
            }
            this.UpdateExtent();
        }

        /// <summary>
        /// Hook before a sort or reversal; empty here so derived classes can save state.
        /// </summary>
        protected virtual void OnBeforeSort(EventArgs e)
        {
        }

        /// <summary>
        /// Hook after items change positions; empty here.
        /// </summary>
        protected virtual void OnItemIndexChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Scroll bars are synced before the base raises its own size event.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            SyncScrollBars(true);
            base.OnClientSizeChanged(e);
        }
        /// <summary>
        /// Returns the named property's value, found by case-insensitive lookup through
        /// TypeDescriptor, or the item itself when the field is empty or not found. Any exception
        /// thrown by the lookup or the getter is swallowed, and the item itself is returned.
        /// </summary>
        protected object FilterItemOnProperty(object item, string field)
        {
            if (item != null && field.Length > 0)
            {
                try
                {
                    // The true argument makes the property name match case-insensitively.
                    PropertyDescriptor fieldDescriptor = TypeDescriptor.GetProperties(item).Find(field, true);
                    if (fieldDescriptor != null)
                    {
                        item = fieldDescriptor.GetValue(item);
                    }
                }
                catch
                {
                }
            }
            return item;
        }

        /// <summary>
        /// With an empty field name this returns the item unchanged.
        /// </summary>
        protected object FilterItemOnProperty(object item)
        {
            return FilterItemOnProperty(item, "");
        }

        /// <summary>
        /// Without formatting, converts the item with Convert.ToString under the current culture;
        /// null gives an empty string. With formatting, raises Format with the item as both value
        /// and source, and uses the result only if a handler replaced the value with a different
        /// string object. Otherwise the text is empty.
        /// </summary>
        public string GetItemText(object item)
        {
            // Formatting off is the default, so plain ToString text is what ordinary lists show
            // and sort by.
            if (!FormattingEnabled)
            {
                if (item == null)
                {
                    return String.Empty;
                }
                item = FilterItemOnProperty(item);
                if (item == null)
                {
                    return "";
                }
                return Convert.ToString(item, CultureInfo.CurrentCulture);
            }
            // The item is passed through unchanged, since no property name is used.
            object value = FilterItemOnProperty(item);
            ListControlConvertEventArgs e = new ListControlConvertEventArgs(value, typeof(string), item);
            OnFormat(e);
            // A reference comparison, so a handler must assign a new value; leaving a string item
            // as it is yields empty text.
            if (e.Value != item && e.Value is string)
            {
                return (string)e.Value;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Event raisers look their handlers up in the Events list by the static keys declared
        /// below.
        /// </summary>
        protected virtual void OnFormat(ListControlConvertEventArgs e)
        {
            ListControlConvertEventHandler handler = (ListControlConvertEventHandler)this.Events[EventFormat];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnFormattingEnabledChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventFormattingEnabledChanged];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises SelectedIndexChanged and then SelectedValueChanged, and repaints. Both events
        /// fire for any selection change, including bit-only changes in multi modes that keep the
        /// same focus index.
        /// </summary>
        protected void OnSelectionChanged(EventArgs e)
        {
            // Marks SelectedItems out of date before handlers run, so they see the change.
            SelectedDirty();
            OnSelectedIndexChanged(e);
            OnSelectedValueChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Raised right after SelectedIndexChanged on every selection change.
        /// </summary>
        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventSelectedValueChanged];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventSelectedIndexChanged];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Only automatic heights follow the font, so the extent is recomputed only in that case.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (this.itemHeight <= 0)
            {
                this.UpdateExtent();
            }
        }

        /// <summary>
        /// Handlers may set ItemHeight and ItemWidth. Callers cache ItemHeight per item in variable
        /// mode.
        /// </summary>
        protected virtual void OnMeasureItem(MeasureItemEventArgs e)
        {
            MeasureItemEventHandler handler = (MeasureItemEventHandler)this.Events[EventMeasueItem];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Virtual so derived classes can paint before or instead of raising DrawItem.
        /// </summary>
        protected virtual void OnDrawItem(SkinDrawItemEventArgs e)
        {
            RaiseDrawItemEvent(e);
        }

        protected void RaiseDrawItemEvent(SkinDrawItemEventArgs e)
        {
            SkinDrawItemEventHandler handler = (SkinDrawItemEventHandler)this.Events[EventDrawItem];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Also sends the tooltip a leave and then an enter, so the tooltip is worked out again for
        /// the new hot item.
        /// </summary>
        protected virtual void OnHotLightIndexChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventHotlightIndexChanged];
            if (handler != null) handler(this, e);
            // The leave and enter pair makes OnGetToolTip run for the new item even though the
            // mouse never left the control.
            SendToolTipMouseLeave();
            SendToolTipMouseEnter();
        }

        /// <summary>
        /// Raised before a check change is stored; handlers may alter NewValue.
        /// </summary>
        protected virtual void OnItemCheck(ItemCheckEventArgs e)
        {
            ItemCheckEventHandler handler = (ItemCheckEventHandler)this.Events[EventItemCheck];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised after a check change has been stored.
        /// </summary>
        protected virtual void OnItemChecked(GListBoxItemCheckedEventArgs e)
        {
            GListBoxItemCheckedEventHandler handler = (GListBoxItemCheckedEventHandler)this.Events[EventItemChecked];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Scales pixel metrics. Spacing, borders and glyph width use the horizontal factor; an
        /// explicit item height, glyph height and insert mark use the vertical one. Automatic
        /// heights follow the font instead. Example: spacing 4 at factor 1.5 becomes 6.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Rounded and stored as a short, like the other pixel fields.
            this.checkboxSpacing = (short)Math.Round(this.checkboxSpacing * factor.Width);
            // Going through the ItemHeight setter also recomputes the extent and repaints.
            if (this.itemHeight > 0)
            {
                this.ItemHeight = (short)Math.Round(this.itemHeight * factor.Height);
            }
            if (this.horizontalExtent > 0)
            {
                this.HorizontalExtent = (short)Math.Round(this.horizontalExtent * factor.Width);
            }
            // Both borders scale horizontally, since they pad text left and right.
            this.leftborder = (short)Math.Round(this.leftborder * factor.Width);
            this.rightborder = (short)Math.Round(this.rightborder * factor.Width);
            this.topItemY = (int)Math.Round(this.topItemY * factor.Width);
            // A later skin load or draw replaces these scaled values with the skin's own size.
            this.idealCheckSize.Width = (int)Math.Round(this.idealCheckSize.Width * factor.Width);
            this.idealCheckSize.Height = (int)Math.Round(this.idealCheckSize.Height * factor.Height);
            // Keeps the mark's thickness in step with the row heights.
            this.InsertMarkSize = (int)Math.Round(this.InsertMarkSize * factor.Height);
        }
        /// <summary>
        /// Raised after TextAlign changes and before the repaint.
        /// </summary>
        protected virtual void OnTextAlignChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventTextAlign];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Hook for derived classes; empty here.
        /// </summary>
        protected virtual void OnAutoEllipsisChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Same text rectangle as PaintItemDefault, used to measure whether the text is cut off for
        /// tooltips.
        /// </summary>
        protected System.Drawing.Rectangle GetItemTextRect(int index)
        {
            Rectangle textBounds;
            Rectangle r = GetItemRect(index);
            if (CheckBoxes)
            {
                Rectangle box = GetCheckBoxRect(r);
                textBounds = new Rectangle(r.X + box.Width + leftborder + checkboxSpacing, r.Y, r.Width - (box.Width + leftborder + rightborder + checkboxSpacing), r.Height);

                if (RightToLeft == RightToLeft.Yes)
                {
                    textBounds.X = r.X + leftborder;
                }
            }
            else
            {
                textBounds = new Rectangle(r.Left + leftborder,
                    r.Top, r.Width - leftborder - rightborder, r.Height);
            }
            return textBounds;
        }

        /// <summary>
        /// True while an item is hot, so tooltips are offered only over items.
        /// </summary>
        public override bool HasToolTip
        {
            get
            {
                return (this.Items.Count >= 0) && (HotLightIndex >= 0);
            }
        }

        /// <summary>
        /// When no other text was supplied, shows the hot item's full text only if it is wider than
        /// its text rectangle. The tip is placed at the text rectangle's left edge, centered
        /// vertically, shifted back by the tooltip's own text offset, and uses the hot colors.
        /// </summary>
        protected override void OnGetToolTip(GControlToolTipEventArgs e)
        {
            base.OnGetToolTip(e);
            if (!e.Cancel)
            {
                // Text already set by the base or by handlers takes priority.
                if (string.IsNullOrEmpty( e.ToolTipText))
                {
                    int index = HotLightIndex;
                    if (index >= 0)
                    {
                        object item = this.Items[index];
                        if (item != null)
                        {
                            string text = GetItemText(item);
                            if (!string.IsNullOrEmpty(text))
                            {
                                // The rectangle follows the check box layout, so measuring matches
                                // the painted text area.
                                System.Drawing.Rectangle textBounds = this.GetItemTextRect(index);
                                Size itemSize;
                                // Single-line flags without ellipsis measure the full text width.
                                TextFormatFlags flags = TextFormatFlags.NoPrefix | 
                                    TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl;
                                // Measures with the same renderer that paints, so the overflow
                                // test matches what is drawn.
                                if (UseCompatibleTextRendering)
                                {
                                    itemSize = DORLAVIO.Forms.GPTextRenderer.MeasureText(
                                        text, Font, textBounds.Size, flags, this.ActualTextRenderingHint);
                                }
                                else
                                {
                                    itemSize = GDITextRenderer.MeasureText(
                                        text, Font, textBounds.Size, flags, ActualTextRenderingHint);
                                }
                               
                                // Text that fits shows no tooltip.
                                if (itemSize.Width > textBounds.Width)
                                {
                                    e.ToolTipText = text ;
                                    // The tooltip works in screen coordinates.
                                    textBounds = RectangleToScreen(textBounds);
                                    e.CursorRect = textBounds;
                                    // центрируем по высоте относительно сдвинутого курсора
                                    Point newPos = new Point(textBounds.Left,
                                        textBounds.Top + (textBounds.Height - itemSize.Height) / 2);
                                    // будет рисоваться с учетом сдвига, исключим его
                                    Point tipOffset = e.TipTextOffset;
                                    // Subtracts the offset that the tooltip will add when drawing,
                                    // so its text lands over the item's text.
                                    newPos.Offset(-tipOffset.X, -e.TipTextOffset.Y);
                                    e.Position = newPos;
                                    // Uses the hot colors; if they are empty, the tooltip's
                                    // defaults apply.
                                    e.BackColor = HotlightBackColor;
                                    e.ForeColor = HotlightForeColor;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Default size for new instances in the designer.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(120, 96);
            }
        }

        protected override ImeMode DefaultImeMode
        {
            get
            {
                return ImeMode.Disable;        // we dont do ime
            }
        }

        /// <summary>
        /// Skin name for the border and background. Setting it repaints.
        /// </summary>
        [Category("DORLAVIO"), Browsable(true), DefaultValue(GListBox.DefaultSkin),
        Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroundSkin
        {
            get
            {
                return this.skinHelper.SkinName;
            }
            set
            {
                this.skinHelper.SkinName = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Skin name for the check glyphs. Setting it repaints.
        /// </summary>
        [Category("DORLAVIO"), Browsable(true), DefaultValue(GListBox.DefaultCheckBoxSkin),
        Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string CheckBoxSkin
        {
            get
            {
                return this.checkBoxSkin.SkinName;
            }
            set
            {
                this.checkBoxSkin.SkinName = value;
                Invalidate();
            }
        }



        /// <summary>
        /// Turning it on sorts the existing items at once; turning it off leaves the order as it
        /// is.
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool Sorted
        {
            get
            {
                return GetListStyle(GListBoxStyles.Sorted);
            }
            set
            {
                if (value != this.Sorted)
                {
                    SetListStyle(GListBoxStyles.Sorted, value);
                    // A list with no items or one item needs no sort.
                    if (value && this.items != null && this.items.Count >= 1)
                    {
                        Sort();
                    }
                }
            }
        }

        /// <summary>
        /// Fallback comparer for derived classes; null means sort by display text.
        /// </summary>
        protected virtual IComparer DefaultItemSorter
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Setting a different comparer sorts again right away, but only while Sorted is on.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("Behavior")]
        public IComparer ListBoxItemSorter
        {
            get
            {
                IComparer comparer = this.listItemSorter;
                if (comparer == null)
                {
                    comparer = this.DefaultItemSorter;
                }
                return comparer;
            }
            set
            {
                if (this.listItemSorter != value)
                {
                    this.listItemSorter = value;
                    this.Sort();
                }
            }
        }

        /// <summary>
        /// Falls back to the system window color unless ShouldSerializeBackColor reports an
        /// explicit value.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                if (ShouldSerializeBackColor())
                {
                    return base.BackColor;
                }
                return SystemColors.Window;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Falls back to the system window text color unless an explicit value is reported.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                if (ShouldSerializeForeColor())
                {
                    return base.ForeColor;
                }
                return SystemColors.WindowText;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Hidden from the designer; item text comes from Items, not from Text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        /// <summary>
        /// Hidden from the designer; the list paints its own items rather than hosting controls.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GControlCollection GControls
        {
            get
            {
                return base.GControls;
            }
        }

        /// <summary>
        /// Sunken three-D border by default, unless a skin draws the border.
        /// </summary>
        protected override BorderStyle DefaultBorderStyle
        {
            get
            {
                return BorderStyle.Fixed3D;
            }
        }
        /// <summary>
        /// Hidden because the control manages its own scroll range.
        /// </summary>
        [Browsable(false), DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoScroll
        {
            get
            {
                return base.AutoScroll;
            }
            set
            {
                base.AutoScroll = value;
            }
        }

        /// <summary>
        /// Set by UpdateExtent and UpdateHorizontalExtent; values assigned directly are replaced at
        /// the next extent update.
        /// </summary>
        [Browsable(false), DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size AutoScrollMinSize
        {
            get
            {
                return base.AutoScrollMinSize;
            }
            set
            {
                base.AutoScrollMinSize = value;
            }
        }
        /// <summary>
        /// Derived classes read this to skip selection work in None mode.
        /// </summary>
        protected virtual bool AllowSelection
        {
            get
            {
                return this.selectionMode != SelectionMode.None;
            }
        }
        /// <summary>
        /// Settable only by derived classes, and repaints on change.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InsertMarkIndex
        {
            get
            {
                return this.insertMarkIndex;
            }
            protected set
            {
                if (value != insertMarkIndex)
                {
                    this.insertMarkIndex = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Derived classes set it through SetInsertMark or directly; it repaints on change.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool InsertMarkAfter
        {
            get
            {
                return GetListStyle(GListBoxStyles.InsertMarkAfter);
            }
            protected set
            {
                if (value != this.InsertMarkAfter)
                {
                    SetListStyle(GListBoxStyles.InsertMarkAfter, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A band across the marked item's top edge, or its bottom edge with InsertMarkAfter. It
        /// reaches InsertMarkSize above and half of it plus one below, and extends to the client's
        /// right edge. Example: item 20..36, size 6, after: top 30 and bottom 40.
        /// </summary>
        [Browsable(false)]
        public Rectangle InsertMarkRect
        {
            get
            {
                Rectangle rc = Rectangle.Empty;
                if (this.insertMarkIndex >= 0 && this.insertMarkIndex < this.Items.Count)
                {
                    rc = GetItemRect(insertMarkIndex);
                    if (!rc.IsEmpty)
                    {
                        int left = rc.Left;
                        int top = rc.Top;
                        int right = rc.Right;
                        int bottom = rc.Bottom;
                        // After-mode starts the band from the item's bottom edge.
                        if (InsertMarkAfter)
                        {
                            top = rc.Bottom;
                        }
                        else
                        {
                            bottom = rc.Bottom - rc.Height;
                        }
                        // Both edges widen from the chosen line, so the band straddles it.
                        top -= InsertMarkSize;
                        bottom += InsertMarkSize / 2 + 1;
                        // The band always reaches the client's right edge, beyond the item's own
                        // width.
                        right = ClientRectangle.Right;


                        rc = Rectangle.FromLTRB(left, top, right, bottom);

                    }
                }
                return rc;
            }
        }

        /// <summary>
        /// Black unless set; the color lives in the property store.
        /// </summary>
        [Category("Behavior"), DefaultValue(typeof(Color), "Black")]
        public Color InsertMarkColor
        {
            get
            {
                return Properties.GetColor(KeyInsertMarkColor, Color.Black);
            }
            set
            {
                if (value != InsertMarkColor)
                {
                    Properties.SetColor(KeyInsertMarkColor, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Setting it repaints the whole control and raises HotlightIndexChanged, which also
        /// updates the tooltip.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int HotLightIndex
        {
            get
            {
                return hotlightIndex;
            }
            set
            {
                if (value != hotlightIndex)
                {
                    hotlightIndex = value;
                    Invalidate();
                    OnHotLightIndexChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// The setter clamps the value, updates the anchor, sets the bit in multi modes, scrolls
        /// into view and raises SelectionChanged. Other selected bits are left as they are.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                SetSelectedIndex(value, true, true, true);
            }
        }

        /// <summary>
        /// Repaints on change so unfocused selection colors update.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool HideSelection
        {
            get
            {
                return GetListStyle(GListBoxStyles.HideSelection);
            }
            set
            {
                if (value != HideSelection)
                {
                    SetListStyle(GListBoxStyles.HideSelection, value);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Focused uses the highlight colors. Unfocused uses the no-focus colors, unless
        /// HideSelection is on, in which case the normal colors apply.
        /// </summary>
        [Browsable(false)]
        public Color ActualHighlightForeColor
        {
            get
            {
                if (this.Focused)
                {
                    return this.HighlightForeColor;
                }
                else if (!HideSelection)
                {
                    return this.HighlightNoFocusForeColor;
                }
                return this.ForeColor;
            }
        }
        /// <summary>
        /// Back color counterpart, following the same focus and HideSelection rules.
        /// </summary>
        [Browsable(false)]
        public Color ActualHighlightBackColor
        {
            get
            {
                if (this.Focused)
                {
                    return this.HighlightBackColor;
                }
                else if (!HideSelection)
                {
                    return this.HighlightNoFocusBackColor;
                }
                return this.BackColor;
            }
        }
        /// <summary>
        /// Defaults to the system control text color when unset.
        /// </summary>
        [Category("Appearance")]
        public Color HighlightNoFocusForeColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHighlightNoFocusForeColor);
                if (color.IsEmpty) return SystemColors.ControlText;
                return color;
            }
            set
            {
                if (value != this.HighlightNoFocusForeColor)
                {
                    Properties.SetColor(KeyHighlightNoFocusForeColor, value);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Defaults to the system button face color when unset.
        /// </summary>
        [Category("Appearance")]
        public Color HighlightNoFocusBackColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHighlightNoFocusBackColor);
                if (color.IsEmpty) return SystemColors.ButtonFace;
                return color;
            }
            set
            {
                if (value != this.HighlightNoFocusBackColor)
                {
                    Properties.SetColor(KeyHighlightNoFocusBackColor, value);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Defaults to the system highlight text color when unset.
        /// </summary>
        [Category("Appearance")]
        public Color HighlightForeColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHighlightForeColor);
                if (color.IsEmpty) return SystemColors.HighlightText;
                return color;
            }
            set
            {
                if (value != HighlightForeColor)
                {
                    Properties.SetColor(KeyHighlightForeColor, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Defaults to the system highlight color when unset.
        /// </summary>
        [Category("Appearance")]
        public Color HighlightBackColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHighlightBackColor);
                if (color.IsEmpty) return SystemColors.Highlight;
                return color;
            }
            set
            {
                if (value != HighlightBackColor)
                {
                    Properties.SetColor(KeyHighlightBackColor, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// No default: Empty means hot items keep their normal or selected fore color.
        /// </summary>
        [Category("Appearance")]
        public Color HotlightForeColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHotlightForeColor);
                return color;
            }
            set
            {
                if (value != HotlightForeColor)
                {
                    Properties.SetColor(KeyHotlightForeColor, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// No default: Empty means hot items get no hot background, so their selected or normal
        /// background shows.
        /// </summary>
        [Category("Appearance")]
        public Color HotlightBackColor
        {
            get
            {
                Color color = Properties.GetColor(KeyHotlightBackColor);
                return color;
            }
            set
            {
                if (value != HotlightBackColor)
                {
                    Properties.SetColor(KeyHotlightBackColor, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Re-exposed so it shows in the designer; rubber-band selection feeds SelectByRect.
        /// </summary>
        [Browsable(true)]
        public new bool FrameSelection
        {
            get
            {
                return base.FrameSelection;
            }
            set
            {
                base.FrameSelection = value;
            }
        }

        [Browsable(true)]
        public new Color FrameSelectionFillColor
        {
            get
            {
                return base.FrameSelectionFillColor;
            }
            set
            {
                base.FrameSelectionFillColor = value;
            }
        }

        [Browsable(true)]
        public new Color FrameSelectionBorderColor
        {
            get
            {
                return base.FrameSelectionBorderColor;
            }
            set
            {
                base.FrameSelectionBorderColor = value;
            }
        }

        /// <summary>
        /// Repaints on change; PaintZebras runs only when this is set.
        /// </summary>
        [DefaultValue(false), Category("Appearance")]
        public bool ShowZebras
        {
            get
            {
                return GetListStyle(GListBoxStyles.ShowZebras);
            }
            set
            {
                if (value != ShowZebras)
                {
                    SetListStyle(GListBoxStyles.ShowZebras, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Repaints only when stripes are visible.
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool FullZebras
        {
            get
            {
                return GetListStyle(GListBoxStyles.FullZebras);
            }
            set
            {
                if (value != this.FullZebras)
                {
                    SetListStyle(GListBoxStyles.FullZebras, value);
                    if (this.ShowZebras)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Painted on even-indexed rows by PaintZebras.
        /// </summary>
        [DefaultValue(typeof(Color), ""), Category("Appearance")]
        public Color OddLineColor
        {
            get
            {
                return Properties.GetColor(KeyOddLineColor);
            }
            set
            {
                if (value != OddLineColor)
                {
                    Properties.SetColor(KeyOddLineColor, value);
                    if (this.ShowZebras)
                    {
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Painted on odd-indexed rows by PaintZebras.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(Color), "")]
        public Color EvenLineColor
        {
            get
            {
                return Properties.GetColor(KeyEvenLineColor);
            }
            set
            {
                if (value != EvenLineColor)
                {
                    Properties.SetColor(KeyEvenLineColor, value);
                    if (this.ShowZebras)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Repaints only while an item is hot, since otherwise nothing visible changes.
        /// </summary>
        [DefaultValue(false), Category("Behavoir"), Browsable(false)]
        public bool HotHideSelection
        {
            get
            {
                return GetListStyle(GListBoxStyles.HotHideSelection);
            }
            set
            {
                if (value != this.HotHideSelection)
                {
                    SetListStyle(GListBoxStyles.HotHideSelection, value);
                    if (HotLightIndex >= 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Affects only mouse leave and mouse moves outside the client area.
        /// </summary>
        [Category("Behavoir"), DefaultValue(false), Browsable(false)]
        public bool KeepHotLight
        {
            get
            {
                return GetListStyle(GListBoxStyles.KeepHotLight);
            }
            set
            {
                if (value != this.KeepHotLight)
                {
                    SetListStyle(GListBoxStyles.KeepHotLight, value);
                }
            }
        }
        /// <summary>
        /// Worked out again on each read, which may measure variable-height items.
        /// </summary>
        [Browsable(false)]
        public int TopIndex
        {
            get
            {
                CalcTopItem();
                return topIndex;
            }
        }

        /// <summary>
        /// Item under the mouse at the last button press, or −1.
        /// </summary>
        [Browsable(false)]
        public int PressedIndex
        {
            get
            {
                return this.pressedIndex;
            }
        }
        /// <summary>
        /// Runtime flag written at mouse-down; not meant for the designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool PressedSelected
        {
            get
            {
                return GetListStyle(GListBoxStyles.PressedSelected);
            }
            set
            {
                SetListStyle(GListBoxStyles.PressedSelected, value);
            }
        }

        /// <summary>
        /// The getter returns the focus item, in multi-select modes too. The setter looks the value
        /// up by Equals, and a value not in the list clears the selection because IndexOf returns
        /// −1.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SelectedItem
        {
            get
            {
                int index = this.selectedIndex;
                if (index >= 0)
                {
                    return this.items[index];
                }
                return null;
            }
            set
            {
                // Goes through SelectedIndex, so the usual events fire.
                if (value != null)
                {
                    this.SelectedIndex = this.items.IndexOf(value);
                }
                else
                {
                    this.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Created on first access; the same instance is returned after that.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectedObjectCollection SelectedItems
        {
            get
            {
                if (this.selectedItems == null)
                {
                    this.selectedItems = new SelectedObjectCollection(this);
                }
                return this.selectedItems;
            }
        }

        /// <summary>
        /// Created on first access; it reads through SelectedItems and Items.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public SelectedIndexCollection SelectedIndices
        {
            get
            {
                if (this.selectedIndices == null)
                {
                    this.selectedIndices = new SelectedIndexCollection(this);
                }
                return this.selectedIndices;
            }
        }

        /// <summary>
        /// Created on first access; it holds only a reference to this control.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CheckedItemCollection CheckedItems
        {
            get
            {
                if (this.checkedItemCollection == null)
                {
                    this.checkedItemCollection = new CheckedItemCollection(this);
                }
                return this.checkedItemCollection;
            }
        }

        /// <summary>
        /// Created on first access; its results depend on CheckedItems.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public CheckedIndexCollection CheckedIndices
        {
            get
            {
                if (this.checkedIndexCollection == null)
                {
                    this.checkedIndexCollection = new CheckedIndexCollection(this);
                }
                return this.checkedIndexCollection;
            }
        }
        /// <summary>
        /// Switching measures items again and repaints, since every display text now comes from a
        /// different source.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool FormattingEnabled
        {
            get
            {
                return GetListStyle(GListBoxStyles.FormattingEnabled);
            }
            set
            {
                if (value != FormattingEnabled)
                {
                    SetListStyle(GListBoxStyles.FormattingEnabled, value);
                    this.RefreshItems();
                    OnFormattingEnabledChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Switching to One or None clears the selection first, under the old mode; the Shift
        /// anchor is reset in every case.
        /// </summary>
        [Category("Behavior"), DefaultValue(SelectionMode.One)]
        public SelectionMode SelectionMode
        {
            get
            {
                return this.selectionMode;
            }
            set
            {
                if (value != this.selectionMode)
                {
                    // Clearing first makes sure no multi-select bits outlive the switch.
                    if (value == SelectionMode.One || value == SelectionMode.None)
                    {
                        ClearSelected();
                    }
                    this.selectionMode = value;
                    // The old anchor may not make sense in the new mode.
                    this.extendStartIndex = -1;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// True for MultiSimple and MultiExtended, the modes that use per-entry selected bits.
        /// </summary>
        [Browsable(false)]
        public bool IsMultiSelectionMode
        {
            get
            {
                return (this.selectionMode == SelectionMode.MultiExtended ||
                    this.selectionMode == SelectionMode.MultiSimple);
            }
        }

        /// <summary>
        /// Used at mouse-down for clicks on empty space.
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool CanClickRemoveSelection
        {
            get
            {
                return GetListStyle(GListBoxStyles.CanClickRemoveSelection);
            }
            set
            {
                if (value != this.CanClickRemoveSelection)
                {
                    SetListStyle(GListBoxStyles.CanClickRemoveSelection, value);
                }
            }
        }

        /// <summary>
        /// Switching between fixed and variable heights only repaints; the scroll extent is
        /// recomputed on the next UpdateExtent.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), DefaultValue(DrawMode.Normal), Category("Behavior")]
        public virtual DrawMode DrawMode
        {
            get
            {
                return drawMode;
            }
            set
            {
                if (this.drawMode != value)
                {
                    this.drawMode = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Recomputes the horizontal extent and repaints on change.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool AutoEllipsis
        {
            get
            {
                return GetListStyle(GListBoxStyles.AutoEllipsis);
            }
            set
            {
                if (value != AutoEllipsis)
                {
                    SetListStyle(GListBoxStyles.AutoEllipsis, value);
                    this.OnAutoEllipsisChanged(EventArgs.Empty);
                    UpdateHorizontalExtent();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Takes effect only while AutoEllipsis is on.
        /// </summary>
        [Category("Behavior"), DefaultValue(EllipsisPosition.End)]
        public EllipsisPosition EllipsisPosition
        {
            get
            {
                return this.ellipsisPosition;
            }
            set
            {
                if (value != this.ellipsisPosition)
                {
                    ellipsisPosition = value;
                    if (AutoEllipsis)
                    {
                        UpdateHorizontalExtent();
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Width of the zebra stripes; derived classes may widen it.
        /// </summary>
        protected virtual int FillWidth
        {
            get
            {
                return DisplayRectangle.Width;
            }
        }

        /// <summary>
        /// Positive values are fixed heights; anything else falls back to the font height. Setting
        /// it recomputes the extent and repaints.
        /// </summary>
        [Category("Behavior"), RefreshProperties(RefreshProperties.Repaint)]
        public virtual int ItemHeight
        {
            get
            {
                int height = this.itemHeight;
                if (height > 0)
                {
                    return height;
                }
                return this.Font.Height;
            }
            set
            {
                if (this.itemHeight != value)
                {
                    // Stored as a short, so values above 32767 do not survive.
                    this.itemHeight = (short)value;
                    this.UpdateExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Written without a repaint, since it affects scrolling only.
        /// </summary>
        [Category("Behavior"), DefaultValue(true)]
        public bool LineScroll
        {
            get
            {
                return GetListStyle(GListBoxStyles.LineScroll);
            }
            set
            {
                SetListStyle(GListBoxStyles.LineScroll, value);
            }
        }
        /// <summary>
        /// Measured content height. In variable mode every read raises MeasureItem for every item.
        /// </summary>
        [Browsable(false)]
        public int VerticalExtent
        {
            get
            {
                Size extent = this.CalcExtent();
                return extent.Height;
            }
        }
        /// <summary>
        /// 0 means the width comes automatically from the widest item; any other value fixes the
        /// horizontal scroll range.
        /// </summary>
        [DefaultValue(0), Category("Behavior"), Localizable(true)]
        public int HorizontalExtent
        {
            get
            {
                return this.horizontalExtent;
            }
            set
            {
                if (value != this.horizontalExtent)
                {
                    this.horizontalExtent = (short)value;
                    this.UpdateHorizontalExtent();
                }
            }
        }
        /// <summary>
        /// Toggling measures items again and repaints through RefreshItems.
        /// </summary>
        [DefaultValue(false), Category("Behavior"), Localizable(true)]
        public bool HorizontalScrollbar
        {
            get
            {
                return GetListStyle(GListBoxStyles.HorizontalScrollbar);
            }
            set
            {
                if (value != this.HorizontalScrollbar)
                {
                    SetListStyle(GListBoxStyles.HorizontalScrollbar, value);
                    this.RefreshItems();
                }
            }
        }

        /// <summary>
        /// An explicit extent wins, and owner-draw modes return −1. Otherwise it returns the cached
        /// width, measuring everything again when stale and adding the glyph width plus 2 when
        /// check boxes show. Example: widest text 80 and a 14-pixel glyph give 96.
        /// </summary>
        internal virtual int MaxItemWidth
        {
            get
            {
                if (this.horizontalExtent > 0)
                {
                    return this.horizontalExtent;
                }
                // Owner-drawn items cannot be measured from text, so −1 tells callers there is no
                // width.
                if (this.DrawMode != DrawMode.Normal)
                {
                    return -1;
                }
                if (this.maxWidth > -1)
                {
                    return this.maxWidth;
                }
                // Passing −1 makes the freshly measured width win.
                this.maxWidth = ComputeMaxItemWidth(this.maxWidth);
                if (CheckBoxes)
                {
                    // The added glyph width is kept in the cache until it is marked stale again.
                    maxWidth += idealCheckSize.Width + 2;
                }
                return this.maxWidth;
            }
        }

        /// <summary>
        /// Repaints only while check boxes are shown.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(Size), "14,14")]
        public Size CheckSize
        {
            get
            {
                return this.idealCheckSize;
            }
            set
            {
                if (value != this.idealCheckSize)
                {
                    this.idealCheckSize = value;
                    if (CheckBoxes)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Cannot be combined with variable heights; the setter throws in that case.
        /// UpdateHorizontalExtent skips its work when the flag is set.
        /// </summary>
        [Browsable(false), DefaultValue(false), Category("Behavior")]
        public bool MultiColumn
        {
            get
            {
                return GetListStyle(GListBoxStyles.MultiColumn);
            }
            set
            {
                if (value != this.MultiColumn)
                {
                    // The check runs only when turning the flag on; switching to variable height
                    // later is not checked here.
                    if (value && this.drawMode == DrawMode.OwnerDrawVariable)
                    {
                        throw new ArgumentException(ListBoxVarHeightMultiCol, "value");

                    }
                    SetListStyle(GListBoxStyles.MultiColumn, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Number of selected items, as counted by SelectedItems.
        /// </summary>
        [Browsable(false)]
        public int SelCount
        {
            get
            {
                return this.SelectedItems.Count;
            }
        }

        /// <summary>
        /// The collection is created once in the constructor and is the list every view reads;
        /// there is no setter.
        /// </summary>
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Behavior"),
        Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)),
		Localizable(true)]
        public ObjectCollection Items
        {
            get
            {
                return this.items;
            }
        }
        

        /// <summary>
        /// Repaints on change; the text layout shifts to make room for the glyph.
        /// </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool CheckBoxes
        {
            get
            {
                return GetListStyle(GListBoxStyles.CheckBoxes);
            }
            set
            {
                if (value != CheckBoxes)
                {
                    SetListStyle(GListBoxStyles.CheckBoxes, value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Adds the indeterminate step when cycling by click; SetItemCheckState accepts
        /// Indeterminate regardless.
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool CheckBoxThreeState
        {
            get
            {
                return GetListStyle(GListBoxStyles.CheckBoxThreeState);
            }
            set
            {
                if (value != CheckBoxThreeState)
                {
                    SetListStyle(GListBoxStyles.CheckBoxThreeState, value);
                }
            }
        }
        /// <summary>
        /// Ties check state and selection together in both directions. Turning it on sets checks to
        /// the current selection; turning it off leaves both as they are.
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool CheckBoxSelectMode
        {
            get
            {
                return GetListStyle(GListBoxStyles.CheckBoxSelectMode);
            }
            set
            {
                if (value != CheckBoxSelectMode)
                {
                    SetListStyle(GListBoxStyles.CheckBoxSelectMode, value);
                    if (value == true)
                    {
                        ResetItemsCheckBoxSelect();
                    }
                }
            }
        }

        /// <summary>
        /// Stored as a short and scaled by ScaleControl.
        /// </summary>
        [DefaultValue(4), Category("Behavior")]
        public int CheckBoxSpacing
        {
            get
            {
                return checkboxSpacing;
            }
            set
            {
                if (value != checkboxSpacing)
                {
                    checkboxSpacing = (short)value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// X holds the left border and Y the right border, both in pixels; neither is a vertical
        /// margin.
        /// </summary>
        [DefaultValue(typeof(Point), "2, 0"), Category("Behavior")]
        public Point ContentMargin
        {
            get
            {
                return new System.Drawing.Point(
                    leftborder,
                    rightborder);
            }
            set
            {
                if (value != ContentMargin)
                {
                    leftborder = (short)value.X;
                    rightborder = (short)value.Y;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Without it, clicks on the glyph do not toggle, though code can still call
        /// SetItemCheckState.
        /// </summary>
        [Category("Behavior"), DefaultValue(true)]
        public bool CheckOnClick
        {
            get
            {
                return GetListStyle(GListBoxStyles.CheckOnClick);
            }
            set
            {
                if (value != this.CheckOnClick)
                {
                    SetListStyle(GListBoxStyles.CheckOnClick, value);
                }
            }
        }

        /// <summary>
        /// Set from mouse moves, and repaints so the glyph's hot and pressed look follows the
        /// pointer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool MouseInCheckBox
        {
            get
            {
                return GetListStyle(GListBoxStyles.MouseInCheckBox);
            }
            protected set
            {
                if (value != MouseInCheckBox)
                {
                    SetListStyle(GListBoxStyles.MouseInCheckBox, value);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Re-exposed to the designer for item text rendering.
        /// </summary>
        [Browsable(true)]
        public new System.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            get
            {
                return base.TextRenderingHint;
            }
            set
            {
                base.TextRenderingHint = value;
            }
        }

        /// <summary>
        /// Raises TextAlignChanged and repaints on change; CreateTextFormatFlags reads it on each
        /// paint.
        /// </summary>
        [DefaultValue(HorizontalAlignment.Left), Category("Appearance")]
        public HorizontalAlignment TextAlign
        {
            get
            {
                return textAlign;
            }
            set
            {
                if (value != textAlign)
                {
                    textAlign = value;
                    OnTextAlignChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Chooses between GDI+ and GDI text in painting and tooltip measuring.
        /// </summary>
        [Browsable(true)]
        public override bool UseCompatibleTextRendering
        {
            get
            {
                return base.UseCompatibleTextRendering;
            }
            set
            {
                base.UseCompatibleTextRendering = value;
            }
        }
        /// <summary>
        /// Allows the compatible rendering setting to take effect for this control.
        /// </summary>
        protected override bool SupportsUseCompatibleTextRendering
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Hidden from the designer; only derived classes may set it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new DockOrderRules DockRules
        {
            get
            {
                return base.DockRules;
            }
            protected set
            {
                base.DockRules = value;
            }
        }

        #region events

        /// <summary>
        /// Keys into the control's Events list; each event's add and remove accessors use the
        /// matching key.
        /// </summary>
        private static readonly object EventSelectedIndexChanged = new object();
        private static readonly object EventSelectedValueChanged = new object();
        private static readonly object EventFormat = new object();
        private static readonly object EventFormattingEnabledChanged = new object();
        private static readonly object EventMeasueItem = new object();
        private static readonly object EventDrawItem = new object();
        private static readonly object EventHotlightIndexChanged = new object();
        private static readonly object EventItemCheck = new object();
        private static readonly object EventItemChecked = new object();
        private static readonly object EventTextAlign = new object();

        /// <summary>
        /// Raised for every selection change, together with SelectedValueChanged.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler SelectedIndexChanged
        {
            add
            {
                Events.AddHandler(EventSelectedIndexChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelectedIndexChanged, value);
            }
        }

        [Category("Property Changed")]
        public event EventHandler SelectedValueChanged
        {
            add
            {
                Events.AddHandler(EventSelectedValueChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelectedValueChanged, value);
            }
        }

        /// <summary>
        /// Adding or removing a handler measures items again and repaints, since display text may
        /// change.
        /// </summary>
        [Category("Property Changed")]
        public event ListControlConvertEventHandler Format
        {
            add
            {
                Events.AddHandler(EventFormat, value);
                RefreshItems();
            }
            remove
            {
                Events.RemoveHandler(EventFormat, value);
                RefreshItems();
            }
        }

        [Category("Property Changed")]
        public event EventHandler FormattingEnabledChanged
        {
            add
            {
                Events.AddHandler(EventFormattingEnabledChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventFormattingEnabledChanged, value);
            }
        }

        /// <summary>
        /// Handlers set item heights in OwnerDrawVariable mode; the results are cached per item.
        /// </summary>
        [Category("Behavior")]
        public event MeasureItemEventHandler MeasureItem
        {
            add
            {
                Events.AddHandler(EventMeasueItem, value);
            }
            remove
            {
                Events.RemoveHandler(EventMeasueItem, value);
            }
        }

        /// <summary>
        /// Handlers can paint items themselves, or leave DrawDefault set to get the default
        /// painting.
        /// </summary>
        [Category("Behavior")]
        public event SkinDrawItemEventHandler DrawItem
        {
            add
            {
                Events.AddHandler(EventDrawItem, value);
            }
            remove
            {
                Events.RemoveHandler(EventDrawItem, value);
            }
        }

        /// <summary>
        /// Raised before a check change; handlers may change or veto the new value.
        /// </summary>
        [Category("Behavior")]
        public event ItemCheckEventHandler ItemCheck
        {
            add
            {
                Events.AddHandler(EventItemCheck, value);
            }
            remove
            {
                Events.RemoveHandler(EventItemCheck, value);
            }
        }

        /// <summary>
        /// Raised after a check change has been stored.
        /// </summary>
        [Category("Behavior")]
        public event GListBoxItemCheckedEventHandler ItemChecked
        {
            add
            {
                Events.AddHandler(EventItemChecked, value);
            }
            remove
            {
                Events.RemoveHandler(EventItemChecked, value);
            }
        }

        /// <summary>
        /// Raised whenever the hot item changes, including when it is cleared to −1.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler HotlightIndexChanged
        {
            add
            {
                Events.AddHandler(EventHotlightIndexChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventHotlightIndexChanged, value);
            }
        }

        /// <summary>
        /// Hidden from the designer and forwarded unchanged to the base event.
        /// </summary>
        [Browsable(false)]
        public new event GControlEventHandler GControlAdded
        {
            add
            {
                base.GControlAdded += value;
            }
            remove
            {
                base.GControlAdded -= value;
            }
        }

        [Browsable(false)]
        public new event GControlEventHandler GControlRemoved
        {
            add
            {
                base.GControlRemoved += value;
            }
            remove
            {
                base.GControlRemoved -= value;
            }
        }

        /// <summary>
        /// Raised when TextAlign changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler TextAlignChanged
        {
            add
            {
                Events.AddHandler(EventTextAlign, value);
            }
            remove
            {
                Events.RemoveHandler(EventTextAlign, value);
            }
        }
        #endregion

        #region const

		/// <summary>
		/// Each color property gets its own key from GPropertyStore.CreateKey, used to store colors
		/// that were set explicitly.
		/// </summary>
		private static readonly int KeyHighlightForeColor        = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightBackColor        = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightNoFocusForeColor = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightNoFocusBackColor = GPropertyStore.CreateKey();
		private static readonly int KeyHotlightForeColor         = GPropertyStore.CreateKey();
		private static readonly int KeyHotlightBackColor         = GPropertyStore.CreateKey();
		private static readonly int KeyInsertMarkColor           = GPropertyStore.CreateKey();
		private static readonly int KeyOddLineColor              = GPropertyStore.CreateKey();
		private static readonly int KeyEvenLineColor             = GPropertyStore.CreateKey();
        #endregion
    }
}
