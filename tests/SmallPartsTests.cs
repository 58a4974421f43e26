/*
 * Checks small standalone helpers: the two-way lookup between layer names and feature codes, the
 * log writer, and the conversion extensions for trimming, doubles and decimals.
 */
using System;
using System.IO;
using System.Linq;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Extend;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class SmallPartsTests
    {
        [Fact]
        public void LayerCodesLookBothWays()
        {
            Assert.Equal("DLTB", YSDMClass.GetLayerNameByYSDM("2001010100"));
            Assert.Equal(string.Empty, YSDMClass.GetLayerNameByYSDM("9999999999"));
            // The name lookup ignores case, and an unknown name or code yields an empty string
            // instead of throwing.
            Assert.Equal("2001010200", YSDMClass.GetYSDMByLayerName("dltbzj"));
            Assert.Equal(string.Empty, YSDMClass.GetYSDMByLayerName("NONE"));
            Assert.Equal("ZJ", YSDMClass.VCT_YSDM["2001010200"]);
            Assert.False(YSDMClass.VCT_YSDM.ContainsKey("1000600400"));
        }

        [Fact]
        public void LogHelperAppendsItsLine()
        {
            LogHelper.InitLogFile();
            string marker = Guid.NewGuid().ToString();
            LogHelper.WriteLogToFile(marker);
            // The log file's name is not fixed, so every .log file under the base folder is
            // searched for the one holding the unique marker.
            string log = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.log", SearchOption.AllDirectories)
                .Select(File.ReadAllText).Single(t => t.Contains(marker));
            Assert.Contains("【  " + marker + "  】", log);
        }

        [Fact]
        public void ConversionsAndRounding()
        {
            Assert.Equal(string.Empty, DBNull.Value.ToTrim());
            Assert.Equal(string.Empty, ((object)null).ToTrim());
            // Text that does not parse becomes zero instead of throwing.
            Assert.Equal(0, "abc".ToDouble());
            Assert.Equal(1.24, "1.235".ToDouble(2));
            Assert.Equal(-1.24, "-1.235".ToDouble(2));
            // Midpoints round away from zero for both signs: 2.45 to one place gives 2.5 and -2.45
            // gives -2.5, where rounding to even would give 2.4.
            Assert.Equal(2.5m, "2.45".ToDecimal(1));
            Assert.Equal(-2.5m, "-2.45".ToDecimal(1));
            Assert.Equal(decimal.Zero, "x".ToDecimal());
        }
    }
}
