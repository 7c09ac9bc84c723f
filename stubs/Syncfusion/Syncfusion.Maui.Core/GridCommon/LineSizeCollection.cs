// Stand-in for Syncfusion.Maui.GridCommon.ScrollAxis.LineSizeCollection: the size of each line, a default size for lines not given one.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public class LineSizeCollection
    {
        /// <summary>NaN stands for the default size.</summary>
        private readonly List<double> sizes = new List<double>();

        public double DefaultLineSize { get; set; }

        public int LineCount
        {
            get => sizes.Count;
            set
            {
                if (value < sizes.Count)
                    sizes.RemoveRange(value, sizes.Count - value);
                else
                    InsertLines(sizes.Count, value - sizes.Count);
            }
        }

        public double this[int index]
        {
            get => double.IsNaN(sizes[index]) ? DefaultLineSize : sizes[index];
            set => sizes[index] = value;
        }

        public double TotalExtent => GetCumulativeSize(sizes.Count);

        /// <summary>The sizes of the lines before <paramref name="index"/>.</summary>
        public double GetCumulativeSize(int index)
        {
            double total = 0;
            for (int i = 0; i < index && i < sizes.Count; i++)
                total += this[i];
            return total;
        }

        /// <summary>Sizes are read when asked for, so there is nothing to hold back; kept for callers that batch changes.</summary>
        public void SuspendUpdates()
        {
        }

        public void ResumeUpdates()
        {
        }

        public void InsertLines(int index, int count)
        {
            sizes.InsertRange(Math.Clamp(index, 0, sizes.Count), Enumerable.Repeat(double.NaN, Math.Max(0, count)));
        }

        public void RemoveLines(int index, int count)
        {
            index = Math.Clamp(index, 0, sizes.Count);
            sizes.RemoveRange(index, Math.Clamp(count, 0, sizes.Count - index));
        }

        /// <summary>Gives every line the default size again.</summary>
        public void ResetSizes()
        {
            for (int i = 0; i < sizes.Count; i++)
                sizes[i] = double.NaN;
        }
    }
}
