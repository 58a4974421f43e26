/*
 * Checks how an annotation record gets its text symbol from a VCT's style section. Read appends a
 * style block with constants and representations to the sample and rewrites the annotation record
 * to name a representation and carry a 0.5 angle. It then scans the whole file to fill the
 * constant and representation dictionaries. Last, it seeks back to the annotation record and calls
 * GetAnnotation. The dictionaries are filled from the same open stream that GetAnnotation then
 * reads, so the scan must finish before the seek.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class StyleAnnotationTests
    {
        /// <summary>
        /// ZJ1 draws its font and colour from the constants through $(ZH) and $(HONG), and sets
        /// height 5, weight 700 and alignment CB.
        /// </summary>
        private const string Style = "StyleBegin\nConstantBegin\nHONG,255,0,0\nZH,黑体\nConstantEnd\nRepresentationBegin\n"
            + "ZJ1\n注记样式\nFONT,$(ZH)\nCOLOR,$(HONG)\nANNOHEIGHT,5\nANNOWEIGHT,700\nALIGNMENT,CB\n0\n"
            + "ZJ2\n其他样式\nANNOHEIGHT,2\n0\nRepresentationEnd\nStyleEnd\n";

        /// <summary>
        /// Fills the dictionaries from the style section, as a caller does, then reads the
        /// annotation record after its BSM and feature code.
        /// </summary>
        private static IElement Read(string representation)
        {
            // The style block is appended after everything else, so the scan meets it only after
            // the annotation section.
            string vct = TestData.Vct(text => text.Replace("2001010200\nunknown\n1\n水田\n39500050,4000050,0", "2001010200\n" + representation + "\n1\n水田\n39500050,4000050,0.5") + Style);
            VCTConvertGeodatabaseHelper helper = new VCTConvertGeodatabaseHelper();
            // This scan never fills relations, so it goes to GetAnnotation empty.
            Dictionary<string, long> constants = new Dictionary<string, long>(), relations = new Dictionary<string, long>(), representations = new Dictionary<string, long>();
            long annotation = 0;
            using (FileStream fs = File.OpenRead(vct))
            {
                string line;
                while ((line = VCTIndexHelper.ReadLine(fs)) != null)
                {
                    if (line == "ConstantBegin")
                        helper.SetConstantValueToDic(fs, constants);
                    else if (line == "RepresentationBegin")
                        helper.SetRelationtableOrRepresentationValueToDic(fs, representations, "REPRESENTATIONEND");
                    else if (line == "AnnotationBegin")
                    {
                        // Skipping the two lines after AnnotationBegin leaves the saved position
                        // just past the first record's BSM and feature code, where GetAnnotation
                        // expects to start.
                        VCTIndexHelper.ReadLine(fs);
                        VCTIndexHelper.ReadLine(fs);
                        annotation = fs.Position;
                    }
                }
                // The scan has run to the end of the file, so the stream is moved back to the
                // saved annotation position.
                fs.Position = annotation;
                return helper.GetAnnotation(fs, new GeometryEnvironmentClass(), constants, relations, representations);
            }
        }

        [Fact]
        public void TakesTheSymbolFromTheRepresentationAndItsConstants()
        {
            ITextElement text = (ITextElement)Read("ZJ1");
            Assert.Equal("水田", text.Text);
            IPoint point = (IPoint)((IElement)text).Geometry;
            Assert.Equal(39500050, point.X);
            Assert.Equal(4000050, point.Y);
            ITextSymbol symbol = text.Symbol;
            Assert.Equal(0.5 * 180 / Math.PI, symbol.Angle, 9);
            // Height 5 becomes the size, weight 700 turns on bold, and CB maps to horizontal
            // centre and vertical bottom.
            Assert.Equal(5, symbol.Size);
            Assert.Equal("黑体", symbol.Font.Name);
            Assert.True(symbol.Font.Bold);
            IRgbColor color = (IRgbColor)symbol.Color;
            Assert.Equal(new[] { 255, 0, 0 }, new[] { color.Red, color.Green, color.Blue });
            Assert.Equal(esriTextHorizontalAlignment.esriTHACenter, symbol.HorizontalAlignment);
            Assert.Equal(esriTextVerticalAlignment.esriTVABottom, symbol.VerticalAlignment);
        }

        [Fact]
        public void WithoutAStyleTheDefaultsHold()
        {
            // ZJ9 matches no representation, so size, font, weight and alignment keep their
            // defaults.
            ITextSymbol symbol = ((ITextElement)Read("ZJ9")).Symbol;
            Assert.Equal(2.5, symbol.Size);
            Assert.Equal("宋体", symbol.Font.Name);
            Assert.False(symbol.Font.Bold);
            Assert.Equal(esriTextHorizontalAlignment.esriTHALeft, symbol.HorizontalAlignment);
            Assert.Equal(esriTextVerticalAlignment.esriTVACenter, symbol.VerticalAlignment);
        }
    }
}
