/*
 * Disposal gathers disposable objects and releases them in reverse order of addition.
 * CollectionUpdater brings a target collection in line with a source. It pairs each source item
 * with matching target items through a caller's compare delegate and passes the pairs to update.
 * Target items that match no source item go to deleted, and source items that match nothing go to
 * added, with deletes run before adds. Its Sort method renumbers a position value in steps of ten
 * through getter and setter delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library
{
    public class Disposal : IDisposable
    {
        /// <summary>
        /// A stack, so the last object added is disposed first, as nested using blocks would do.
        /// </summary>
        private readonly Stack<IDisposable> list = new Stack<IDisposable>();

        public Disposal()
        {
        }

        /// <summary>
        /// Returns its argument so that creating and registering fit in one expression, e.g. var s
        /// = d.Add(new MemoryStream()).
        /// </summary>
        public T Add<T>(T obj) where T : IDisposable
        {
            list.Push(obj);
            return obj;
        }

        /// <summary>
        /// Every object is disposed even if earlier ones throw; the exceptions are collected and
        /// thrown together as one AggregateException once the stack is empty.
        /// </summary>
        public void Dispose()
        {
            List<Exception> exceptions = null;
            while (list.Count > 0)
            {
                var obj = list.Pop();
                try
                {
                    obj.Dispose();
                }
                catch (Exception ex)
                {
                    if (exceptions == null)
                    {
                        exceptions = new List<Exception>();
                    }
                    exceptions.Add(ex);
                }
            }
            if (exceptions != null && exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }
    }

    public static class CollectionUpdater
    {
        public static void Update<FROM, TO>(
            ICollection<FROM> fromCollection,
            ICollection<TO> toCollection,
            Func<FROM, TO, bool> compare,
            Action<TO> deleted,
            Action<FROM> added
            ) where FROM : class where TO : class
        {
            // Passes a null update, so matches are only detected and no update callback runs.
            Update(fromCollection, toCollection, compare, null, deleted, added);
        }
        public static void Update<FROM, TO>(
            ICollection<FROM> fromCollection,
            ICollection<TO> toCollection,
            Func<FROM, TO, bool> compare,
            Action<FROM, TO> update,
            Action<TO> deleted,
            Action<FROM> added,
            Action<double> progress = null
            ) where FROM : class where TO : class
        {
            // Deletions and additions are queued and applied only after both collections have been
            // enumerated, so the deleted and added callbacks may change toCollection without
            // breaking the loops.
            var deletedList = new List<TO>();
            var addList = new List<FROM>();
            var max = fromCollection.Count;
            var cnt = 0;
            foreach (var i in fromCollection)
            {
                // Progress counts matched items during the scan and added items at the end,
                // reaching 100 when done. With four source items in the order match, new, match,
                // match, it reports 0, 25, 25, 50 during the scan and 100 on the one add.
                progress?.Invoke(100.0 / max * cnt);
                var exists = false;
                foreach (var a in toCollection)
                {
                    // Only the first matching target item is updated; further matches are left
                    // unchanged and are not deleted.
                    if (compare(i, a))
                    {
                        exists = true;
                        if (update == null)
                        {
                            break;
                        }
                        update(i, a);
                        break;
                    }
                }
                if (!exists)
                {
                    addList.Add(i);
                }
                else
                {
                    cnt++;
                }
            }
            // A target item is deleted only if no source item matches it; each check scans the
            // whole source, so the cost grows with the product of both sizes.
            foreach (var a in toCollection)
            {
                if (!fromCollection.Any(m => compare(m, a)))
                {
                    deletedList.Add(a);
                }
            }
            deletedList.ForEach(m => deleted(m));
            addList.ForEach(m =>
            {
                cnt++;
                progress?.Invoke(100.0 / max * cnt);
                added(m);
            });
        }
        public static void UpdateAndDistinct<FROM, TO>(
            ICollection<FROM> fromCollection,
            ICollection<TO> toCollection,
            Func<FROM, TO, bool> compare,
            Action<FROM, TO> update,
            Action<TO> deleted,
            Action<FROM> added,
            Action<double> progress = null
            ) where FROM : class where TO : class
        {
            var deletedList = new List<TO>();
            var addList = new List<FROM>();
            var max = fromCollection.Count;
            var cnt = 0;
            foreach (var i in fromCollection)
            {
                progress?.Invoke(100.0 / max * cnt);
                var exists = false;
                var found = false;
                foreach (var a in toCollection)
                {
                    // Unlike Update, extra target items matching the same source item are removed:
                    // the first gets update and later ones are queued for deletion once each. With
                    // targets A1 and A2 both matching source A, A1 is updated and A2 is deleted.
                    if (compare(i, a))
                    {
                        exists = true;
                        if (!found)
                        {
                            update?.Invoke(i, a);
                            found = true;
                        }
                        else if (!deletedList.Contains(a))
                        {
                            deletedList.Add(a);
                        }
                    }
                }
                if (!exists)
                {
                    addList.Add(i);
                }
                else
                {
                    cnt++;
                }
            }
            // Duplicates already queued above are not queued again here, because they match a
            // source item.
            foreach (var a in toCollection)
            {
                if (!fromCollection.Any(m => compare(m, a)))
                {
                    deletedList.Add(a);
                }
            }
            deletedList.ForEach(m => deleted(m));
            addList.ForEach(m =>
            {
                cnt++;
                progress?.Invoke(100.0 / max * cnt);
                added(m);
            });
        }
        public static void UpdateAll<FROM, TO>(
            ICollection<FROM> fromCollection,
            ICollection<TO> toCollection,
            Func<FROM, TO, bool> compare,
            Action<FROM, TO> update,
            Action<TO> deleted,
            Action<FROM> added,
            Action<double> progress = null
            ) where FROM : class where TO : class
        {
            var deletedList = new List<TO>();
            var addList = new List<FROM>();
            var max = fromCollection.Count;
            var cnt = 0;
            foreach (var i in fromCollection)
            {
                progress?.Invoke(100.0 / max * cnt);
                var exists = false;
                foreach (var a in toCollection)
                {
                    if (compare(i, a))
                    {
                        exists = true;
                        // Every matching target item is updated, so duplicates in toCollection are
                        // all kept and all changed.
                        update?.Invoke(i, a);
                    }
                }
                if (!exists)
                {
                    addList.Add(i);
                }
                else
                {
                    cnt++;
                }
            }
            foreach (var a in toCollection)
            {
                if (!fromCollection.Any(m => compare(m, a)))
                {
                    deletedList.Add(a);
                }
            }
            deletedList.ForEach(m => deleted(m));
            addList.ForEach(m =>
            {
                cnt++;
                progress?.Invoke(100.0 / max * cnt);
                added(m);
            });
        }
        public static void Sort<T>(
            ICollection<T> fromCollection,
            Func<T, int> getPosition,
            Action<T, int> setPosition,
            Func<T, long> getId,
            int minPosition = 100
            ) where T : class
        {
            var ret = new List<T>();
            // Items below minPosition are first moved past the current maximum in id order. Then
            // all positive positions are renumbered from minPosition in steps of ten, followed by
            // items at zero.
            if (fromCollection.Any(m => getPosition(m) < minPosition))
            {
                // Starting at the larger of minPosition and the maximum plus ten places the moved
                // items after every existing position.
                var position = Math.Max(minPosition, fromCollection.Max(m => getPosition(m)) + 10);
                foreach (var i in fromCollection.Where(m => getPosition(m) < minPosition).OrderBy(m => getId(m)))
                {
                    setPosition(i, position);
                    position += 10;
                }
            }
            // With minPosition 100 and positions 250, 30, 120 for ids 1, 2, 3, id 2 first gets
            // max(100, 260) = 260. Then 120, 250 and 260 become 100, 110 and 120.
            var nextPosition = minPosition;
            // The query is enumerated after the first step, so it sees the positions set there;
            // setPosition is called only when the value differs.
            foreach (var i in fromCollection.OrderBy(m => getPosition(m)).Where(m => getPosition(m) > 0))
            {
                if (getPosition(i) != nextPosition)
                {
                    setPosition(i, nextPosition);
                }
                ret.Add(i);
                nextPosition += 10;
            }
            // Items still at zero are appended after the positive ones. When minPosition is
            // positive, the first step has already moved them, so this loop applies only when
            // minPosition is zero or less.
            foreach (var i in fromCollection.OrderBy(m => getPosition(m)).Where(m => getPosition(m) == 0))
            {
                if (getPosition(i) != nextPosition)
                {
                    setPosition(i, nextPosition);
                }
                ret.Add(i);
                nextPosition += 10;
            }
        }
    }
}
