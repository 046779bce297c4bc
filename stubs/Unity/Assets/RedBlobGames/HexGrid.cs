// Stand-in for the com.redblobgames hex-grid script the sector map uses: cube/axial hexes, pixel layout for
// flat- and pointy-topped hexes, rounding, and odd/even offset coordinates, written from the hex geometry.
using System;

namespace com.redblobgames
{
    public struct Point
    {
        public readonly double x;
        public readonly double y;
        public Point(double x, double y) { this.x = x; this.y = y; }
    }

    /// <summary>A hex in cube coordinates; q + r + s is always 0.</summary>
    public struct Hex
    {
        public readonly int q;
        public readonly int r;
        public readonly int s;

        public Hex(int q, int r, int s)
        {
            if (q + r + s != 0) throw new ArgumentException("q + r + s must be 0");
            this.q = q; this.r = r; this.s = s;
        }
    }

    public struct FractionalHex
    {
        public readonly double q;
        public readonly double r;
        public readonly double s;

        public FractionalHex(double q, double r, double s) { this.q = q; this.r = r; this.s = s; }

        /// <summary>The hex holding this point: each coordinate is rounded, then the one that moved most is
        /// recomputed from the other two so that q + r + s stays 0.</summary>
        public static Hex HexRound(FractionalHex h)
        {
            int q = (int)Math.Round(h.q), r = (int)Math.Round(h.r), s = (int)Math.Round(h.s);
            double dq = Math.Abs(q - h.q), dr = Math.Abs(r - h.r), ds = Math.Abs(s - h.s);
            if (dq > dr && dq > ds) q = -r - s;
            else if (dr > ds) r = -q - s;
            else s = -q - r;
            return new Hex(q, r, s);
        }
    }

    /// <summary>Axial (q, r) -> unit pixel matrix f0..f3 and its inverse b0..b3.</summary>
    public struct Orientation
    {
        public readonly double f0, f1, f2, f3;
        public readonly double b0, b1, b2, b3;

        public Orientation(double f0, double f1, double f2, double f3, double b0, double b1, double b2, double b3)
        {
            this.f0 = f0; this.f1 = f1; this.f2 = f2; this.f3 = f3;
            this.b0 = b0; this.b1 = b1; this.b2 = b2; this.b3 = b3;
        }
    }

    /// <summary>size: centre-to-corner radius in x and y; origin: pixel centre of hex (0,0,0).</summary>
    public struct Layout
    {
        static readonly double Sqrt3 = Math.Sqrt(3.0);

        // Pointy top: neighbours along q are sqrt(3) apart horizontally; rows are 3/2 apart.
        public static readonly Orientation pointy = new Orientation(
            Sqrt3, Sqrt3 / 2.0, 0.0, 3.0 / 2.0,
            Sqrt3 / 3.0, -1.0 / 3.0, 0.0, 2.0 / 3.0);

        // Flat top: columns are 3/2 apart horizontally; each column step also shifts sqrt(3)/2 down.
        public static readonly Orientation flat = new Orientation(
            3.0 / 2.0, 0.0, Sqrt3 / 2.0, Sqrt3,
            2.0 / 3.0, 0.0, -1.0 / 3.0, Sqrt3 / 3.0);

        public readonly Orientation orientation;
        public readonly Point size;
        public readonly Point origin;

        public Layout(Orientation orientation, Point size, Point origin)
        {
            this.orientation = orientation; this.size = size; this.origin = origin;
        }

        public static Point HexToPixel(Layout layout, Hex h)
        {
            Orientation m = layout.orientation;
            double x = (m.f0 * h.q + m.f1 * h.r) * layout.size.x;
            double y = (m.f2 * h.q + m.f3 * h.r) * layout.size.y;
            return new Point(x + layout.origin.x, y + layout.origin.y);
        }

        public static FractionalHex PixelToHex(Layout layout, Point p)
        {
            Orientation m = layout.orientation;
            double px = (p.x - layout.origin.x) / layout.size.x;
            double py = (p.y - layout.origin.y) / layout.size.y;
            double q = m.b0 * px + m.b1 * py;
            double r = m.b2 * px + m.b3 * py;
            return new FractionalHex(q, r, -q - r);
        }
    }

    /// <summary>Column/row coordinates where every other column (q) or row (r) is shifted by half a hex.
    /// EVEN: the even ones are shifted; ODD: the odd ones.</summary>
    public struct OffsetCoord
    {
        public const int EVEN = 1;
        public const int ODD = -1;

        public readonly int col;
        public readonly int row;

        public OffsetCoord(int col, int row) { this.col = col; this.row = row; }

        public static OffsetCoord QoffsetFromCube(int offset, Hex h)
        {
            CheckOffset(offset);
            return new OffsetCoord(h.q, h.r + (h.q + offset * (h.q & 1)) / 2);
        }

        public static Hex QoffsetToCube(int offset, OffsetCoord h)
        {
            CheckOffset(offset);
            int q = h.col;
            int r = h.row - (h.col + offset * (h.col & 1)) / 2;
            return new Hex(q, r, -q - r);
        }

        public static OffsetCoord RoffsetFromCube(int offset, Hex h)
        {
            CheckOffset(offset);
            return new OffsetCoord(h.q + (h.r + offset * (h.r & 1)) / 2, h.r);
        }

        public static Hex RoffsetToCube(int offset, OffsetCoord h)
        {
            CheckOffset(offset);
            int q = h.col - (h.row + offset * (h.row & 1)) / 2;
            int r = h.row;
            return new Hex(q, r, -q - r);
        }

        static void CheckOffset(int offset)
        {
            if (offset != EVEN && offset != ODD) throw new ArgumentException("offset must be EVEN (+1) or ODD (-1)");
        }
    }
}
