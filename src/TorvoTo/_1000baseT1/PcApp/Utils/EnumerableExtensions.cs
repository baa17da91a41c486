namespace TorvoTo._1000baseT1.PcApp.Utils {
    public static class EnumerableExtensions {
        /// <summary>
        /// The position of the first item that matches, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            int index = 0;
            foreach(T item in source) {
                if(predicate(item)) return index;
                index++;
            }
            return -1;
        }
    }
}
