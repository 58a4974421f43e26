/*
 * Runs the VCT importer end to end and checks what lands in the geodatabase. Each test writes its
 * own copy of the sample VCT through TestData, sometimes edited by plain text replacement. It then
 * calls Gdb.Import with target 0 for a personal geodatabase, 1 for a file geodatabase or 2 for an
 * enterprise connection. Finally it reopens the result and reads features and rows back. For the
 * enterprise cases, SdeConnection first creates a file geodatabase carrying the VCT's schema and
 * points the connection's DATABASE at it.
 */
using System;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class ImportTests
    {
        /// <summary>The test VCT with a VARBIN column on JZKZD naming an existing file.</summary>
        internal static string VctWithVarbin(out string attached)
        {
            // The file gets known content so that the copy made by the import can be checked by
            // its text.
            string file = Path.Combine(TestData.NewFolder(), "附件.txt");
            File.WriteAllText(file, "attached");
            attached = file;
            // The edits raise JZKZD's column count from 3 to 4 and add a Varbin column FJ after
            // KZDMC. They also append an FJ value to both records, the file's path for J1 and an
            // empty value for J2, so each record has as many fields as the structure declares.
            return TestData.Vct(text => text
                .Replace("JZKZD,3", "JZKZD,4").Replace("KZDMC,Char,50", "KZDMC,Char,50\r\nFJ,Varbin")
                .Replace("1,1,1000110408,J1", "1,1,1000110408,J1," + file).Replace("1000110408,J2", "1000110408,J2,"));
        }

        [Fact]
        public void ImportsEveryRecordIntoAPersonalGeodatabase()
        {
            string attached;
            string vct = VctWithVarbin(out attached);
            string root = TestData.NewFolder();
            // Target 0 writes a personal geodatabase named after the VCT file into root.
            string mdb = Gdb.Import(vct, 0, root);
            Assert.Equal(Path.Combine(root, "sample.mdb"), mdb);
            IFeatureWorkspace workspace = Gdb.OpenCopy(mdb);

            // Every layer must sit in the same feature dataset, TDBZSJJ.
            foreach (string name in new[] { "JZKZD", "XZQJX", "DLTB", "ZJ" })
                Assert.Equal("TDBZSJJ", workspace.OpenFeatureClass(name).FeatureDataset.Name);

            IFeature point = Gdb.Features(workspace, "JZKZD")[0];
            Assert.Equal(39500010.5, ((IPoint)point.Shape).X);
            Assert.Equal(4000020.25, ((IPoint)point.Shape).Y);
            Assert.Equal(1, Gdb.Value(point, "BSM"));
            // The Varbin file is copied into a per-table folder under root, and FJ holds the
            // copied path rather than the source path.
            string copied = Path.Combine(root, "外挂文件", "JZKZD", "附件.txt");
            Assert.Equal(copied, Gdb.Value(point, "FJ"));
            Assert.Equal("attached", File.ReadAllText(copied));

            WKBGeometry line = Gdb.Wkb(Gdb.Features(workspace, "XZQJX")[0].Shape);
            Assert.Equal(new[] { 39500000.0, 39500250, 39500500 }, line.LineString.points.Select(p => p.x));
            Assert.Equal(new[] { 4000150.0, 4000160, 4000150 }, line.LineString.points.Select(p => p.y));

            var polygons = Gdb.Features(workspace, "DLTB");
            // Areas alone cannot tell a holed polygon apart, so the WKB ring count confirms that
            // the third polygon reads back with two rings.
            Assert.Equal(new[] { 10000.0, 10000, 30000 }, polygons.Select(f => ((IArea)f.Shape).Area));
            Assert.Equal(new uint[] { 1, 1, 2 }, polygons.Select(f => Gdb.Wkb(f.Shape).Polygon.numRings));
            Assert.Equal("水田", Gdb.Value(polygons[0], "DLMC"));
            Assert.Equal("这是备注", Gdb.Value(polygons[0], "BZ"));
            Assert.Equal(new DateTime(2026, 12, 1), Gdb.Value(polygons[0], "GXRQ"));
            // An empty date field becomes DBNull rather than a default date.
            Assert.Equal(DBNull.Value, Gdb.Value(polygons[2], "GXRQ"));
            Assert.Equal(30000.0, Gdb.Value(polygons[2], "TBMJ"));

            IFeature annotation = Gdb.Features(workspace, "ZJ")[0];
            ITextElement text = (ITextElement)((IAnnotationFeature)annotation).Annotation;
            Assert.Equal("水田", text.Text);
            // The VCT gives the angle in radians and the symbol holds degrees, so 0.5 becomes
            // about 28.648, compared to nine places.
            Assert.Equal(0.5 * 180 / Math.PI, text.Symbol.Angle, 9);
            Assert.Equal(3.5, text.Symbol.Size);
            IPoint anchor = (IPoint)((IElement)text).Geometry;
            Assert.Equal(39500050, anchor.X);
            Assert.Equal(4000050, anchor.Y);

            // QSDWDMB has no geometry and is read as a plain table.
            var rows = Gdb.Rows(workspace, "QSDWDMB");
            Assert.Equal(new[] { "东城区甲村", "东城区乙村" }, rows.Select(r => Gdb.Value(r, "QSDWMC")));
        }

        [Fact]
        public void AnExistingPersonalGeodatabaseIsReplaced()
        {
            string attached;
            string vct = VctWithVarbin(out attached);
            string root = TestData.NewFolder();
            Gdb.Import(vct, 0, root);
            // A second import into the same root replaces the first database, so DLTB holds three
            // features, not six.
            string mdb = Gdb.Import(vct, 0, root);
            Assert.Equal(3, Gdb.Features(Gdb.OpenCopy(mdb), "DLTB").Count);
        }

        [Fact]
        public void ImportsIntoAFileGeodatabase()
        {
            string vct = TestData.Vct();
            string root = TestData.NewFolder();
            string gdb = Gdb.Import(vct, 1, root);
            Assert.Equal(Path.Combine(root, "sample.gdb"), gdb);
            Assert.True(Directory.Exists(gdb));
            Assert.Equal(2, Gdb.Features(Gdb.Open(gdb), "JZKZD").Count);

            // With the extra flag the import picks a fresh name of 32 hex digits instead of the
            // VCT's name.
            string fresh = Gdb.Import(vct, 1, root, true);
            Assert.Matches("^[0-9a-f]{32}\\.gdb$", Path.GetFileName(fresh));
            Assert.Equal(3, Gdb.Features(Gdb.Open(fresh), "DLTB").Count);
        }

        /// <summary>An SDE connection whose DATABASE names a geodatabase with the schema of the test VCT.</summary>
        private static string SdeConnection(string vct)
        {
            VCTConvertGeodatabaseHelper helper = new VCTConvertGeodatabaseHelper();
            VctVectorData data = new VCTFileConvertHelper().GetVctVectorData(vct, false);
            string folder = TestData.NewFolder();
            helper.CreateGeodatabaseFile(folder, "sde.gdb", data, helper.GetprjStr(data), 1);
            // The connection carries the geodatabase path after DATABASE=, and the tests cut it
            // back out to open the same database directly.
            return "SERVER=localhost;INSTANCE=sde:postgresql:localhost;DATABASE=" + Path.Combine(folder, "sde.gdb");
        }

        [Fact]
        public void ImportsIntoAnEnterpriseGeodatabaseInsideAnEditSession()
        {
            string vct = TestData.Vct();
            string connection = SdeConnection(vct);
            // For target 2 the import returns the connection string it was given.
            Assert.Equal(connection, Gdb.Import(vct, 2, connection));
            // 9 is the length of "DATABASE=", so Substring leaves just the path.
            IFeatureWorkspace workspace = Gdb.Open(connection.Substring(connection.IndexOf("DATABASE=") + 9));
            Assert.Equal(3, Gdb.Features(workspace, "DLTB").Count);
            Assert.Equal(2, Gdb.Rows(workspace, "QSDWDMB").Count);
        }

        [Fact]
        public void AFailedEnterpriseImportLeavesNoRecords()
        {
            // The X makes one DLTB attribute record fail to parse. No rows or features may survive
            // in any table checked, so the writes of the whole import must be undone together.
            string vct = TestData.Vct(text => text.Replace("6,6,2001010100,201", "6,X,2001010100,201"));
            string connection = SdeConnection(vct);
            Assert.IsType<FormatException>(Record.Exception(() => Gdb.Import(vct, 2, connection)));
            IFeatureWorkspace workspace = Gdb.Open(connection.Substring(connection.IndexOf("DATABASE=") + 9));
            Assert.Empty(Gdb.Rows(workspace, "QSDWDMB"));
            Assert.Empty(Gdb.Features(workspace, "JZKZD"));
        }

        [Fact]
        public void AFeatureWithoutAnAttributeRecordTakesNoneFromTheOneBefore()
        {
            // Renumbering attribute record 5 as 50 leaves the second polygon without a matching
            // record. Its attributes must stay null rather than carry over the first polygon's,
            // while its shape is still imported.
            string vct = TestData.Vct(text => text.Replace("5,5,2001010100,031", "50,5,2001010100,031"));
            var polygons = Gdb.Features(Gdb.OpenCopy(Gdb.Import(vct, 0)), "DLTB");
            Assert.Equal("水田", Gdb.Value(polygons[0], "DLMC"));
            Assert.Equal(DBNull.Value, Gdb.Value(polygons[1], "DLMC"));
            Assert.Equal(10000.0, ((IArea)polygons[1].Shape).Area);
        }

        [Fact]
        public void RootPathIsRequired()
        {
            // The message is matched exactly, so rewording it in the helper breaks this test.
            Exception error = Assert.ThrowsAny<Exception>(() => new VCTConvertGeodatabaseHelper().VCTConvertGeodatabse(TestData.Vct(), 0));
            Assert.Equal("数据库保存路径为空！", error.Message);
        }

        [Fact]
        public void APolygonOfFewerThanThreePointsGetsNoShape()
        {
            // This inserts a fourth polygon record, 15, holding a single coordinate before
            // PolygonEnd. It must still become a feature, only with a null shape.
            string vct = TestData.Vct(text => text.Replace("PolygonEnd", "15\r\n2001010100\r\nunknown\r\n100\r\n39500100,4000050\r\n21\r\n1\r\n10\r\n0\r\nPolygonEnd"));
            var polygons = Gdb.Features(Gdb.OpenCopy(Gdb.Import(vct, 0)), "DLTB");
            Assert.Equal(4, polygons.Count);
            Assert.Null(polygons[3].Shape);
        }
    }
}
