/*
 * Holds a pair of untyped X and Y values, set in the constructor and changeable afterwards.
 */
namespace Norlelia.UI.WebControls.Controls
{
    internal class Point
    {
        public Point(object x, object y) {
            X = x;
            Y = y;
        }

        public object X { get; set; }
        public object Y { get; set; }
    }
}
