/*
 * Reads and writes the feature code and table structure sections of a VCT file, and keeps the
 * header, the direction flag and the shared reader. Each Set method consumes lines from the same
 * StreamReader until its section's end marker, so they must run in file order after the header has
 * been read; each picks up where the previous one stopped. The writers emit matching Begin/End
 * blocks through the entity classes' ValueWriter methods, in a form these readers parse back.
 */
using TALDAVEL.Framework.VCT.Extend;
using System;
using System.Collections.Generic;
using System.IO;

namespace TALDAVEL.Framework.VCT.Entity
{
    public class VctVectorData {

        /// <summary>
        /// 数据是否停止解析（mdb to Vct）
        /// </summary>
        private bool isstop;

        /// <summary>
        /// IsStop only stores a flag; nothing in this class reads it.
        /// </summary>
        public bool IsStop {
            get {
                return isstop;
            }
            set {
                isstop = value;
            }
        }

        /// <summary>
        /// TRUE:MDB TO VCT FALSE:vct to MDB
        /// </summary>
        public bool IsMDBToVCT { get; set; }

        public string VCTFilePath { get; set; }
        /// <summary>
        /// VCT文件的读取流
        /// </summary>
        public StreamReader VCTStreamReader { get; set; }
        /// <summary>
        /// 头部信息
        /// </summary>
        public VctHeadEntity VctHead { get; set; }
        /// <summary>
        /// 要素代码类型
        /// </summary>
        public List<VctFeatureCodeEntity> FeatureCodeTypeList { get; set; }

