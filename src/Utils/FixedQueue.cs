using System.Collections.Generic;
using System.Linq;
using AcarsLib.Errors;

namespace AcarsLib.Utils
{
    /// <summary>
    /// Keeps at most Size items, dropping the oldest when full. Only Add takes the lock; the
    /// readers enumerate the list unlocked.
    /// </summary>
    public class FixedQueue<T>
    {
        protected readonly int Size;
        protected readonly LinkedList<T> Queue;
        protected object _lock = new object();

        public FixedQueue(int size)
        {
            Size = size;
            Queue = new LinkedList<T>();
        }

        public void Add(T item)
        {
            lock (_lock)
            {
                var node = new LinkedListNode<T>(item);

                // First item
                if (Queue.Count == 0)
                {
                    Queue.AddFirst(node);
                    return;
                }

                // Queue is full, remove first item
                if (Queue.Count == Size)
                    Queue.RemoveFirst();

                // Add last
                Queue.AddLast(item);
            }
        }

        /**
         * Get the first and last items in the queue
         */
        public (T, T) GetFirstLast()
        {
            if (Queue.Count == 0)
                throw new NoItemsInQueue();

            return (Queue.First.Value, Queue.Last.Value);
        }

        /**
         * Get the first and last items in the queue from an index
         */
        public (T, T) GetFromIndex(int size)
        {
            // A size larger than the count falls back to the whole span, oldest to newest.
            if (size > Queue.Count)
                return GetFirstLast();
            if (Queue.Count - size < 0)
                return GetFirstLast();

            // Pairs the item size positions from the end with the newest, e.g. 5 items and size 2
            // pair the 4th with the 5th. ElementAt walks the list, so it costs linear time.
            return (Queue.ElementAt(Queue.Count - size), Queue.Last.Value);
        }
    }
}
