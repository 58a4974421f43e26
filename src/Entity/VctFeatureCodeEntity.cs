/*
 * Parses and writes one feature code line: code, name, geometry type, attribute table name, then
 * any further fields kept together as one comma-joined string. There are two parsers, one per
 * conversion direction, and they differ only in how TCMC is chosen. IsMDBToVCT must be set before
 * SetValueByVCTFile is called, because that method reads it to pick the lookup table. ValueWriter
 * writes the fields back in the same order.
 */
using TALDAVEL.Framework.VCT.Enums;
using TALDAVEL.Framework.VCT.Extend;
using TALDAVEL.Framework.VCT.Helper;
using System;
using System.IO;

namespace TALDAVEL.Framework.VCT.Entity
{
    /// <summary>
    /// 要素数据实体
    /// </summary>
    public class VctFeatureCodeEntity
    {
        /// <summary>
        /// 要素代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 要素名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 几何要素类型
        /// POINT,
        /// LINESTRING,
        /// POLYGON,
        /// NONROOT
        /// </summary>
        public GeoTypeEnum GeoType { get; set; }
        /// <summary>
        /// 属性表名称
        /// </summary>
        public string AttributeTableName { get; set; }
        /// <summary>
        /// 自定
        /// </summary>
        public string UseCusTom { get; set; }

        /// <summary>
        /// 图元名称
        /// </summary>
        public string TCMC { get; set; }
        /// <summary>
        /// GDB TO VCT Or VCT TO GDB
        /// </summary>
        public bool IsMDBToVCT { get; set; }


        /// <summary>
        /// 根据VCt文件返回对象（GDB To VCT)
        /// </summary>
        /// <param name="featurestr"></param>
        public void SetValueByVCTFile(string featurestr)
        {
            try
            {
                // The whole line is uppercased before splitting, so every stored value, including
                // Name, is uppercase. The geometry type must also match an uppercase GeoTypeEnum
                // name, because Enum.Parse is case-sensitive here.
                var strarray = featurestr.ToUpper().Split(',');
                Code = strarray[0].Trim();
                Name = strarray[1].Trim();
                GeoType = (GeoTypeEnum)Enum.Parse(typeof(GeoTypeEnum), strarray[2].Trim());
                // A line with fewer than four comma fields throws IndexOutOfRangeException.
                AttributeTableName = strarray[3].Trim();
                //自定义
                for (int i = 4; i < strarray.Length; i++)
                {
                    // Extra fields are appended to UseCusTom with commas between them. For
                    // "1,N,POINT,T,A,B", index 4 adds "A," and index 5 adds "B", giving "A,B".
                    if (i == strarray.Length - 1)
                    {
                        this.UseCusTom += strarray[i];
                    }
                    else {
                        this.UseCusTom = this.UseCusTom + strarray[i] + ",";
                    }
                }

                //图元名称
                if (IsMDBToVCT && YSDMClass.YSDM.ContainsKey(Code))
                {           
                    this.TCMC = YSDMClass.YSDM[Code];
                }
                else if (!IsMDBToVCT && YSDMClass.VCT_YSDM.ContainsKey(Code))
                {
                    this.TCMC = YSDMClass.VCT_YSDM[Code];
                }
                else
                {
                    this.TCMC = AttributeTableName;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据VCt文件返回对象(VCT To GDB)
        /// </summary>
        /// <param name="featurestr"></param>
        public void SetValueByVCTFileForGDB(string featurestr)
        {
            try
            {
                var strarray = featurestr.ToUpper().Split(',');
                Code = strarray[0].Trim();
                Name = strarray[1].Trim();
                GeoType = (GeoTypeEnum)Enum.Parse(typeof(GeoTypeEnum), strarray[2].Trim());
                AttributeTableName = strarray[3].Trim();
                //自定义
                for (int i = 4; i < strarray.Length; i++)
                {
                    if (i == strarray.Length - 1)
                    {
                        this.UseCusTom += strarray[i];
                    }
                    else
                    {
                        this.UseCusTom = this.UseCusTom + strarray[i] + ",";
                    }
                }
                //图元名称
                this.TCMC = AttributeTableName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入流中
        /// </summary>
        /// <param name="sw"></param>
        public void ValueWriter(StreamWriter sw)
        {
            try
            {
                // The stored uppercase values are written as they are. The extra fields follow
                // after a comma only when UseCusTom is non-empty, so a line with four fields
                // round-trips unchanged.
                sw.WriteLine(string.Format("{0},{1},{2},{3}{4}", this.Code, this.Name, this.GeoType.ToString(), this.AttributeTableName, string.IsNullOrEmpty(this.UseCusTom) ? "" : "," + this.UseCusTom));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
