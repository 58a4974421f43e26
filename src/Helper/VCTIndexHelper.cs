/*
 * Builds per-attribute-table .idx files for a VCT file inside a sibling folder named after the
 * file plus "_idx". Feature codes, table names and the separator come from a full parse via
 * VCTFileConvertHelper. The raw file is then scanned with the static byte-wise ReadLine, and each
 * LINE, POINT, POLYGON, ANNOTATION or ATTRIBUTE section is handed to a reader that records every
 * record's identifier, start byte offset and bounding extent, grouped by feature code. Polygon
 * extents are assembled from topology-line extents, so polygons are read only once lines are
 * known, with a second seek pass when the polygon section comes first. Groups are merged by table
 * name, attribute-row offsets are attached by identifier, and one file is written per table plus
 * one for topology lines.
 */
using TALDAVEL.Framework.VCT.Entity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;


namespace TALDAVEL.Framework.VCT.Helper
{
    public class VCTIndexHelper
    {
        #region  变量

        /// <summary>
        /// Feature code that marks topology lines; such lines go into the topology list keyed by
        /// identifier instead of the per-code dictionary, and end up in the file named by
        /// TopoFileName.
        /// </summary>
        private string TopoYSDM = "1099000000";
        private string TopoFileName = "TopoArcs";
        #endregion
        /// <summary>
        /// 根据VCT文件创建idx索引文件
        /// </summary>
        public void CreateIdxByVCTFile(string vctfilepath, bool isMDBToVCT)
        {

            // For example "D:\data\a.vct" gives the folder "D:\data\a_idx"; an existing folder is
            // reused and its files are overwritten.
            var idxfilepath = Path.Combine(Path.GetDirectoryName(vctfilepath), Path.GetFileNameWithoutExtension(vctfilepath) + "_idx");

            if (!Directory.Exists(idxfilepath))
            {
                Directory.CreateDirectory(idxfilepath);
            }
            VCTFileConvertHelper helper = new VCTFileConvertHelper();
            // The parsed object is used only for feature codes, table names and the attribute
            // separator; the file is reopened as a raw stream so that recorded positions are exact
            // byte offsets.
            VctVectorData vectordata = helper.GetVctVectorData(vctfilepath, isMDBToVCT);
            using (FileStream fsread = File.OpenRead(vctfilepath))
            {

                #region  创建图层索引
     
                //线索引字典
                Dictionary<string, List<VCTIDXEntity>> dicline = new Dictionary<string, List<VCTIDXEntity>>(vectordata.FeatureCodeTypeList.Count(x => x.GeoType == GeoTypeEnum.LINE));
                //拓扑线索引字典
                SortedList<int, VCTIDXEntity> dictopoline = new SortedList<int, VCTIDXEntity>();

                Dictionary<string, List<VCTIDXEntity>> dicpoint = new Dictionary<string, List<VCTIDXEntity>>(vectordata.FeatureCodeTypeList.Count(x => x.GeoType == GeoTypeEnum.POINT));
                Dictionary<string, List<VCTIDXEntity>> dicpolygon = new Dictionary<string, List<VCTIDXEntity>>(vectordata.FeatureCodeTypeList.Count(x => x.GeoType == GeoTypeEnum.POLYGON));
                Dictionary<string, List<VCTIDXEntity>> dicannoation = new Dictionary<string, List<VCTIDXEntity>>(vectordata.FeatureCodeTypeList.Count(x => x.GeoType == GeoTypeEnum.ANNOTATION));

                // Byte offset of each attribute row, keyed by identifier; a repeated identifier
                // makes Add throw, which ends the whole build.
                SortedList<int, long> dicattridx = new SortedList<int, long>();

                // Offset just past POLYGONBEGIN, kept when the polygon section is met before any
                // topology line; zero means no deferred pass is needed.
                long positionpolygon = 0;

                string readstring = ReadLine(fsread);
                while (readstring != null)
                {
                    // Section markers are matched after trimming and upper-casing, so
                    // "polygonbegin " is recognised too.
                    readstring = readstring.Trim().ToUpper();

                    if (readstring == "LINEBEGIN")
                    {
                        ReadLine(dicline, dictopoline, fsread);
                    }
                    else if (readstring == "POINTBEGIN")
                    {
                        ReadPoint(dicpoint, fsread);
                    }
                    else if (readstring == "POLYGONBEGIN")
                    {
                        // Polygon extents are built from topology-line extents, so reading
                        // polygons before any topology line is known would leave every extent
                        // empty.
                        if (dictopoline.Count > 0)
                        {
                            ReadPolygon(dicpolygon, dictopoline, fsread);
                        }
                        else
                        {
                            // The polygon lines are not consumed here; the main loop simply reads
                            // past them, since none of them matches a section marker.
                            positionpolygon = fsread.Position;
                        }
                    }
                    else if (readstring == "ANNOTATIONBEGIN")
                    {
                        ReadAnnoation(dicannoation, fsread);
                    }
                    else if (readstring == "ATTRIBUTEBEGIN")
                    {
                        ReadTableAttribute(dicattridx, fsread, vectordata.VctHead.Separator);
                    }
                    readstring = ReadLine(fsread);
                }

                // Second pass: seek back to the saved polygon section once all lines have been
                // read. If no topology line exists at all, polygons are never indexed.
                if (positionpolygon > 0 && dictopoline.Count > 0)
                {
                    fsread.Position = positionpolygon;
                    ReadPolygon(dicpolygon, dictopoline, fsread);
                }
                #endregion

                //写分属性表索引文件
                Dictionary<string, List<VCTIDXEntity>> tableidxsource = new Dictionary<string, List<VCTIDXEntity>>();
                // Several feature codes can share one attribute table, so their entries are
                // concatenated under the table name, in the order lines, points, polygons,
                // annotations.
                foreach (var item in dicline)
                {
                    // A feature code not listed in the structure section has no table to index.
                    string tablename = vectordata.FeatureCodeTypeList.FirstOrDefault(x => x.Code == item.Key)?.AttributeTableName;
                    if (tablename == null) continue;
                    if (!tableidxsource.ContainsKey(tablename))
                    {
                        tableidxsource.Add(tablename, new List<VCTIDXEntity>());
                    }
                    tableidxsource[tablename].AddRange(item.Value);
                }
                foreach (var item in dicpoint)
                {
                    string tablename = vectordata.FeatureCodeTypeList.FirstOrDefault(x => x.Code == item.Key)?.AttributeTableName;
                    if (tablename == null) continue;
                    if (!tableidxsource.ContainsKey(tablename))
                    {
                        tableidxsource.Add(tablename, new List<VCTIDXEntity>());
                    }
                    tableidxsource[tablename].AddRange(item.Value);
                }
                foreach (var item in dicpolygon)
                {
                    string tablename = vectordata.FeatureCodeTypeList.FirstOrDefault(x => x.Code == item.Key)?.AttributeTableName;
                    if (tablename == null) continue;
                    if (!tableidxsource.ContainsKey(tablename))
                    {
                        tableidxsource.Add(tablename, new List<VCTIDXEntity>());
                    }
                    tableidxsource[tablename].AddRange(item.Value);
                }
                foreach (var item in dicannoation)
                {
                    string tablename = vectordata.FeatureCodeTypeList.FirstOrDefault(x => x.Code == item.Key)?.AttributeTableName;
                    if (tablename == null) continue;
                    if (!tableidxsource.ContainsKey(tablename))
                    {
                        tableidxsource.Add(tablename, new List<VCTIDXEntity>());
                    }
                    tableidxsource[tablename].AddRange(item.Value);
                }
                //写分类属性表索引文件
                foreach (var item in tableidxsource)
                {
                    // Only table files receive attribute offsets; the topology file is written
                    // without dicattridx, so its entries keep their default AttrPosition.
                    this.WriteIdx(item.Value, item.Key, idxfilepath, vectordata, dicattridx);
                }
                // Topology entries come out in ascending identifier order, because SortedList
                // keeps its keys sorted.
                this.WriteIdx(dictopoline.Values.ToList(), this.TopoFileName, idxfilepath, vectordata);

                tableidxsource.Clear();
                dicline.Clear();
                dictopoline.Clear();
                dicpoint.Clear();
                dicpolygon.Clear();
                dicannoation.Clear();
                dicattridx.Clear();

            }

        }

   
        #region 读方法
        /// <summary>
        /// 读取点图层
        /// </summary>
        private void ReadPoint(Dictionary<string, List<VCTIDXEntity>> dicpoint, FileStream streamReader)
        {
            //系统编码,要素代码,显示级别,注记类型,扩展属性,扩充属性结构体,点个数,矩形描述符
            string[] idxdata = new string[5];
            // Counts the non-blank lines of the current record; zero means the next non-blank line
            // starts a record, and that line's start offset becomes ShapePosition.
            int indexcount = 0;
            string readstr = string.Empty;
            long position = 0;
            long index = streamReader.Position;
            readstr = ReadLine(streamReader).Trim();
            while (!readstr.Equals("POINTEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    // A continue inside the try still runs the finally block, which advances to
                    // the next line, so blank lines are skipped without looping forever.
                    if (string.IsNullOrWhiteSpace(readstr))
                    {
                        continue;
                    }
                    if (indexcount == 0)
                    {
                        position = index;
                    }
                    // A line reading "0" ends a record. Field 0 is the identifier, field 1 the
                    // feature code and field 4 the coordinate "x,y", which becomes a zero-size
                    // box: "120.5,30.2" gives [120.5, 30.2, 120.5, 30.2].
                    if (readstr == "0")
                    {
                        var recordStrarr = idxdata[4].Split(',');
                        double[] recordarr = new double[4];
                        recordarr[0] = double.Parse(recordStrarr[0], CultureInfo.InvariantCulture);
                        recordarr[1] = double.Parse(recordStrarr[1], CultureInfo.InvariantCulture);
                        recordarr[2] = double.Parse(recordStrarr[0], CultureInfo.InvariantCulture);
                        recordarr[3] = double.Parse(recordStrarr[1], CultureInfo.InvariantCulture);
                        var idx = new VCTIDXEntity() { BSM = int.Parse(idxdata[0]), Extent = recordarr, ShapePosition = position };
                        if (!dicpoint.ContainsKey(idxdata[1]))
                        {
                            dicpoint.Add(idxdata[1], new List<VCTIDXEntity>());
                        }
                        dicpoint[idxdata[1]].Add(idx);
                        indexcount = 0;
                        continue;
                    }
                    // Only the first five lines of a record are kept; any further lines are
                    // counted but ignored.
                    if (indexcount < 5)
                    {
                        idxdata[indexcount] = readstr;
                    }
                    indexcount++;
                }
                finally
                {
                    index = streamReader.Position;
                    readstr = ReadLine(streamReader).Trim();
                }
            }
        }