        /// <summary>
        /// 根据VCt文件生成要素代码类型
        /// </summary>
        /// <param name="sr"></param>
        public void SetFeatureCodeTypeList(StreamReader sr) {
            try {
                FeatureCodeTypeList = new List<VctFeatureCodeEntity>();
                bool begin = false;
                string strline = string.Empty;
                // Lines before FeatureCodeBegin are skipped, blank lines inside the block are
                // ignored, and every other line becomes one entry. Without the end marker, reading
                // continues to end of stream.
                while ((strline = sr.ReadLine()) != null)
                {
                    strline = strline.ToUpper();
                    if (strline == "FEATURECODEBEGIN")
                    {
                        begin = true;
                        continue;
                    }
                    else if (strline == "FEATURECODEEND")
                    {
                        // Breaking at the end marker leaves the reader on the line after it, ready
                        // for the table structure section.
                        break;
                    }
                    if (begin && !string.IsNullOrEmpty(strline))
                    {
                        try
                        {
                            VctFeatureCodeEntity item = new VctFeatureCodeEntity();
                            // Set before parsing, because SetValueByVCTFile reads IsMDBToVCT to
                            // choose the TCMC lookup table.
                            item.IsMDBToVCT = IsMDBToVCT;
                            item.SetValueByVCTFile(strline);
                            this.FeatureCodeTypeList.Add(item);
                        }
                        catch (Exception ex) {
                            throw ex;
                        }
                    }
                }               

            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 根据VCt文件生成要素代码类型(VCT to GDB)
        /// </summary>
        /// <param name="sr"></param>
        public void SetFeatureCodeTypeListForGDB(StreamReader sr)
        {
            try
            {
                FeatureCodeTypeList = new List<VctFeatureCodeEntity>();
                bool begin = false;
                string strline = string.Empty;
                while ((strline = sr.ReadLine()) != null)
                {
                    strline = strline.ToUpper();
                    if (strline == "FEATURECODEBEGIN")
                    {
                        begin = true;
                        continue;
                    }
                    else if (strline == "FEATURECODEEND")
                    {
                        break;
                    }
                    if (begin && !string.IsNullOrEmpty(strline))
                    {
                        try
                        {
                            VctFeatureCodeEntity item = new VctFeatureCodeEntity();
                            item.IsMDBToVCT = IsMDBToVCT;
                            // This call is the only difference from SetFeatureCodeTypeList; it
                            // takes TCMC from the attribute table name.
                            item.SetValueByVCTFileForGDB(strline);
                            this.FeatureCodeTypeList.Add(item);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入要素代码表
        /// </summary>
        /// <param name="sw"></param>
        public void FeatureCodeTypeWriter(StreamWriter sw) {
            // The markers are written in mixed case; the readers uppercase each line, so they
            // still match.
            try {
                sw.WriteLine("FeatureCodeBegin");
                foreach (var item in this.FeatureCodeTypeList) {
                    item.ValueWriter(sw);
                }
                sw.WriteLine("FeatureCodeEnd");
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 数据结构表
        /// </summary>
        public List<VctTableStructureEntity> TableStructureList { get; set; }

        /// <summary>
        /// VCT内容转换成数据结构列表（VCT to MDB）
        /// </summary>
        /// <param name="sr"></param>
        public void SetTableStructureList(StreamReader sr)
        {
            try
            {
                TableStructureList = new List<VctTableStructureEntity>();
                bool begin = false;

                // columnscount doubles as the parser state. Zero means the next non-blank line is
                // a table header; a positive value means column lines are still expected. icount
                // counts the column lines gathered so far.
                int columnscount = 0;
                int icount = 0;
                string tablename = string.Empty;
                bool nonegeo = false;
                string[] columnsArr = null;
                string strline = string.Empty;
                while ((strline = sr.ReadLine()) != null)
                {
                    strline = strline.ToUpper();
                    if (strline == "TABLESTRUCTUREBEGIN")
                    {
                        begin = true;
                        continue;
                    }
                    else if (strline == "TABLESTRUCTUREEND")
                    {
                        break;
                    }
                    //开始表格
                    if (begin && !string.IsNullOrEmpty(strline))
                    {

                        // A "0" line ends a table. It normally follows the last column line, by
                        // which point columnscount has already been reset to 0.
                        if (strline == "0")
                        {
                            //表结束
                            columnscount = 0;
                        }
                        else if (columnscount == 0)
                        {
                            //表头
                            var headarry = strline.Split(',');
                            tablename = headarry[0];
                            columnscount = int.Parse(headarry[1]);
                            // The no-geometry flag is set only when there are exactly three fields
                            // and the third is NONEGEOMETRY.
                            if (headarry.Length == 3 && headarry[2] == "NONEGEOMETRY")
                            {
                                nonegeo = true;
                            }
                            else {
                                nonegeo = false;
                            }
                            columnsArr = new string[columnscount];
                            icount = 0;
                            //无字段的表直接加入列表
                            if (columnscount == 0)
                            {
                                VctTableStructureEntity emptytable = new VctTableStructureEntity();
                                emptytable.SetValueByVCTStr(tablename, columnscount, nonegeo, columnsArr);
                                TableStructureList.Add(emptytable);
                            }
                        }
                        else
                        {
                            //追加列
                            if (columnscount > 0)
                            {
                                columnsArr[icount] = strline;
                                icount++;
                            }
                            // Trace: header "T,2" sets columnscount to 2. Two column lines fill
                            // columnsArr[0] and [1]. icount reaches 2, so the table is added and
                            // columnscount returns to 0 before the closing "0" line.
                            if (icount == columnscount)
                            {
                                //加入列表
                                VctTableStructureEntity tablestructureentity = new VctTableStructureEntity();
                                tablestructureentity.SetValueByVCTStr(tablename, columnscount, nonegeo, columnsArr);
                                TableStructureList.Add(tablestructureentity);
                                columnscount = 0;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入数据结构表流
        /// </summary>
        /// <param name="sw"></param>
        public void TableStructureWriter(StreamWriter sw) {
            try {
                sw.WriteLine("TableStructureBegin");
                // The blank lines written around tables are harmless, since SetTableStructureList
                // skips empty lines.
                sw.WriteLine();
                foreach (var item in this.TableStructureList) {
                    item.ValueWriter(sw);
                    sw.WriteLine();
                }
                sw.WriteLine();
                sw.WriteLine("TableStructureEnd");
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 读取流（读取的时候如果为空就继续读取）
        /// </summary>
        /// <param name="sr">流</param>
        /// <returns></returns>
        public string ReadLine(StreamReader sr) {
            // Skips empty lines only; a line containing spaces is returned as it is. Returns null
            // once the stream is exhausted.
            string line=sr.ReadLine();
            while (string.IsNullOrEmpty(line)) {
                line=sr.ReadLine();
                if (line == null) break;
            }
            return line;
        }
    }
}
