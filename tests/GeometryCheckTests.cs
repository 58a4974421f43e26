/*
 * Tests the geometry checks of VCTConvertGeodatabaseHelper: IsSelfCross; IsSimple, which may
 * replace the geometry it is given by ref; and CopyGeoMetry. Test polygons are built directly from
 * little-endian WKB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class GeometryCheckTests
    {
        /// <summary>A one-ring polygon from WKB, the ring closed on its first point.</summary>
        private static IGeometry Polygon(params double[] xy)
        {
            // The layout is a byte order flag of 1, type 3 (polygon), one ring, and a point count
            // that includes the closing point. For example, four pairs give 5 points.
            List<byte> wkb = new List<byte> { 1 };
            wkb.AddRange(BitConverter.GetBytes(3));
            wkb.AddRange(BitConverter.GetBytes(1));
            wkb.AddRange(BitConverter.GetBytes(xy.Length / 2 + 1));
            foreach (double v in xy.Concat(xy.Take(2)))
                wkb.AddRange(BitConverter.GetBytes(v));
            return Gdb.FromWkb(wkb.ToArray());
        }

        private static readonly VCTConvertGeodatabaseHelper Helper = new VCTConvertGeodatabaseHelper();

        [Fact]
        public void ABowTieCrossesItselfAndASquareDoesNot()
        {
            // The ring (0,0) (100,100) (100,0) (0,100) crosses itself. The same square traced in
            // either direction does not.
            Assert.True(Helper.IsSelfCross(Polygon(0, 0, 100, 100, 100, 0, 0, 100)));
            Assert.False(Helper.IsSelfCross(Polygon(0, 0, 0, 100, 100, 100, 100, 0)));
            Assert.False(Helper.IsSelfCross(Polygon(0, 0, 100, 0, 100, 100, 0, 100)));
        }

        [Fact]
        public void IsSimpleSimplifiesWhatCanBeSimplified()
        {
            IGeometry bowTie = Polygon(0, 0, 100, 100, 100, 0, 0, 100);
            // Returns true and replaces the bow tie with its simplified form: two triangles of
            // 2500 each, 5000 in all.
            Assert.True(Helper.IsSimple(ref bowTie));
            Assert.Equal(5000.0, ((IArea)bowTie).Area);
            Assert.False(Helper.IsSelfCross(bowTie));

            // Three collinear points return false, but the reference is still replaced by a new
            // geometry that is not empty.
            IGeometry collapsed = Polygon(0, 0, 50, 0, 100, 0);
            IGeometry before = collapsed;
            Assert.False(Helper.IsSimple(ref collapsed));
            Assert.NotSame(before, collapsed);
            Assert.False(collapsed.IsEmpty);

            // A WKB point at (1,2), an empty polygon and null all return false.
            IGeometry point = Gdb.FromWkb(new byte[] { 1, 1, 0, 0, 0 }.Concat(BitConverter.GetBytes(1.0)).Concat(BitConverter.GetBytes(2.0)).ToArray());
            Assert.False(Helper.IsSimple(ref point));
            IGeometry empty = new PolygonClass();
            Assert.False(Helper.IsSimple(ref empty));
            IGeometry none = null;
            Assert.False(Helper.IsSimple(ref none));
        }

        [Fact]
        public void ACopyIsLeftAloneByChangesToTheOriginal()
        {
            IGeometry original = Polygon(0, 0, 0, 100, 100, 100, 100, 0);
            IGeometry copy = Helper.CopyGeoMetry(original);
            ((IPolygon)original).ReverseOrientation();
            Assert.Equal(-10000.0, ((IArea)original).Area);
            Assert.Equal(10000.0, ((IArea)copy).Area);
        }
    }
}
