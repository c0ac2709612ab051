// Stand-in for the NGraphics package: the geometry value types the app draws with.
namespace NGraphics
{
    public struct Point
    {
        public static readonly Point Zero = new Point(0, 0);
        public static readonly Point OneY = new Point(0, 1);

        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Size
    {
        public double Width;
        public double Height;

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct Rect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        // Grows the rect by dx on the left and right and by dy on the top and bottom (negative shrinks it).
        public void Inflate(double dx, double dy)
        {
            X -= dx;
            Y -= dy;
            Width += 2 * dx;
            Height += 2 * dy;
        }

        public void Inflate(Size size)
        {
            Inflate(size.Width, size.Height);
        }
    }
}
