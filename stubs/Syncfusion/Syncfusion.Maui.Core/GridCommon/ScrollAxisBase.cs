// Stand-in for Syncfusion.Maui.GridCommon.ScrollAxis.ScrollAxisBase: which lines a scrolled view shows.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public class ScrollAxisBase
    {
        public ScrollAxisBase(ScrollInfo scrollBar, LineSizeCollection lineSizes)
        {
            ScrollBar = scrollBar;
            LineSizes = lineSizes;
        }

        public ScrollInfo ScrollBar { get; }

        public LineSizeCollection LineSizes { get; }

        public VisibleLineInfo LastBodyVisibleLine
        {
            get
            {
                var lines = GetVisibleLines();
                return lines.Count > 0 ? lines[lines.Count - 1] : null;
            }
        }

        /// <summary>The lines that lie, wholly or partly, between the scroll value and the end of the view.</summary>
        public VisibleLinesCollection GetVisibleLines()
        {
            var lines = new VisibleLinesCollection();
            var start = ScrollBar.Value;
            var end = start + ScrollBar.ViewSize;
            double origin = 0;
            for (int i = 0; i < LineSizes.LineCount && origin < end; i++)
            {
                var size = LineSizes[i];
                if (origin + size > start)
                    lines.Add(new VisibleLineInfo(i, origin, size, Math.Max(0, origin + size - end)));
                origin += size;
            }

            return lines;
        }

        public VisibleLineInfo GetVisibleLineAtLineIndex(int lineIndex)
        {
            return GetVisibleLines().Find(line => line.LineIndex == lineIndex);
        }

        /// <summary>Where the lines from first to last lie within the view, cut to the view.</summary>
        public DoubleSpan GetVisibleLinesClipPoints(int firstIndex, int lastIndex)
        {
            var viewStart = ScrollBar.Value;
            var start = Math.Max(LineSizes.GetCumulativeSize(firstIndex), viewStart);
            var end = Math.Min(LineSizes.GetCumulativeSize(lastIndex + 1), viewStart + ScrollBar.ViewSize);
            return new DoubleSpan(start - viewStart, end - viewStart);
        }
    }
}
