namespace PlatformCommon
{
    /// <summary>
    /// Passes an input on only once it has held the same value for Count calls in a row.
    /// </summary>
    public class Debouncer
    {
        public int Count;
        int same;
        bool last;
        bool output;

        public Debouncer(int count)
        {
            Count = count;
        }

        public bool Process(bool input)
        {
            same = input == last ? same + 1 : 1;
            last = input;
            if (same >= Count)
                output = input;
            return output;
        }
    }
}
