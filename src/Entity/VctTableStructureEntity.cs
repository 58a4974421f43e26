/*
 * Describes one attribute table: its name, column count, a no-geometry flag and its column
 * definitions. SetValueByVCTStr builds the column list from raw definition lines collected by
 * VctVectorData.SetTableStructureList. ValueWriter writes the table back in the layout that method
 * parses.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TALDAVEL.Framework.VCT.Entity
{
    public class VctTableStructureEntity
    {
        /// <summary>
        /// 表名称
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 字段数量
        /// </summary>
        public int ColumnsCount { get; set; }

        /// <summary>
        /// 无实体表
        /// </summary>
        private bool nonegeometry;
        /// <summary>
        /// 无实体表
        /// </summary>
        public bool NoneGeometry {
            get {
                return nonegeometry;
            }
            set {
                nonegeometry = value;
            }
        }

        /// <summary>
        /// 字段列表
        /// </summary>
        public List<VctColumnItem> Columns { get; set; }

        /// <summary>
        /// 根据VCT数据返回表结构
        /// </summary>
        /// <param name="tablenam">表名</param>
        /// <param name="columnscount">字段数量</param>
        /// <param name="nonegeo">无实体表</param>
        /// <param name="columnsarry">字段信息</param>
        public void SetValueByVCTStr(string tablenam,int columnscount,bool nonegeo,string[] columnsarry)
        {
            try
            {
                TableName = tablenam;
                NoneGeometry = nonegeo;
                ColumnsCount = columnscount;
                Columns = new List<VctColumnItem>();
                // Only the first columnscount entries of columnsarry are read, so the array must
                // be at least that long. A count of zero gives an empty but non-null Columns list.
                for (int i = 0; i < ColumnsCount; i++)
                {
                    VctColumnItem col = new VctColumnItem();
                    col.SetValueByVCTStr(columnsarry[i]);
                    Columns.Add(col);
                }
            }
            catch (Exception ex) {
                throw ex;
            }
           
        }

        /// <summary>
        /// 写入流
        /// </summary>
        /// <param name="sw"></param>
        public void ValueWriter(StreamWriter sw)
        {
            try {
                // The header line is "Name,Count", with ",NoneGeometry" appended when NoneGeometry
                // is set; for example "T,5,NoneGeometry".
                sw.WriteLine(string.Format("{0},{1}", TableName, ColumnsCount.ToString() + (NoneGeometry ? ",NoneGeometry" : "")));
                // Columns must already be set, either through SetValueByVCTStr or directly, before
                // this writer runs.
                foreach (VctColumnItem col in Columns)
                {
                    col.ValueWriter(sw);
                }
                // The "0" line closes the table; SetTableStructureList treats a line equal to "0"
                // as the end of a table.
                sw.WriteLine("0");
            }
           catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
