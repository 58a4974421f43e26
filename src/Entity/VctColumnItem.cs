/*
 * Parses and writes one field definition line of a table structure, in the form
 * name,type[,length[,precision]]. SetValueByVCTStr fills the properties from such a line, and
 * ValueWriter writes them back in the same comma layout, which the table-structure parser reads
 * again.
 */
using TALDAVEL.Framework.VCT.Enums;
using System;
using System.IO;

namespace TALDAVEL.Framework.VCT.Entity
{
    public class VctColumnItem
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
        public VctColumsTypeEnum ColumnType { get; set; }
        /// <summary>
        /// 字段长度
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 小数点位数
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// 根据VCt数据返回字段实体
        /// </summary>
        /// <param name="vctstr">字段信息</param>
        public void SetValueByVCTStr(string vctstr) {
            try
            {
                var strarry = vctstr.Trim().Split(',');
                ColumnName = strarry[0];
                // The type is compared with INT ignoring case, so "int" and "INT" both give the
                // INT type.
                if (strarry[1].Equals("INT", StringComparison.CurrentCultureIgnoreCase))
                {
                    ColumnType = VctColumsTypeEnum.INT;
                }
                else if (strarry[1].StartsWith("INT", StringComparison.CurrentCultureIgnoreCase))
                {
                    ColumnType = VctColumsTypeEnum.INT;
                    int l = 8;
                    // A length can follow INT directly: for "INT10" the text after the first three
                    // characters parses to 10. When it is not a number, Length keeps its previous
                    // value.
                    if (int.TryParse(strarry[1].Substring(3, strarry[1].Length - 3), out l))
                    {
                        Length = l;
                    }
                    if (strarry.Length > 2 && !string.IsNullOrEmpty(strarry[2])) {
                        Length = int.Parse(strarry[2]);
                    }
                }
                else {
                    // Any other type name goes through Enum.Parse, which is case-sensitive and
                    // throws on a name not in VctColumsTypeEnum.
                    ColumnType = (VctColumsTypeEnum)Enum.Parse(typeof(VctColumsTypeEnum), strarry[1]);
                }
                // The third field is the length and overrides any length taken from an INTn type;
                // the fourth is the precision. int.Parse throws on non-numeric text.
                if (strarry.Length > 2 && !string.IsNullOrEmpty(strarry[2]))
                {
                    Length = int.Parse(strarry[2]);
                }
                if (strarry.Length > 3 && !string.IsNullOrEmpty(strarry[3]))
                {
                    Precision = int.Parse(strarry[3]);
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }
        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="sw"></param>
        public void ValueWriter(StreamWriter sw) {
            try
            {
                // Precision is written only when Length is positive: Length 15 with Precision 2
                // gives ",15,2", while Length 0 drops both fields.
                sw.WriteLine(string.Format("{0},{1}{2}", ColumnName, ColumnType, Length > 0 ? "," + Length.ToString() + (Precision > 0 ? ("," + Precision.ToString()) : "") : ""));
            }
            catch (Exception ex) {
                throw ex;
            }
        }
    }
}
