/*
 * Tests that turn polygons into boundary lines which record the polygon on each side.
 * FeatureToLine writes DLTB boundaries into a new file geodatabase, and a polygon that crosses
 * itself is repaired before the lines are built. FeatureToLineByDLTBAndZD2 intersects ZD parcels
 * with DLTB patches, then writes both the pieces and their lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class FeatureToLineTests
    {
        private static IFeatureWorkspace NewFileGdb()
        {
            // Creates out.gdb in a fresh folder and opens it through its IName.
            return (IFeatureWorkspace)((IName)new FileGDBWorkspaceFactoryClass().Create(TestData.NewFolder(), "out.gdb", null, 0)).Open();
        }

        private static int Fid(IFeature line, string side)
        {
            // LEFT_FID and RIGHT_FID hold a polygon's feature id, or -1 where no polygon lies on
            // that side.
            return (int)Gdb.Value(line, side);
        }

        [Fact]
        public void LinesKnowThePolygonOnEachSide()
        {
            IFeatureWorkspace output = NewFileGdb();
            Assert.True(new MDBToVCTHelper().FeatureToLine(Gdb.Open(Gdb.Import(TestData.Vct())).OpenFeatureClass("DLTB"), output, "DLTB_JX"));

            List<IFeature> lines = Gdb.Features(output, "DLTB_JX");
            Assert.Equal(5, lines.Count);
            // Exactly one line has polygons on both sides. Its direction decides which one is on
            // the left: when it runs downward, polygon 2 is on the left.
            IFeature shared = lines.Single(l => Fid(l, "LEFT_FID") > 0 && Fid(l, "RIGHT_FID") > 0);
            WKBGeometry run = Gdb.Wkb(shared.Shape);
            bool down = run.LineString.points[0].y > run.LineString.points[1].y;
            Assert.Equal(down ? 2 : 1, Fid(shared, "LEFT_FID"));
            Assert.Equal(down ? 1 : 2, Fid(shared, "RIGHT_FID"));
            Assert.Equal(100.0, Gdb.Value(shared, "Shape_Length"));

            List<IFeature> edges = lines.Where(l => Fid(l, "LEFT_FID") == -1 || Fid(l, "RIGHT_FID") == -1).ToList();
            // Adding both sides plus one gives the single adjacent id; for example, 3 and -1 give
            // 3. Polygon 3 contributes two such outer lines.
            Assert.Equal(new[] { 1, 2, 3, 3 }, edges.Select(l => Fid(l, "LEFT_FID") + Fid(l, "RIGHT_FID") + 1).OrderBy(x => x));
        }

        [Fact]
        public void AnInvalidPolygonIsRepairedAndTriedAgain()
        {
            // Swaps two vertices of the third polygon's ring so that it crosses itself, and drops
            // ",0,14" so only arc 13 remains.
            string vct = TestData.Vct(text => text
                .Replace("39500300,4000000\n39500500,4000000\n39500500,4000200\n39500300,4000200", "39500300,4000000\n39500500,4000200\n39500500,4000000\n39500300,4000200")
                .Replace("13,0,14", "13"));
            IFeatureWorkspace input = Gdb.Open(Gdb.Import(vct));
            IFeatureWorkspace output = NewFileGdb();
            Assert.True(new MDBToVCTHelper().FeatureToLine(input.OpenFeatureClass("DLTB"), output, "DLTB_JX"));

            // Reads the input class again after the call: the repaired shape, area 20000, has been
            // written back into the source.
            IGeometry repaired = Gdb.Features(input, "DLTB")[2].Shape;
            Assert.Equal(20000.0, ((IArea)repaired).Area);
            Assert.Contains(Gdb.Features(output, "DLTB_JX"), l => Fid(l, "LEFT_FID") == 3 || Fid(l, "RIGHT_FID") == 3);
        }

        [Fact]
        public void UnionsParcelsAndLandPatchesIntoPiecesAndLines()
        {
            // Adds a ZD class with code 6001000000, a ZD table with BSM and ZDDM, polygon 16 built
            // from arcs 11 and 12, and its row ZD001.
            string vct = TestData.Vct(text => text
                .Replace("FeatureCodeEnd", "6001000000,宗地,Polygon,ZD\nFeatureCodeEnd")
                .Replace("TableStructureEnd", "ZD,2\nBSM,Int,10\nZDDM,Char,19\n0\nTableStructureEnd")
                .Replace("PolygonEnd", "16\n6001000000\nunknown\n100\n39500100,4000050\n21\n2\n11,12\n0\nPolygonEnd")
                .Replace("AttributeEnd", "ZD\n16,16,ZD001\nTableEnd\nAttributeEnd"));
            IFeatureWorkspace output = NewFileGdb();
            Assert.True(new MDBToVCTHelper().FeatureToLineByDLTBAndZD2(Gdb.Open(Gdb.Import(vct)), output, "ZDDLTB_JX"));

            List<IFeature> pieces = Gdb.Features(output, "ZDDLTB");
            // Each piece carries FID_ZD (-1 outside every parcel), FID_DLTB, and attributes from
            // both classes. Ordinal sorting makes the expected order fixed.
            Assert.Equal(new[] { "-1,3,,城市", "1,1,ZD001,水田", "1,2,ZD001,有林地" },
                pieces.Select(p => string.Join(",", Gdb.Value(p, "FID_ZD"), Gdb.Value(p, "FID_DLTB"), Gdb.Value(p, "ZDDM"), Gdb.Value(p, "DLMC"))).OrderBy(x => x, System.StringComparer.Ordinal));
            Assert.Equal(new[] { 10000.0, 10000, 30000 }, pieces.Select(p => ((IArea)p.Shape).Area).OrderBy(a => a));
            Assert.Equal(5, Gdb.Features(output, "ZDDLTB_JX").Count);
        }
    }
}
