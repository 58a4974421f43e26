/*
 * Checks the .idx files that CreateIdxByVCTFile writes, one per table, into a folder named after
 * the VCT. Entries drops the header lines and the IndexBegin and IndexEnd markers and splits each
 * entry on commas. LineAt reopens the VCT at an offset taken from an entry and reads the line
 * found there. As the sample values show, an entry holds the id, the extent as min x, min y, max
 * x, max y, then two byte offsets.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class VctIndexTests
    {
        private static string[][] Entries(string vct, string table)
        {
            string idx = Path.Combine(Path.GetDirectoryName(vct), "sample_idx", table + ".idx");
            string[] lines = TestData.Lines(idx);
            // Entries start after IndexBegin on the fourth line and stop before IndexEnd, hence
            // Skip(3) and Take(Length - 4).
            Assert.Equal("IndexBegin", lines[2]);
            Assert.Equal("IndexEnd", lines[lines.Length - 1]);
            return lines.Skip(3).Take(lines.Length - 4).Select(l => l.Split(',')).ToArray();
        }

        /// <summary>The line of the VCT that starts at a byte offset.</summary>
        private static string LineAt(string vct, string offset)
        {
            using (FileStream fs = File.OpenRead(vct))
            {
                // Offsets are byte positions into the GB2312 file, so the stream is positioned
                // directly rather than by counting characters.
                fs.Position = long.Parse(offset);
                return VCTIndexHelper.ReadLine(fs);
            }
        }

        [Fact]
        public void IndexesEveryTableWithExtentsAndOffsets()
        {
            string vct = TestData.Vct();
            new VCTIndexHelper().CreateIdxByVCTFile(vct, false);

            string folder = Path.Combine(Path.GetDirectoryName(vct), "sample_idx");
            // TopoArcs gets an index of its own next to the layer tables, while QSDWDMB, which has
            // no geometry, gets none.
            Assert.Equal(new[] { "DLTB.idx", "JZKZD.idx", "TopoArcs.idx", "XZQJX.idx", "ZJ.idx" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x));

            string[][] points = Entries(vct, "JZKZD");
            Assert.Equal(new[] { "1", "39500010.5", "4000020.25", "39500010.5", "4000020.25" }, points[0].Take(5));
            // For a point, the first offset leads to the line with its id and the second to its
            // attribute record.
            Assert.Equal("1", LineAt(vct, points[0][5]));
            Assert.Equal("1,1,1000110408,J1", LineAt(vct, points[0][6]));

            string[][] lines = Entries(vct, "XZQJX");
            Assert.Equal(new[] { "3", "39500000", "4000150", "39500500", "4000160" }, lines[0].Take(5));
            Assert.Equal("3,3,1000600200,250200", LineAt(vct, lines[0][6]));

            string[][] arcs = Entries(vct, "TopoArcs");
            Assert.Equal(new[] { "10", "11", "12", "13", "14" }, arcs.Select(a => a[0]));
            Assert.Equal("11", LineAt(vct, arcs[1][5]));
            // Arcs have no attribute record, so their second offset is 0.
            Assert.All(arcs, a => Assert.Equal("0", a[6]));

            string[][] polygons = Entries(vct, "DLTB");
            Assert.Equal(new[] { "4", "39500000", "4000000", "39500100", "4000100" }, polygons[0].Take(5));
            Assert.Equal(new[] { "6", "39500300", "4000000", "39500500", "4000200" }, polygons[2].Take(5));
            Assert.Equal("5", LineAt(vct, polygons[1][5]));
            Assert.Equal("6,6,2001010100,201,城市,30000.00,,", LineAt(vct, polygons[2][6]));

            string[][] annotations = Entries(vct, "ZJ");
            Assert.Equal(new[] { "7", "39500050", "4000050", "39500050", "4000050" }, annotations[0].Take(5));
            Assert.Equal("7", LineAt(vct, annotations[0][5]));
        }

        [Fact]
        public void ExtentsKeepTheirDecimalPointUnderAnyCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma. The extents must still use a point, or
            // the extra commas would split each entry into more than seven fields.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string vct = TestData.Vct();
                new VCTIndexHelper().CreateIdxByVCTFile(vct, false);
                Assert.Equal(new[] { "1", "39500010.5", "4000020.25", "39500010.5", "4000020.25" }, Entries(vct, "JZKZD")[0].Take(5));
                Assert.All(Entries(vct, "JZKZD"), e => Assert.Equal(7, e.Length));
            }
            finally
            {
                // The culture is restored in finally so that a failed assertion does not leak it
                // into other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ALineRecordThatCannotBeIndexedLosesOnlyItself()
        {
            // The first line record's id does not parse, and the second topology arc repeats the first's id.
            string vct = TestData.Vct(text => text.Replace("LineBegin\n3\n", "LineBegin\nX3\n").Replace("\n11\n1099000000", "\n10\n1099000000"));
            new VCTIndexHelper().CreateIdxByVCTFile(vct, false);

            // The arc repeating id 10 is dropped while the first arc 10 keeps its place, and arcs
            // 12 to 14 still follow.
            Assert.Equal(new[] { "10", "12", "13", "14" }, Entries(vct, "TopoArcs").Select(a => a[0]));
            // The second entry is now arc 12, with its own extent rather than the dropped arc's.
            Assert.Equal(new[] { "39500100", "4000000", "39500200", "4000100" }, Entries(vct, "TopoArcs")[1].Skip(1).Take(4));
            // The record whose id fails to parse leaves XZQJX without an index file.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(vct), "sample_idx", "XZQJX.idx")));
        }

        [Fact]
        public void PolygonsBeforeLinesTakeTheirExtentsFromTheArcs()
        {
            string vct = TestData.Vct(text =>
            {
                // This moves the whole polygon section before LineBegin, so polygons come ahead of
                // the arcs they are built from.
                int begin = text.IndexOf("PolygonBegin"), end = text.IndexOf("PolygonEnd") + "PolygonEnd".Length;
                string polygons = text.Substring(begin, end - begin);
                return text.Remove(begin, end - begin).Replace("LineBegin", polygons + "\r\n\r\nLineBegin");
            });
            new VCTIndexHelper().CreateIdxByVCTFile(vct, false);

            string[][] polygons = Entries(vct, "DLTB");
            // Polygon 5 still gets its extent, which can only come from arcs found later in the
            // file.
            Assert.Equal(new[] { "5", "39500100", "4000000", "39500200", "4000100" }, polygons[1].Take(5));
            Assert.Equal("5", LineAt(vct, polygons[1][5]));
        }
    }
}
