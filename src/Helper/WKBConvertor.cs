/*
 * Decodes OGC well-known binary geometry into the WKB structures. FromWKB starts at offset 0 and
 * hands off to CreateWKBGeometry, which peeks at the byte order and type and dispatches to a
 * type-specific reader. Each reader consumes its own header and payload and advances the shared
 * ref position, so multi-geometries and collections are read by calling the single-type readers in
 * sequence. Element counts are checked against the remaining bytes before arrays are allocated,
 * and coordinates are rounded to 8 decimal places.
 */
using System;

namespace TALDAVEL.Framework.VCT.Helper
{
    public class WKBConvertor
    {
        /// <summary>
        /// A single private instance backs the static entry point. The parsing methods keep no
        /// fields; the only moving state is the position passed by ref.
        /// </summary>
        private static readonly WKBConvertor _cv = new WKBConvertor();

        private WKBConvertor() { }

        /// <summary>
        /// Only the first geometry is decoded, and any bytes after it are ignored. Input that ends
        /// early throws from array indexing or BitConverter.
        /// </summary>
        public static WKBGeometry FromWKB(byte[] wkb)
        {
            int pos = 0;
            return _cv.CreateWKBGeometry(wkb, ref pos);
        }

        private double ParseDouble(byte[] wkb, int pos, WKBByteOrder byteOrder)
        {
            // XDR data is big-endian, so its 8 bytes are copied in reverse order before
            // BitConverter reads them; NDR data is read in place.
            if (byteOrder == WKBByteOrder.wkbXDR)
            {
                byte[] temp = new byte[8];

                for (int i = 0; i < 8; i++)
                    temp[i] = wkb[pos + 7 - i];

                // Rounding to 8 decimals turns 0.123456789 into 0.12345679, so coordinates
                // differing only beyond that digit come out equal.
                return Math.Round(BitConverter.ToDouble(temp, 0),8);
            }
            else
                return Math.Round(BitConverter.ToDouble(wkb, pos),8);
        }

        private UInt32 ParseUInt32(byte[] wkb, int pos, WKBByteOrder byteOrder)
        {
            if (byteOrder == WKBByteOrder.wkbXDR)
            {
                byte[] temp = new byte[4];

                for (int i = 0; i < 4; i++)
                    temp[i] = wkb[pos + 3 - i];

                return BitConverter.ToUInt32(temp, 0);
            }
            else
                return BitConverter.ToUInt32(wkb, pos);
        }

        private static void CheckCount(byte[] wkb, int pos, UInt32 count, int minElementSize)
        {
            // Each element needs at least minElementSize bytes, so count times that size may not
            // exceed the bytes left after pos. The product is computed in long so a count near 4
            // billion cannot overflow. For example, 10 points need 160 bytes, so with 100 bytes
            // left it throws before allocating.
            if ((long)count * minElementSize > (long)wkb.Length - pos)
                throw new ArgumentException("WKB element count exceeds the available data length.", "wkb");
        }

        #region WKB Geometry Converter

