// Stand-in for the NGraphics package: colours, brushes and the canvas a drawing function paints on.
namespace NGraphics
{
    public struct Color
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public Color(double r, double g, double b, double a = 1.0)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color WithAlpha(double a)
        {
            return new Color(R, G, B, a);
        }
    }

    public static class Colors
    {
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Gray = new Color(0.5, 0.5, 0.5);
    }

    public abstract class Brush
    {
    }

    // A gradient from Start to End (relative points) through the three colours.
    public class LinearGradientBrush : Brush
    {
        public Point Start { get; }
        public Point End { get; }
        public Color[] GradientColors { get; }

        public LinearGradientBrush(Point start, Point end, Color startColor, Color midColor, Color endColor)
        {
            Start = start;
            End = end;
            GradientColors = new[] { startColor, midColor, endColor };
        }
    }

    public interface ICanvas
    {
        void FillRectangle(Rect frame, Color color);
        void FillRectangle(Rect frame, Brush brush);
        void FillEllipse(Rect frame, Color color);
    }
}