        /// <summary>
        /// 读取线图层
        /// </summary>
        /// <param name="dicidx">线图层索引</param>
        /// <param name="dictopoline">拓扑线索引</param>
        private void ReadLine(Dictionary<string, List<VCTIDXEntity>> dicidx, SortedList<int, VCTIDXEntity> dictopoline, FileStream stream)
        {
            //系统编码,要素代码,显示级别,注记类型,扩展属性,扩充属性结构体,点个数,矩形描述符
            string[] idxdata = new string[7];
            // The extent starts inverted (minimums at MaxValue, maximums at MinValue), so the
            // first point overwrites all four values.
            double[] extent = new double[4] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
            int indexcount = 0;
            string readstr = string.Empty;
            long position = 0;
            long index = stream.Position;
            readstr = ReadLine(stream).Trim();
            while (!readstr.Equals("LINEEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(readstr))
                    {
                        continue;
                    }
                    if (indexcount == 0)
                    {
                        position = index;
                    }
                    if (readstr == "0")
                    {
                        // The entity keeps a reference to this extent array, which is why a fresh
                        // array is allocated after each record; reusing it would change earlier
                        // records' extents.
                        VCTIDXEntity idx = new VCTIDXEntity() { BSM = int.Parse(idxdata[0]), Extent = extent, ShapePosition = position };
                        if (idxdata[1] == this.TopoYSDM)
                        {
                            // SortedList.Add throws on a repeated identifier, and the catch below
                            // then drops this record.
                            dictopoline.Add(idx.BSM, idx);
                        }
                        else
                        {
                            if (!dicidx.ContainsKey(idxdata[1]))
                            {
                                dicidx.Add(idxdata[1], new List<VCTIDXEntity>());
                            }
                            dicidx[idxdata[1]].Add(idx);
                        }
                        indexcount = 0;
                        extent = new double[4] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
                        continue;
                    }
                    // The first seven lines are header fields; every later line is treated as an
                    // "x,y" point. For example, points (1,5) and (3,2) give the extent [1, 2, 3,
                    // 5].
                    if (indexcount > 6)
                    {
                        var pointarr = readstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Lines with fewer than two comma parts are skipped and leave the extent
                        // unchanged.
                        if (pointarr.Length < 2)
                        {
                            continue;
                        }

                        // A coordinate that fails to parse sends control to the catch, which drops
                        // only that line.
                        double x1 = double.Parse(pointarr[0], CultureInfo.InvariantCulture);
                        double y1 = double.Parse(pointarr[1], CultureInfo.InvariantCulture);
                        if (extent[0] > x1)
                        {
                            extent[0] = x1;
                        }
                        if (extent[1] > y1)
                        {
                            extent[1] = y1;
                        }
                        if (extent[2] < x1)
                        {
                            extent[2] = x1;
                        }
                        if (extent[3] < y1)
                        {
                            extent[3] = y1;
                        }
                    }
                    else
                    {
                        idxdata[indexcount] = readstr;
                    }
                    indexcount++;

                }
                catch
                {
                    // A record whose id does not parse or repeats a topology line is skipped, and
                    // the next record starts afresh.
                    if (readstr == "0")
                    {
                        indexcount = 0;
                        extent = new double[4] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
                    }
                    // As in the try block, this continue still runs the finally block, so the
                    // stream advances.
                    continue;
                }
                finally
                {
                    index = stream.Position;
                    readstr = ReadLine(stream).Trim();
                }

            }
        }
        private void ReadPolygon(Dictionary<string, List<VCTIDXEntity>> dicidx, SortedList<int, VCTIDXEntity> dictopoline, FileStream stream)
        {
            //系统编码,要素代码,显示级别,注记类型,扩展属性,扩充属性结构体,点个数,矩形描述符
            string[] idxdata = new string[7];
            double[] extent = new double[4] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
            int indexcount = 0;
            string readstr = string.Empty;
            long position = 0;
            long index = stream.Position;
            readstr = ReadLine(stream).Trim();
            while (!readstr.Equals("POLYGONEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(readstr))
                    {
                        continue;
                    }
                    if (indexcount == 0)
                    {
                        position = index;
                    }
                    if (readstr == "0")
                    {
                        // This method has no catch, so an identifier that does not parse
                        // propagates out of CreateIdxByVCTFile.
                        VCTIDXEntity idx = new VCTIDXEntity() { BSM = int.Parse(idxdata[0]), Extent = extent, ShapePosition = position };
                        if (!dicidx.ContainsKey(idxdata[1]))
                        {
                            dicidx.Add(idxdata[1], new List<VCTIDXEntity>());
                        }
                        dicidx[idxdata[1]].Add(idx);
                        indexcount = 0;
                        extent = new double[4] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
                        continue;
                    }
                    if (indexcount > 6)
                    {
                        var linearr = readstr.Split(',');
                        foreach (var lineitem in linearr)
                        {
                            int lineid;
                            int.TryParse(lineitem, out lineid);
                            if (lineid == 0)
                            {
                                continue;
                            }
                            lineid = Math.Abs(lineid);
                            // Identifiers missing from the topology list add nothing; a polygon
                            // that matches none keeps the inverted extent.
                            if (dictopoline.ContainsKey(lineid))
                            {
                                double[] lineextent = dictopoline[lineid].Extent;
                                if (extent[0] > lineextent[0])
                                {
                                    extent[0] = lineextent[0];
                                }
                                if (extent[1] > lineextent[1])
                                {
                                    extent[1] = lineextent[1];
                                }
                                if (extent[2] < lineextent[2])
                                {
                                    extent[2] = lineextent[2];
                                }
                                if (extent[3] < lineextent[3])
                                {
                                    extent[3] = lineextent[3];
                                }
                            }
                        }
                    }
                    else
                    {
                        idxdata[indexcount] = readstr;
                    }
                    // Increments even for coordinate lines, so indexcount stays above 6 until the
                    // terminating "0" resets it.
                    indexcount++;

                }
                finally
                {
                    index = stream.Position;
                    readstr = ReadLine(stream).Trim();
                }

            }
        }
        /// <summary>
        /// 读取文字标注
        /// </summary>
        private void ReadAnnoation(Dictionary<string, List<VCTIDXEntity>> dicannoa, FileStream stream)
        {
            //系统编码,要素代码,显示级别,注记类型,扩充属性,文字内容,矩形描述符
            string[] idxdata = new string[6];
            int indexcount = 0;
            string readstr = string.Empty;
            long position = 0;
            long index = stream.Position;
            readstr = ReadLine(stream).Trim();
            while (!readstr.Equals("ANNOTATIONEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(readstr))
                    {
                        continue;
                    }
                    if (indexcount == 0)
                    {
                        position = index;
                    }
                    if (readstr == "0")
                    {
                        try
                        {
                            // Field 5 holds the anchor coordinate "x,y", which, as for points,
                            // becomes a zero-size extent.
                            var recordStrarr = idxdata[5].Split(',');
                            double[] recordarr = new double[4];
                            recordarr[0] = double.Parse(recordStrarr[0], CultureInfo.InvariantCulture);
                            recordarr[1] = double.Parse(recordStrarr[1], CultureInfo.InvariantCulture);
                            recordarr[2] = double.Parse(recordStrarr[0], CultureInfo.InvariantCulture);
                            recordarr[3] = double.Parse(recordStrarr[1], CultureInfo.InvariantCulture);
                            var idx = new VCTIDXEntity() { BSM = int.Parse(idxdata[0]), Extent = recordarr, ShapePosition = position };
                            if (!dicannoa.ContainsKey(idxdata[1]))
                            {
                                dicannoa.Add(idxdata[1], new List<VCTIDXEntity>());
                            }
                            dicannoa[idxdata[1]].Add(idx);
                            indexcount = 0;
                            continue;
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                    }
                    // Only the first six lines of an annotation record are stored; any further
                    // lines are only counted.
                    if (indexcount < 6)
                    {
                        idxdata[indexcount] = readstr;
                    }
                    indexcount++;
                }
                finally
                {
                    index = stream.Position;
                    readstr = ReadLine(stream).Trim();
                }
            }
        }

        /// <summary>
        /// 读取表属性
        /// </summary>
        /// <param name="dicattridx">表属性位置</param>
        /// <param name="stream">数据流</param>
        /// <param name="separator">属性项分隔符</param>
        private void ReadTableAttribute(SortedList<int, long> dicattridx, FileStream stream, string separator)
        {
            string readstr = string.Empty;
            // Offset of the start of the line about to be read, so each stored position points at
            // the beginning of its attribute row.
            long index = stream.Position;
            readstr = ReadLine(stream).Trim();
            while (!readstr.Equals("ATTRIBUTEEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(readstr) && readstr.IndexOf(separator) > 0)
                    {
                        continue;
                    }
                    int id = 0;
                    // separator.ToArray() splits on every character of the separator. With "," the
                    // row "17,abc" yields identifier 17, mapped to that row's offset.
                    int.TryParse(readstr.Split(separator.ToArray())[0], out id);
                    // Rows without a positive leading integer, such as table names or blank rows,
                    // are not recorded.
                    if (id > 0)
                        dicattridx.Add(id, index);
                }
                finally
                {
                    index = stream.Position;
                    readstr = ReadLine(stream).Trim();
                }
            }
        }
        #endregion
        #region 写方法
        private void WriteIdx(List<VCTIDXEntity> idxsource, string idxfilename, string idxdirectory, VctVectorData vctdata, SortedList<int, long> dicattridx = null)
        {
            // The resolved path must stay inside the index folder; a table name such as "..\x" or
            // a rooted path resolves elsewhere and raises InvalidDataException.
            string idxfilepath = Path.Combine(idxdirectory, idxfilename + ".idx");
            string fulldirectory = Path.GetFullPath(idxdirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullidxfilepath = Path.GetFullPath(idxfilepath);
            if (!fullidxfilepath.StartsWith(fulldirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("索引文件名称无效：" + idxfilename);
            }
            // FileMode.Create replaces any existing index file of the same name.
            using (FileStream streamfile = new FileStream(fullidxfilepath, FileMode.Create))
            using (StreamWriter sw = new StreamWriter(streamfile, Encoding.GetEncoding("gb2312")))
            {
                //写文件头
                sw.WriteLine("DataMark:LANDUSE-IDX");
                sw.WriteLine("Version:3.0");
                sw.WriteLine("IndexBegin");
                foreach (var idxentity in idxsource)
                {
                    // AttrPosition is set on the shared entity itself before ToString serialises
                    // it, so the offset appears in the written line.
                    if (dicattridx != null && dicattridx.ContainsKey(idxentity.BSM))
                    {
                        idxentity.AttrPosition = dicattridx[idxentity.BSM];
                    }
                    sw.WriteLine(idxentity.ToString());
                }
                // Write rather than WriteLine, so the file ends with "IndexEnd" and no trailing
                // newline.
                sw.Write("IndexEnd");

                sw.Flush();
            }
        }
        #endregion


        /// <summary>
        /// 读取一行
        /// </summary>
        public static string ReadLine(Stream stream)
        {
            // Counts the bytes read in this call; the count is printed if reading fails.
            var streampos = 0;
            try
            {
                // Returns null only when the stream is already at its end; CreateIdxByVCTFile
                // stops its scan on null.
                if (stream.Length == stream.Position)
                    return null;
                var bytes = new List<byte>();
                while (true)
                {
                    streampos++;
                    // Reading byte by byte keeps Position exactly at the start of the next line,
                    // which the readers rely on for their offsets; a buffered reader would run
                    // ahead.
                    var b = stream.ReadByte();
                    // 文件结束
                    if (b == -1)
                    {
                        // A final line without a newline is still returned, and the following call
                        // returns null.
                        break;
                    }
                    // 换行符
                    if (b == '\n')
                    {
                        // 去除 \r
                        if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r')
                        {
                            bytes.RemoveAt(bytes.Count - 1);
                        }
                        break;
                    }
                    bytes.Add((byte)b);
                }
                // Splitting on the byte 0x0A before decoding works because GB2312 double-byte
                // characters use only bytes of 0xA1 and above.
                return Encoding.GetEncoding("gb2312").GetString(bytes.ToArray());
            }
            catch (Exception err)
            {
                Console.WriteLine(streampos.ToString());
                throw err;
            }
        }
    }
}
