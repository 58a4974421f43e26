/*
 * Checks WKBConvertor.FromWKB on hand-built well-known binary. The nested Wkb builder writes the
 * byte-order flag, type code, counts and coordinates in the chosen order. It can also splice in
 * other builders, so nested members may even use the opposite order. Results are read through the
 * WKBGeometry member matching the type, and one test marshals raw bytes straight into
 * WKBLineString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class WkbConvertorTests
    {
        /// <summary>Builds WKB in either byte order from a header and a list of counts and coordinates.</summary>
        private class Wkb
        {
            private readonly List<byte> bytes = new List<byte>();
            private readonly bool bigEndian;

            public Wkb(bool bigEndian) { this.bigEndian = bigEndian; }

            private Wkb Add(byte[] value)
            {
                // BitConverter gives bytes in the machine's order, so they are reversed only when
                // that differs from the requested order, as for big-endian on a little-endian
                // machine.
                if (bigEndian == BitConverter.IsLittleEndian)
                    Array.Reverse(value);
                bytes.AddRange(value);
                return this;
            }

            /// <summary>
            /// Per the WKB standard, the first byte flags the order, 0 for big-endian and 1 for
            /// little-endian, and is followed by the four-byte type code.
            /// </summary>
            public Wkb Head(uint type) { bytes.Add(bigEndian ? (byte)0 : (byte)1); return Add(BitConverter.GetBytes(type)); }
            public Wkb Count(uint n) { return Add(BitConverter.GetBytes(n)); }
            public Wkb Xy(double x, double y) { return Add(BitConverter.GetBytes(x)).Add(BitConverter.GetBytes(y)); }
            /// <summary>
            /// The other builder's bytes are copied unchanged, keeping its own flag and byte order.
            /// </summary>
            public Wkb Then(Wkb other) { bytes.AddRange(other.bytes); return this; }
            public byte[] Bytes { get { return bytes.ToArray(); } }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DecodesEachTypeInBothByteOrders(bool bigEndian)
        {
            WKBGeometry point = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(1).Xy(1.123456789, -2).Bytes);
            // 1.123456789 comes back as 1.12345679, so decoding rounds coordinates to eight
            // decimals.
            Assert.Equal(1.12345679, point.Point.point.x);
            Assert.Equal(-2, point.Point.point.y);

            WKBGeometry line = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(2).Count(2).Xy(0, 0).Xy(3, 4).Bytes);
            Assert.Equal(new[] { 0.0, 3.0 }, line.LineString.points.Select(p => p.x));

            // Type 3 is a polygon; here it has two rings of four points each, and
            // rings[1].points[2] is (2, 1).
            Wkb polygonWkb = new Wkb(bigEndian).Head(3).Count(2).Count(4).Xy(0, 0).Xy(0, 9).Xy(9, 0).Xy(0, 0).Count(4).Xy(1, 1).Xy(1, 2).Xy(2, 1).Xy(1, 1);
            WKBGeometry polygon = WKBConvertor.FromWKB(polygonWkb.Bytes);
            Assert.Equal(2u, polygon.Polygon.numRings);
            Assert.Equal(2, polygon.Polygon.rings[1].points[2].x);

            // The second member point uses the opposite byte order, so each member's own flag must
            // be honoured.
            WKBGeometry multiPoint = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(4).Count(2).Then(new Wkb(bigEndian).Head(1).Xy(5, 6)).Then(new Wkb(!bigEndian).Head(1).Xy(7, 8)).Bytes);
            Assert.Equal(new[] { 5.0, 7.0 }, multiPoint.MPoint.wkbPoints.Select(p => p.point.x));

            WKBGeometry multiLine = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(5).Count(1).Then(new Wkb(bigEndian).Head(2).Count(2).Xy(0, 0).Xy(1, 1)).Bytes);
            Assert.Equal(2u, multiLine.MLineString.wkbLineStrings[0].numPoints);

            WKBGeometry multiPolygon = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(6).Count(1).Then(polygonWkb).Bytes);
            Assert.Equal(4u, multiPolygon.MPolygon.wkbPolygons[0].rings[0].numPoints);

            // The collection mixes a point with a whole polygon, decoded into a member of its own
            // kind.
            WKBGeometry collection = WKBConvertor.FromWKB(new Wkb(bigEndian).Head(7).Count(2).Then(new Wkb(bigEndian).Head(1).Xy(5, 6)).Then(polygonWkb).Bytes);
            Assert.Equal(5, collection.Collection.wkbGeometries[0].Point.point.x);
            Assert.Equal(2u, collection.Collection.wkbGeometries[1].Polygon.numRings);
        }

        [Fact]
        public void ARecordMarshalsIntoItsStruct()
        {
            // Pinning keeps the array's address fixed while PtrToStructure reads from it, and Free
            // in finally releases the handle even when an assertion fails.
            GCHandle handle = GCHandle.Alloc(new Wkb(false).Head(2).Count(1).Xy(3, 4).Bytes, GCHandleType.Pinned);
            try
            {
                // The bytes are read as they are, so this passes only if the struct's fields line
                // up with the little-endian WKB layout.
                WKBLineString line = Marshal.PtrToStructure<WKBLineString>(handle.AddrOfPinnedObject());
                Assert.Equal(WKBGeometryType.wkbLineString, line.wkbType);
                Assert.Equal(1u, line.numPoints);
                Assert.Equal(4, line.points[0].y);
            }
            finally
            {
                handle.Free();
            }
        }

        [Fact]
        public void CountLargerThanTheDataThrows()
        {
            // Counts claiming more data than the buffer holds throw ArgumentException; the second
            // case, a count of uint.MaxValue, has no data at all after it.
            Assert.Throws<ArgumentException>(() => WKBConvertor.FromWKB(new Wkb(false).Head(2).Count(1000).Xy(0, 0).Bytes));
            Assert.Throws<ArgumentException>(() => WKBConvertor.FromWKB(new Wkb(true).Head(3).Count(uint.MaxValue).Bytes));
        }

        [Fact]
        public void UnknownTypeSetsOnlyTheObject()
        {
            // Unknown type 99 is recorded only as wkbNone in wkbObject, and no typed member is
            // filled, so LineString.points stays null.
            WKBGeometry unknown = WKBConvertor.FromWKB(new Wkb(false).Head(99).Bytes);
            Assert.Equal(WKBGeometryType.wkbNone, unknown.wkbObject.wkbType);
            Assert.Null(unknown.LineString.points);
        }
    }
}
