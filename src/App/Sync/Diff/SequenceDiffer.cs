using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Sync.Diff
{
    /// <summary>
    /// A Sequence Differ capable of figuring out differences between two sequences, expressed as a collection of Diff Items.
    /// </summary>
    internal class SequenceDiffer
    {
        /// <summary>
        /// Middle slice of the after list that is left once the common prefix and suffix are
        /// removed. Matrix column y maps to afterItems[y - 1].
        /// </summary>
        private List<fy.SyncItem> afterItems;  // The after items
        /// <summary>
        /// Middle slice of the before list that is left once the common prefix and suffix are
        /// removed. Matrix row x maps to beforeItems[x - 1].
        /// </summary>
        private List<fy.SyncItem> beforeItems;  // THe before items
        /// <summary>
        /// Sized (before middle + 1) by (after middle + 1). Row 0 and column 0 stay zero, so entry
        /// [x, y] is the LCS length of the first x before items and the first y after items.
        /// </summary>
        int[,] lcsLengths;    // A matrix containing the longest common subsequence lengths..
        SyncEngine.SyncContext syncContext;


        /// <summary>
        /// Symmetric pairs that match from the front. They are emitted first and in order.
        /// </summary>
        List<gq.SyncChange> prefixChanges;
        /// <summary>
        /// Symmetric pairs that match from the back. They are collected from the last element
        /// backward, so index 0 holds the final pair of both lists.
        /// </summary>
        List<gq.SyncChange> suffixChanges;

        /// <summary>
        /// Constructor that takes in two lists of sync items and instructs itself to generate its internal data
        /// using the LCS approach. This is an O(mn) time algorithm, and will diff relatively small
        /// enumerations very quickly.
        /// </summary>
        public SequenceDiffer(SyncEngine.SyncContext comparer, List<fy.SyncItem> before, List<fy.SyncItem> after)
        {
            // Every equality decision in this class goes through this context, so prefix, suffix
            // and matrix all use the same notion of "equivalent".
            syncContext = comparer;

            prefixChanges = new List<gq.SyncChange>();
            suffixChanges = new List<gq.SyncChange>();

            // build the arrays to compare
            // begin by processing the "common" prefix 
            int startBefore = 0;      // beginning of nonmatching delta in before 
            int startAfter = 0;      // beginning of nonmatching delta in after 
            // With an empty list this is -1, so both trimming loops are skipped and the middle
            // slice is empty.
            int endBefore = before.Count - 1;  // ending of nonmatching delta in before
            int endAfter = after.Count - 1;   // ending of nonmatching delta in after

            // the common prefix --
            while (startBefore <= endBefore && startAfter <= endAfter &&
                AreEquivalent(before[startBefore], after[startAfter]))
            {
                // Trimming the shared ends first shrinks the O(mn) matrix to the part that really
                // differs. For example [A,B,C] against [A,X,C] leaves only [B] against [X], a 2 by
                // 2 matrix.
                prefixChanges.Add(new gq.SyncChange(Sequences.SequenceKind.Update, before[startBefore], after[startAfter]));
                startBefore++;
                startAfter++;
            }

            // the optional common suffix --
            while (startBefore <= endBefore && startAfter <= endAfter &&
                AreEquivalent(before[endBefore], after[endAfter]))
            {
                // The bounds checks in both loops stop an element already used by the prefix from
                // also being taken as suffix. This matters when one list is a prefix of the other.
                suffixChanges.Add(new gq.SyncChange(Sequences.SequenceKind.Update, before[endBefore], after[endAfter]));
                endBefore--;
                endAfter--;
            }

            // build the arrays from the enumerations
            beforeItems = new List<fy.SyncItem>();
            // Copies before[startBefore..endBefore]. When endBefore < startBefore the slice is
            // empty.
            for (int i = startBefore; i <= endBefore; i++)
            {
                beforeItems.Add(before[i]);
            }
            afterItems = new List<fy.SyncItem>();
            for (int j = startAfter; j <= endAfter; j++)
            {
                afterItems.Add(after[j]);
            }

            // Must run after the slices are built, because BuildMatrix reads beforeItems and
            // afterItems.
            BuildMatrix();
        }

        /// <summary>
        /// Fills the LCS table bottom-up. Each cell reads only its upper, left and upper-left
        /// neighbours, so row-major order is enough.
        /// </summary>
        private void BuildMatrix()
        {
            int items1Length = beforeItems.Count;
            int items2Length = afterItems.Count;

            // A new int array is zero-filled, which supplies the empty-prefix base cases.
            lcsLengths = new int[items1Length + 1, items2Length + 1];

            // First, prefill the LC substring matrix with zeroes --
            // -- prefill not necessary as allocator will init to 0

            // Then process the remainder of the matrix --
            for (int x = 1; x < items1Length + 1; x++)
            {
                for (int y = 1; y < items2Length + 1; y++)
                {
                    // The equivalence test here must match the one in BuildChanges. Otherwise the
                    // backtrack can follow a path that the lengths do not support.
                    if (AreEquivalent(beforeItems[x - 1], afterItems[y - 1]))
                    {
                        // Matching items extend the diagonal LCS by one. For example, if [0,0]=0
                        // and B equals B, then [1,1]=1.
                        lcsLengths[x, y] = lcsLengths[x - 1, y - 1] + 1;
                    }
                    else
                    {
                        // No match, so the cell takes the better of dropping the last after item
                        // or dropping the last before item.
                        lcsLengths[x, y] = Math.Max(lcsLengths[x, y - 1], lcsLengths[x - 1, y]);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the longest common subsequence approach to generate a collection of DiffItem objects.
        /// </summary>
        public List<gq.SyncChange> BuildChanges()
        {
            // The result starts with the prefix pairs, so the middle changes follow them.
            List<gq.SyncChange> ret = new List<gq.SyncChange>(prefixChanges);
            // An explicit stack replaces recursion, so long inputs cannot overflow the call stack.
            // A pair is pushed back with its change attached, then its predecessor is pushed above
            // it. The predecessor is therefore resolved first and the changes come out in forward
            // order.
            Stack executions = new Stack(); // Stack of (x, y) pairs, to avoid recursive, functional approach.

            // Backtracking starts at the bottom-right cell, which covers the whole middle slices.
            executions.Push(new Deployment.Ranges.ValuePair(beforeItems.Count, afterItems.Count));
            Deployment.Ranges.ValuePair current;
            int x, y;

            while (executions.Count != 0)
            {
                current = (Deployment.Ranges.ValuePair)executions.Pop();
                x = current.FirstValue;
                y = current.SecondValue;

                // A pair that comes back with an attachment already has all its predecessors
                // emitted, so its own change is next.
                if (current.Attachment != null)
                {
                    ret.Add(current.Attachment);
                    continue;
                }
                else if (x > 0 && y > 0 && AreEquivalent(beforeItems[x - 1], afterItems[y - 1]))
                {
                    // Symmetric, because item *is* in both enumerations, and we're
                    // doing reverse generation. :D 
                    current.Attachment = new gq.SyncChange(Sequences.SequenceKind.Update,
                        beforeItems[x - 1], afterItems[y - 1]);
                    // Push item and its predececessor pair onto the stack.
                    executions.Push(current);
                    // A match moves diagonally. Both items are consumed.
                    executions.Push(new Deployment.Ranges.ValuePair(x - 1, y - 1));
                    continue;
                }
                else
                {
                    // Ties go to RightInsert, so within a changed run the after item is emitted
                    // after the before item it replaces. For [B] against [X] this gives LeftInsert
                    // B and then RightInsert X. When x is 0, only after items remain.
                    if (y > 0 && (x == 0 || lcsLengths[x, y - 1] >= lcsLengths[x - 1, y]))
                    {
                        // Assymetric addition to 2nd enumerations
                        current.Attachment = new gq.SyncChange(Sequences.SequenceKind.Add,
                            null, afterItems[y - 1]);
                        // Push item and its predecessor pair onto the stack.
                        executions.Push(current);
                        // Consumes one after item and keeps x, so the remaining before items are
                        // still handled.
                        executions.Push(new Deployment.Ranges.ValuePair(x, y - 1));
                        continue;
                    }
                    else if (x > 0 && (y == 0 || lcsLengths[x, y - 1] < lcsLengths[x - 1, y]))
                    {
                        // Assymetric addition to first enumeration
                        current.Attachment = new gq.SyncChange(Sequences.SequenceKind.Delete, beforeItems[x - 1], null);
                        // Push item and its predecessor pair onto the stack.
                        executions.Push(current);
                        // The pair (0, 0) matches no branch and is simply dropped, which ends that
                        // path.
                        executions.Push(new Deployment.Ranges.ValuePair(x - 1, y));
                    }
                }
            }
        

            //// Finally, add the common suffix items to the end of the differences,
            //// to insure they properly show up at the end.
            for (int i = suffixChanges.Count - 1; i >= 0; i--)
                ret.Add(suffixChanges[i]);

            return ret;
        }

        /// <summary>
        /// Ignore counts as equal, Different or Conflicting as unequal. Any other result falls back
        /// to comparing attributes.
        /// </summary>
        bool AreEquivalent(fy.SyncItem item1, fy.SyncItem item2)
        {
            global::Assemblies.AssemblyKind result = syncContext.CompareObjects(item1, item2);
            if (result == global::Assemblies.AssemblyKind.Ignore)
                return true;
            if (result == global::Assemblies.AssemblyKind.Different || result == global::Assemblies.AssemblyKind.Conflicting)
                return false;
            // The false argument is passed unchanged to the attribute comparison.
            return syncContext.AttributesMatch(item1, item2, false);
        }
    }


}