        private WKBGeometry CreateWKBGeometry(byte[] wkb, ref int pos)
        {
            WKBGeometry geom = new WKBGeometry();

            // Byte order and type are read without moving pos. The chosen reader parses the same
            // header again and advances pos past it.
            WKBByteOrder bo = (WKBByteOrder)wkb[pos];
            WKBGeometryType gtype = (WKBGeometryType)ParseUInt32(wkb, pos + 1, bo);

            switch (gtype)
            {
                case WKBGeometryType.wkbPoint:
                    geom.Point = CreateWKBPoint(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbLineString:
                    geom.LineString = CreateWKBLineString(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbPolygon:
                    geom.Polygon = CreateWKBPolygon(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbMultiPoint:
                    geom.MPoint = CreateWKBMultiPoint(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbMultiLineString:
                    geom.MLineString = CreateWKBMultiLineString(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbMultiPolygon:
                    geom.MPolygon = CreateWKBMultiPolygon(wkb, ref pos);
                    break;
                case WKBGeometryType.wkbGeometryCollection:
                    geom.Collection = CreateWKBGeometryCollection(wkb, ref pos);
                    break;
                default:
                    // For an unknown type, every geometry property keeps its default and pos does
                    // not move. The byte order here is taken from the first byte of the whole
                    // array.
                    geom.wkbObject.byteOrder = (WKBByteOrder)wkb[0];
                    geom.wkbObject.wkbType = WKBGeometryType.wkbNone;
                    break;
            }
            return geom;
        }

        /// <summary>
        /// A point record is 21 bytes: 1 order byte, 4 type bytes, then x and y as 8-byte doubles.
        /// </summary>
        private WKBPoint CreateWKBPoint(byte[] wkb, ref int pos)
        {
            WKBPoint p = new WKBPoint();

            p.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;

            p.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, p.byteOrder);
            pos += 4;

            p.point.x = ParseDouble(wkb, pos, p.byteOrder);
            pos += 8;

            p.point.y = ParseDouble(wkb, pos, p.byteOrder);
            pos += 8;

            return p;
        }

        private WKBLineString CreateWKBLineString(byte[] wkb, ref int pos)
        {
            WKBLineString ls = new WKBLineString();

            ls.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            ls.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, ls.byteOrder);
            pos += 4;

            ls.numPoints = ParseUInt32(wkb, pos, ls.byteOrder);
            pos += 4;

            // 16 bytes per point, for two doubles.
            CheckCount(wkb, pos, ls.numPoints, 16);
            ls.points = new Point2D[ls.numPoints];
            for (int i = 0; i < ls.numPoints; i++)
            {
                ls.points[i].x = ParseDouble(wkb, pos, ls.byteOrder);
                pos += 8;
                ls.points[i].y = ParseDouble(wkb, pos, ls.byteOrder);
                pos += 8;
            }

            return ls;
        }

        private WKBPolygon CreateWKBPolygon(byte[] wkb, ref int pos)
        {
            WKBPolygon poly = new WKBPolygon();

            poly.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            poly.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, poly.byteOrder);
            pos += 4;

            poly.numRings = ParseUInt32(wkb, pos, poly.byteOrder);
            pos += 4;

            // 4 bytes is the smallest ring: just its point count. Rings have no header of their
            // own and use the polygon's byte order.
            CheckCount(wkb, pos, poly.numRings, 4);
            poly.rings = new LinearRing[poly.numRings];
            for (int i = 0; i < poly.rings.Length; i++)
            {
                LinearRing lr = poly.rings[i];

                lr.numPoints = ParseUInt32(wkb, pos, poly.byteOrder);
                pos += 4;

                CheckCount(wkb, pos, lr.numPoints, 16);
                lr.points = new Point2D[lr.numPoints];
                for (int j = 0; j < lr.numPoints; j++)
                {
                    lr.points[j].x = ParseDouble(wkb, pos, poly.byteOrder);
                    pos += 8;
                    lr.points[j].y = ParseDouble(wkb, pos, poly.byteOrder);
                    pos += 8;
                }
                // The filled ring is written back into the array slot it was read from.
                poly.rings[i] = lr;
            }
            return poly;
        }

        private WKBMultiPoint CreateWKBMultiPoint(byte[] wkb, ref int pos)
        {
            WKBMultiPoint mp = new WKBMultiPoint();

            mp.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            mp.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, mp.byteOrder);
            pos += 4;

            mp.num_wkbPoints = ParseUInt32(wkb, pos, mp.byteOrder);
            pos += 4;

            // 21 is the size of a full point record, since each member point carries its own order
            // and type header.
            CheckCount(wkb, pos, mp.num_wkbPoints, 21);
            mp.wkbPoints = new WKBPoint[mp.num_wkbPoints];
            for (int i = 0; i < mp.num_wkbPoints; i++)
                mp.wkbPoints[i] = CreateWKBPoint(wkb, ref pos);

            return mp;
        }

        private WKBMultiLineString CreateWKBMultiLineString(byte[] wkb, ref int pos)
        {
            WKBMultiLineString ml = new WKBMultiLineString();

            ml.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            ml.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, ml.byteOrder);
            pos += 4;

            ml.num_wkbLineStrings = ParseUInt32(wkb, pos, ml.byteOrder);
            pos += 4;

            // 9 bytes (1 order + 4 type + 4 count) is the smallest possible line string or
            // polygon; the same bound is used for multipolygons.
            CheckCount(wkb, pos, ml.num_wkbLineStrings, 9);
            ml.wkbLineStrings = new WKBLineString[ml.num_wkbLineStrings];
            for (int i = 0; i < ml.num_wkbLineStrings; i++)
                ml.wkbLineStrings[i] = CreateWKBLineString(wkb, ref pos);

            return ml;
        }

        private WKBMultiPolygon CreateWKBMultiPolygon(byte[] wkb, ref int pos)
        {
            WKBMultiPolygon mp = new WKBMultiPolygon();

            mp.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            mp.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, mp.byteOrder);
            pos += 4;

            mp.num_wkbPolygons = ParseUInt32(wkb, pos, mp.byteOrder);
            pos += 4;

            CheckCount(wkb, pos, mp.num_wkbPolygons, 9);
            mp.wkbPolygons = new WKBPolygon[mp.num_wkbPolygons];
            for (int i = 0; i < mp.num_wkbPolygons; i++)
                mp.wkbPolygons[i] = CreateWKBPolygon(wkb, ref pos);

            return mp;
        }

        private WKBGeometryCollection CreateWKBGeometryCollection(byte[] wkb, ref int pos)
        {
            WKBGeometryCollection gc = new WKBGeometryCollection();

            gc.byteOrder = (WKBByteOrder)wkb[pos];
            pos += 1;
            gc.wkbType = (WKBGeometryType)ParseUInt32(wkb, pos, gc.byteOrder);
            pos += 4;

            gc.num_wkbGeometries = ParseUInt32(wkb, pos, gc.byteOrder);
            pos += 4;

            // 5 bytes (order plus type) is the smallest member header. Members go back through
            // CreateWKBGeometry, so collections may nest.
            CheckCount(wkb, pos, gc.num_wkbGeometries, 5);
            gc.wkbGeometries = new WKBGeometry[gc.num_wkbGeometries];
            for (int i = 0; i < gc.num_wkbGeometries; i++)
                gc.wkbGeometries[i] = CreateWKBGeometry(wkb, ref pos);

            return gc;
        }
        #endregion
    }

    public struct Point2D
    {
        public double x;
        public double y;

        /// <summary>
        /// Two points are equal when both coordinates differ by less than 0.0001, so (1.00005, 2)
        /// matches (1, 2). Because of the tolerance, the relation is not transitive.
        /// </summary>
        public bool Equals(Point2D other)
        {
            return Math.Abs(other.x - this.x) < 0.0001 && Math.Abs(other.y - this.y) < 0.0001;
        }
    }
}
