using System.Collections.Generic;

namespace LanteTor.Helpers
{
    /// <summary>
    /// Moves an item one place up or down in an ordered list (editor lists of alerts, columns,
    /// lights and so on).
    /// </summary>
    public class SortHelper<T>
    {
        /// <summary>
        /// Swaps item with the one before it; nothing happens when it is first or not in the list.
        /// </summary>
        public void MoveUp(List<T> list, T item)
        {
            int index = list.IndexOf(item);
            if (index <= 0)
                return;

            list[index] = list[index - 1];
            list[index - 1] = item;
        }

        /// <summary>
        /// Swaps item with the one after it; nothing happens when it is last or not in the list.
        /// </summary>
        public void MoveDown(List<T> list, T item)
        {
            int index = list.IndexOf(item);
            if (index < 0 || index >= list.Count - 1)
                return;

            list[index] = list[index + 1];
            list[index + 1] = item;
        }
    }
}
