// Stand-in for Syncfusion.Drawing's SizeF, PointF and RectangleF, as CompartilharPDF passes them (points).
namespace Syncfusion.Drawing
{
    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }
        public float Height { get; set; }
    }

    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// Syncfusion's RectangleF also has Left, Right and Top; this one has only Bottom.
        /// </summary>
        public float Bottom => Y + Height;
    }
}
