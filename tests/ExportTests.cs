/*
 * Tests that export a personal geodatabase to VCT text through MDBToVCTHelper. Each test imports a
 * VCT template into a new geodatabase, then exports it with a head whose region code is set and
 * whose DK is 3. It then reads the output by its Begin/End marker lines. Section cuts out the
 * lines between two markers, and Records splits a geometry section into records that each end at a
 * lone "0", so assertions can pick fields by their position within a record. Some tests import the
 * exported file again to check that areas, rings and attribute values survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Reads the head and structure from the template, sets XZQDM and DK, and writes into a
        /// fresh folder. MaxBSM is the starting identifier: with maxBsm 100, the round-trip test
        /// expects the smallest written identifier to be 100.
        /// </summary>
        private static string Export(string mdb, string template, string xzqdm = "110101001", string ffh = null, int maxBsm = 1)
        {
            VctVectorData data = new VCTFileConvertHelper().GetVctVectorData(template, true);
            data.VctHead.XZQDM = xzqdm;
            data.VctHead.DK = 3;
            MDBToVCTHelper helper = new MDBToVCTHelper();
            helper.RootPath = TestData.NewFolder();
            helper.MaxBSM = maxBsm;
            return helper.MDBToVCT(mdb, data, ffh);
        }

        /// <summary>The non-empty lines between two markers.</summary>
        private static List<string> Section(string[] lines, string begin, string end)
        {
            // Markers are matched as whole lines, and only their first occurrences count. For
            // example, lines [Begin, a, "", b, End] give [a, b].
            int from = Array.IndexOf(lines, begin), to = Array.IndexOf(lines, end);
            return lines.Skip(from + 1).Take(to - from - 1).Where(l => l.Length > 0).ToList();
        }

        /// <summary>Records of a geometry section, each from its BSM to its closing "0".</summary>
        private static List<List<string>> Records(List<string> section)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> current = new List<string>();
            foreach (string line in section)
            {
                // Only a line that is exactly "0" closes a record, so values such as "13,0,14"
                // stay inside it. Lines after the last "0" are not returned.
                if (line == "0")
                {
                    records.Add(current);
                    current = new List<string>();
                }
                else
                    current.Add(line);
            }
            return records;
        }

        [Fact]
        public void ExportsAPersonalGeodatabaseThatImportsBackTheSame()
        {
            // Puts an "&" into one DLMC value. The exported attribute line keeps "水田&旱地", and
            // importing it again yields "水田,旱地".
            string template = TestData.Vct(text => text.Replace("011,水田", "011,水田&旱地"));
            string vct = Export(Gdb.Import(template), template, maxBsm: 100);
            string[] lines = TestData.Lines(vct);

            VctHeadEntity head = new VCTFileConvertHelper().GetVctVectorData(vct, false).VctHead;
            Assert.Equal("CGCS2000,6378137.0,298.257222101", head.Spheroid);
            Assert.Equal("117,1,39500000,0,3,39", head.Parameters);
            Assert.Equal("高斯-克吕格投影", head.Projection);
            Assert.Equal("39500000,4000000", head.ExtentMin);
            Assert.Equal("39500500,4000200", head.ExtentMax);
            // The head date is the day of export, written as yyyyMMdd.
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), head.Date);

            List<List<string>> points = Records(Section(lines, "PointBegin", "PointEnd"));
            // The fifth line of each point record is its coordinate, written without trailing
            // zeros (10.5, 20.25).
            Assert.Equal(new[] { "39500010.5,4000020.25", "39500150,4000180" }, points.Select(p => p[4]));
            List<List<string>> lineRecords = Records(Section(lines, "LineBegin", "LineEnd"));
            // From the seventh line on, the first line record holds its vertex count, 3, followed
            // by the three vertices.
            Assert.Equal(new[] { "3", "39500000,4000150", "39500250,4000160", "39500500,4000150" }, lineRecords[0].Skip(6));
            Assert.Equal(5, lineRecords.Count(r => r[1] == "1099000000"));
            List<List<string>> polygons = Records(Section(lines, "PolygonBegin", "PolygonEnd"));
            Assert.Equal(3, polygons.Count);
            // The seventh line of a polygon record is the number of entries in its arc list. The
            // third polygon lists 3 entries, and one of them is the 0 that separates its two
            // rings. Wrapping the list in commas lets a 0 match at either end.
            Assert.Equal(new[] { "2", "2", "3" }, polygons.Select(p => p[6]));
            Assert.Contains(",0,", "," + polygons[2][7] + ",");
            List<List<string>> annotations = Records(Section(lines, "AnnotationBegin", "AnnotationEnd"));
            Assert.Equal("水田", annotations[0][4]);
            // The annotation angle is written in degrees: 0.5 radians times 180/π.
            Assert.Equal("39500050,4000050," + (0.5 * 180 / Math.PI), annotations[0][5]);

            List<string> attributes = Section(lines, "AttributeBegin", "AttributeEnd");
            // Table name lines are the attribute lines with no comma, apart from TableEnd. They
            // come in the order shown.
            Assert.Equal(new[] { "JZKZD", "XZQJX", "DLTB", "ZJ", "QSDWDMB" }, attributes.Where(l => !l.Contains(',') && l != "TableEnd"));
            string dltb = attributes[attributes.IndexOf("DLTB") + 1];
            Assert.Matches("^\\d+,4,2001010100,011,水田&旱地,10000,\\d+,20261201$", dltb);
            Assert.EndsWith(",110101001002000000,东城区乙村", attributes[attributes.IndexOf("QSDWDMB") + 2]);
            List<string> varchar = Section(lines, "VarcharBegin", "VarcharEnd");
            Assert.Equal(new[] { dltb.Split(',')[6], "这是备注", "," }, varchar);

            // Gathers every identifier: the first line of each geometry record, the first field of
            // each QSDWDMB row, and the varchar identifier. Skip(1) drops the table name and
            // SkipLast(1) drops TableEnd. All must be distinct, and the smallest must equal
            // MaxBSM.
            List<int> ids = lineRecords.Concat(points).Concat(polygons).Concat(annotations).Select(r => int.Parse(r[0]))
                .Concat(Section(lines, "QSDWDMB", "AttributeEnd").Skip(1).SkipLast(1).Select(l => int.Parse(l.Split(',')[0])))
                .Concat(new[] { int.Parse(varchar[0]) }).ToList();
            Assert.Equal(100, ids.Min());
            Assert.Equal(ids.Count, ids.Distinct().Count());

            // Re-imports from a copy, so the values are read from the written file.
            IFeatureWorkspace again = Gdb.OpenCopy(Gdb.Import(vct));
            List<IFeature> shapes = Gdb.Features(again, "DLTB");
            Assert.Equal(new[] { 10000.0, 10000, 30000 }, shapes.Select(f => ((IArea)f.Shape).Area));
            // The third polygon comes back with two rings, matching the 0 separator in its arc
            // list.
            Assert.Equal(new uint[] { 1, 1, 2 }, shapes.Select(f => Gdb.Wkb(f.Shape).Polygon.numRings));
            Assert.Equal("水田,旱地", Gdb.Value(shapes[0], "DLMC"));
            Assert.Equal("这是备注", Gdb.Value(shapes[0], "BZ"));
            Assert.Equal(2, Gdb.Features(again, "JZKZD").Count);
            Assert.Equal(2, Gdb.Rows(again, "QSDWDMB").Count);
        }

        /// <summary>
        /// The name is "2001G", the current year and a 12-digit code. A short XZQDM is padded on
        /// the right with zeros ("110101" becomes "110101000000"). When ffh is given, the code
        /// comes from it, whatever XZQDM is: the last two cases give the same name.
        /// </summary>
        [Theory]
        [InlineData("110101001001", null, "110101001001")]
        [InlineData("110101001", null, "110101001000")]
        [InlineData("110101", null, "110101000000")]
        [InlineData("110101", "1101010010012345", "110012345000")]
        [InlineData(null, "1101010010012345", "110012345000")]
        public void NamesTheFileFromTheRegionCode(string xzqdm, string ffh, string code)
        {
            string template = TestData.Vct();
            string vct = Export(Gdb.Import(template), template, xzqdm, ffh);
            Assert.Equal("2001G" + DateTime.Now.ToString("yyyy") + code + ".VCT", Path.GetFileName(vct));
        }

        [Fact]
        public void TheSameHelperExportsAgainIntoTheSameFolder()
        {
            string attached;
            string template = ImportTests.VctWithVarbin(out attached);
            string mdb = Gdb.Import(template);
            VctVectorData data = new VCTFileConvertHelper().GetVctVectorData(template, true);
            data.VctHead.XZQDM = "110101001";
            data.VctHead.DK = 3;
            MDBToVCTHelper helper = new MDBToVCTHelper();
            helper.RootPath = TestData.NewFolder();
            helper.MaxBSM = 1;
            // The first export's result is discarded. It only fills the folder before the same
            // helper exports again.
            helper.MDBToVCT(mdb, data);

            string[] lines = TestData.Lines(helper.MDBToVCT(mdb, data));
            // The second export still writes three polygons, not an accumulation of both runs.
            // Attachment lines point into RootPath/外挂文件/JZKZD under the attached file's name.
            Assert.Equal(3, Records(Section(lines, "PolygonBegin", "PolygonEnd")).Count);
            Assert.Contains(lines, l => l.EndsWith(",J1," + Path.Combine(helper.RootPath, "外挂文件", "JZKZD", Path.GetFileName(attached))));
        }

        [Fact]
        public void AColumnMissingFromTheGeodatabaseKeepsItsSeparator()
        {
            string template = TestData.Vct();
            string mdb = Gdb.Import(template);
            // Widens the DLTB structure to 8 fields by adding a KCXS Float column that the
            // geodatabase lacks.
            string wider = TestData.Vct(text => text.Replace("DLTB,7", "DLTB,8").Replace("DLBM,Char,5", "DLBM,Char,5\r\nKCXS,Float,5,4"));
            string[] lines = TestData.Lines(Export(mdb, wider));
            // The search starts at AttributeBegin, so the match is the attribute table's name
            // line, and the row follows it.
            string dltb = lines[Array.IndexOf(lines, "DLTB", Array.IndexOf(lines, "AttributeBegin")) + 1];
            // The missing KCXS value leaves an empty field between DLBM and DLMC ("011,,水田").
            Assert.Matches("^\\d+,4,2001010100,011,,水田,10000,\\d+,20261201$", dltb);
        }

        /// <summary>A VCT of the test head whose DLTB polygons are each one closed arc.</summary>
        private static string VctOfSquares(IEnumerable<double[]> squares)
        {
            // Keeps the sample head up to PointBegin. For square n it writes arc 1000+n, polygon n
            // (whose label point is the square's centre and which references only that arc) and a
            // DLTB row n.
            string text = TestData.SampleText;
            StringBuilder vct = new StringBuilder(text.Substring(0, text.IndexOf("PointBegin")));
            StringBuilder arcs = new StringBuilder(), polygons = new StringBuilder(), rows = new StringBuilder();
            int n = 0;
            foreach (double[] s in squares)
            {
                n++;
                // Each arc has five vertices, (x1,y1) (x1,y2) (x2,y2) (x2,y1) (x1,y1), so it
                // closes on its first point.
                arcs.AppendFormat("{0}\r\n1099000000\r\nunknown\r\n1\r\n1\r\n11\r\n5\r\n{1},{2}\r\n{1},{4}\r\n{3},{4}\r\n{3},{2}\r\n{1},{2}\r\n0\r\n", 1000 + n, s[0], s[1], s[2], s[3]);
                polygons.AppendFormat("{0}\r\n2001010100\r\nunknown\r\n100\r\n{1},{2}\r\n21\r\n1\r\n{3}\r\n0\r\n", n, (s[0] + s[2]) / 2, (s[1] + s[3]) / 2, 1000 + n);
                rows.AppendFormat("{0},{0},2001010100,011,图斑{0},1,,\r\n", n);
            }
            vct.Append("LineBegin\r\n").Append(arcs).Append("LineEnd\r\nPolygonBegin\r\n").Append(polygons).Append("PolygonEnd\r\n");
            vct.Append("AttributeBegin\r\nDLTB\r\n").Append(rows).Append("TableEnd\r\nAttributeEnd\r\n");
            string path = Path.Combine(TestData.NewFolder(), "squares.vct");
            // The file is written in GB2312, the same encoding the other sample files use.
            File.WriteAllText(path, vct.ToString(), TestData.GB2312);
            return path;
        }

        [Fact]
        public void APolygonOfMoreThanEightArcsWrapsItsList()
        {
            // One 900×100 square lies under nine 100×100 squares that sit along its top edge. On
            // export, the big polygon's boundary is split into ten arcs.
            List<double[]> squares = new List<double[]> { new double[] { 0, 0, 900, 100 } };
            for (int k = 0; k < 9; k++)
                squares.Add(new double[] { 100 * k, 100, 100 * (k + 1), 200 });
            string vct = VctOfSquares(squares);
            string exported = Export(Gdb.Import(vct), vct);
            List<List<string>> polygons = Records(Section(TestData.Lines(exported), "PolygonBegin", "PolygonEnd"));

            List<string> big = polygons[0];
            Assert.Equal("10", big[6]);
            // The arc list wraps after eight entries per line, so its ten arcs take a line of 8
            // followed by a line of 2.
            Assert.Equal(8, big[7].Split(',').Length);
            Assert.Equal(2, big[8].Split(',').Length);
            // Every other polygon has a short list that fits on one line, with as many entries as
            // its count.
            Assert.All(polygons.Skip(1), p => Assert.Equal(p[6], p[7].Split(',').Length.ToString()));

            List<IFeature> again = Gdb.Features(Gdb.OpenCopy(Gdb.Import(exported)), "DLTB");
            // The wrapped list still rebuilds the whole 900×100 area.
            Assert.Equal(90000.0, ((IArea)again[0].Shape).Area);
        }
    }
}
