/*
 * Checks what GetVctVectorData reads from a VCT: the head, the list of feature codes, and the
 * table structures with their column types. Its boolean argument changes how layer names are
 * formed, and GetVctVectorDataForGDB gives the names used for geodatabase import. ExportVCTJG
 * writes the structure back out, and reading that output again must give the same head, codes,
 * tables and columns.
 */
using System.IO;
using System.Linq;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Enums;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

namespace TALDAVEL.Framework.VCT.Tests
{
    public class VctReadingTests
    {
        [Fact]
        public void ReadsHeadFeatureCodesAndTableStructures()
        {
            VctVectorData data = new VCTFileConvertHelper().GetVctVectorData(TestData.Vct(), false);

            Assert.Equal("CGCS2000,6378137.0,298.257222101", data.VctHead.Spheroid);
            Assert.Equal("117,1,39500000,0,3,39", data.VctHead.Parameters);
            Assert.Equal("10000", data.VctHead.MapScale);
            Assert.Equal(",", data.VctHead.Separator);
            Assert.Equal("高斯-克吕格投影", data.VctHead.Projection);

            // Feature codes keep their file order, and each carries a name, geometry type,
            // attribute table and layer name.
            Assert.Equal(new[] { "1000110408", "1000600200", "2001010100", "2001010200" }, data.FeatureCodeTypeList.Select(x => x.Code));
            Assert.Equal(new[] { "界址控制点", "行政区界线", "地类图斑", "地类图斑注记" }, data.FeatureCodeTypeList.Select(x => x.Name));
            Assert.Equal(new[] { GeoTypeEnum.POINT, GeoTypeEnum.LINE, GeoTypeEnum.POLYGON, GeoTypeEnum.ANNOTATION }, data.FeatureCodeTypeList.Select(x => x.GeoType));
            Assert.Equal(new[] { "JZKZD", "XZQJX", "DLTB", "ZJ" }, data.FeatureCodeTypeList.Select(x => x.AttributeTableName));
            Assert.Equal(new[] { "JZKZD", "XZQJX", "DLTB", "ZJ" }, data.FeatureCodeTypeList.Select(x => x.TCMC));

            Assert.Equal(new[] { "JZKZD", "XZQJX", "DLTB", "ZJ", "QSDWDMB" }, data.TableStructureList.Select(x => x.TableName));
            VctTableStructureEntity dltb = data.TableStructureList[2];
            // DLTB declares seven columns, and the one at index 4 is TBMJ, a float of length 15
            // with 2 decimals.
            Assert.Equal(7, dltb.Columns.Count);
            Assert.False(dltb.NoneGeometry);
            // QSDWDMB, fifth in the list, is marked as having no geometry.
            Assert.True(data.TableStructureList[4].NoneGeometry);
            VctColumnItem tbmj = dltb.Columns[4];
            Assert.Equal(VctColumsTypeEnum.FLOAT, tbmj.ColumnType);
            Assert.Equal(15, tbmj.Length);
            Assert.Equal(2, tbmj.Precision);
            Assert.Equal(VctColumsTypeEnum.VARCHAR, dltb.Columns[5].ColumnType);
            Assert.Equal(VctColumsTypeEnum.DATE, dltb.Columns[6].ColumnType);
            Assert.Equal(VctColumsTypeEnum.INT, dltb.Columns[0].ColumnType);
            Assert.Equal(10, dltb.Columns[0].Length);
        }

        [Fact]
        public void LayerNamesFollowTheDirection()
        {
            string vct = TestData.Vct();
            // With true the annotation layer is named DLTBZJ, while the geodatabase variant keeps
            // ZJ.
            Assert.Equal("DLTBZJ", new VCTFileConvertHelper().GetVctVectorData(vct, true).FeatureCodeTypeList[3].TCMC);
            Assert.Equal("ZJ", new VCTFileConvertHelper().GetVctVectorDataForGDB(vct).FeatureCodeTypeList[3].TCMC);
        }

        [Fact]
        public void ExportedStructureReadsBackTheSame()
        {
            VCTFileConvertHelper helper = new VCTFileConvertHelper();
            VctVectorData data = helper.GetVctVectorData(TestData.Vct(), false);
            string written = Path.Combine(TestData.NewFolder(), "jg.vct");
            // The writer uses GB2312 like the source file, and disposing it flushes the output
            // before it is read back.
            using (StreamWriter sw = new StreamWriter(written, false, TestData.GB2312))
            {
                helper.ExportVCTJG(data, sw);
            }

            VctVectorData again = new VCTFileConvertHelper().GetVctVectorData(written, false);
            Assert.Equal(data.VctHead.Parameters, again.VctHead.Parameters);
            Assert.Equal(data.VctHead.ExtentMax, again.VctHead.ExtentMax);
            Assert.Equal(data.FeatureCodeTypeList.Select(x => x.Code + x.GeoType + x.AttributeTableName), again.FeatureCodeTypeList.Select(x => x.Code + x.GeoType + x.AttributeTableName));
            Assert.Equal(data.TableStructureList.Select(x => x.TableName + x.NoneGeometry), again.TableStructureList.Select(x => x.TableName + x.NoneGeometry));
            // Columns are compared by name, type, length and precision together, in table order.
            Assert.Equal(data.TableStructureList.SelectMany(x => x.Columns).Select(c => c.ColumnName + c.ColumnType + c.Length + c.Precision),
                again.TableStructureList.SelectMany(x => x.Columns).Select(c => c.ColumnName + c.ColumnType + c.Length + c.Precision));
        }

        [Fact]
        public void ColumnTypeNamesFollowTheirRules()
        {
            VctColumnItem int4 = new VctColumnItem();
            // INT4 maps to INT with a length of 4 taken from the type name.
            int4.SetValueByVCTStr("AREA,INT4");
            Assert.Equal(VctColumsTypeEnum.INT, int4.ColumnType);
            Assert.Equal(4, int4.Length);

            VctColumnItem varbin = new VctColumnItem();
            varbin.SetValueByVCTStr("FILE,VARBIN");
            Assert.Equal(VctColumsTypeEnum.VARBIN, varbin.ColumnType);

            // A Float column with nothing after its type name is rejected with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => new VctColumnItem().SetValueByVCTStr("X,Float"));
        }
    }
}
