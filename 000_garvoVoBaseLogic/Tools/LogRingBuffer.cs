using System;
using System.Collections.Generic;
using System.Text;

namespace garvoVo.BaseLogic.Helpers
{
    /// <summary>
    /// Keeps the last capacity entries (the oldest is dropped when a new one comes in);
    /// ToString joins them, oldest first. Safe to fill from several threads.
    /// </summary>
    public class LogRingBuffer<T>
    {
        private readonly Queue<T> entries = new Queue<T>();
        private readonly object gate = new object();
        private readonly int capacity;

        public LogRingBuffer(int capacity)
        {
            if (capacity < 1)
                throw new ArgumentOutOfRangeException("capacity", "The capacity must be at least 1.");
            this.capacity = capacity;
        }

        public void Enqueue(T entry)
        {
            lock (gate)
            {
                while (entries.Count >= capacity)
                    entries.Dequeue();
                entries.Enqueue(entry);
            }
        }

        public void Clear()
        {
            lock (gate)
                entries.Clear();
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            lock (gate)
            {
                foreach (var entry in entries)
                    text.Append(entry);
            }
            return text.ToString();
        }
    }
}
