/*
 * Holds one integer X/Y pair for a chart, settable after construction.
 */
namespace NorneVia.Helpers
{
    public class ChartPoint
    {
        public int X { get; set; }
        public int Y { get; set; }

        public ChartPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
