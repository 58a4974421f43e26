/*
 * Converts an Access personal geodatabase into one GB2312-encoded VCT text file. The source .mdb
 * is copied into a fresh temporary folder and opened, and a new file geodatabase is created next
 * to it for generated boundary-line layers. The head, feature-code and table-structure sections
 * come first, then the point, line, polygon and annotation sections. Attribute rows, VARCHAR texts
 * and styles are buffered in per-table and shared .txt files and appended last. Every record draws
 * its identifier from the shared MaxBSM counter. The polygon step must directly follow the line
 * step, because it writes its boundary lines into the still-open line section.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Enums;
using TALDAVEL.Framework.VCT.Extend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.InteropServices;

namespace TALDAVEL.Framework.VCT.Helper
{
    /// <summary>
    /// One instance carries MaxBSM and the generated-layer list through an export. MaxBSM is never
    /// reset here, so a second MDBToVCT call on the same instance continues numbering from where
    /// the first stopped.
    /// </summary>
    public class MDBToVCTHelper
    {
        /// <summary>
        /// Names of the "_JX" boundary-line layers already built and written during the current
        /// export. MDBToVCT sets it to null and GetPloygonCPlineFc creates it on first use.
        /// </summary>
        List<string> ploygontolinelayernamelist = null;

        /// <summary>
        /// 是否强制退出
        /// </summary>
        private bool isstop = false;
        /// <summary>
        /// 是否强制退出
        /// </summary>
        public bool IsStop
        {
            get
            {
                return isstop;
            }
            set
            {
                isstop = value;
            }
        }

        /// <summary>
        /// Next identifier to hand out. Every consumer takes the current value and post-increments
        /// it, so if it is 100, the next record gets 100 and the one after gets 101. The caller
        /// must set the starting value before MDBToVCT, since this class never assigns it.
        /// </summary>
        public int MaxBSM { get; set; }

        /// <summary>
        /// Output folder for the .VCT file and parent of the 外挂文件 folder that VarBinFileCoby copies
        /// VARBIN files into.
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Returns the full path of the written .VCT. vctdata must already hold the head, the
        /// feature-code list and the table-structure list. ffh, when given, overrides the
        /// administrative-code part of the file name.
        /// </summary>
        public string MDBToVCT(string mdbpath, VctVectorData vctdata, string ffh=null)
        {
            LogHelper.InitLogFile();
            //每次导出都在新的临时库中重新生成面转线图层
            ploygontolinelayernamelist = null;
            // This relative path resolves against the process's current directory, while the new
            // temp folder below is built from the application base directory. Any failure to
            // delete, for example a locked file, is ignored and the export continues.
            if (Directory.Exists("tempvct"))
            {
                try
                {
                    Directory.Delete("tempvct", true);
                }
                catch
                {

                }
            }
            // The GUID without dashes gives each run its own subfolder. A leftover file from an
            // earlier run can therefore never collide with this run's table buffers or temp.gdb.
            string tempsavepath = AppDomain.CurrentDomain.BaseDirectory + "tempvct\\" + Guid.NewGuid().ToString().Replace("-", "");
            Directory.CreateDirectory(tempsavepath);

            string savepath = string.Empty;
            // With ffh, the name is "2001", the scale enum name, the current year, the first 3
            // characters of ffh, its last 6 characters and "000.VCT". For ffh "ABCDEFGHIJ" this
            // takes "ABC" and "EFGHIJ". ffh shorter than 6 characters makes Substring throw.
            if (!string.IsNullOrWhiteSpace(ffh))
            {
                // MapScale must parse as an int. Enum.ToObject accepts any integer, and a value
                // that is not a defined MapScaleEnum member prints as the number itself in the
                // file name.
                savepath = Path.Combine(RootPath, "2001" + ((MapScaleEnum)Enum.ToObject(typeof(MapScaleEnum), int.Parse(vctdata.VctHead.MapScale))).ToString() + DateTime.Now.ToString("yyyy") + ffh.Substring(0, 3) + ffh.Substring(ffh.Length - 6) + "000.VCT");
            }
            else
            {
                // The code is padded so that 6- and 9-character codes both end up as 12
                // characters. A 12-character code is used as is, a 9-character code gets "000" and
                // any other length gets "000000". For example, "123456" becomes "123456000000".
                if (!string.IsNullOrEmpty(vctdata.VctHead.XZQDM))
                {
                    if (vctdata.VctHead.XZQDM.Length == 12)
                    {
                        savepath = Path.Combine(RootPath, "2001" + ((MapScaleEnum)Enum.ToObject(typeof(MapScaleEnum), int.Parse(vctdata.VctHead.MapScale))).ToString() + DateTime.Now.ToString("yyyy") + vctdata.VctHead.XZQDM + ".VCT");
                    }
                    else if (vctdata.VctHead.XZQDM.Length == 9)
                    {
                        savepath = Path.Combine(RootPath, "2001" + ((MapScaleEnum)Enum.ToObject(typeof(MapScaleEnum), int.Parse(vctdata.VctHead.MapScale))).ToString() + DateTime.Now.ToString("yyyy") + vctdata.VctHead.XZQDM + "000.VCT");
                    }
                    else
                    {
                        savepath = Path.Combine(RootPath, "2001" + ((MapScaleEnum)Enum.ToObject(typeof(MapScaleEnum), int.Parse(vctdata.VctHead.MapScale))).ToString() + DateTime.Now.ToString("yyyy") + vctdata.VctHead.XZQDM + "000000.VCT");
                    }
                }
                else
                {
                    // An empty or null XZQDM concatenates as nothing, so the name is the scale,
                    // the year and "000000.VCT".
                    savepath = Path.Combine(RootPath, "2001" + ((MapScaleEnum)Enum.ToObject(typeof(MapScaleEnum), int.Parse(vctdata.VctHead.MapScale))).ToString() + DateTime.Now.ToString("yyyy") + vctdata.VctHead.XZQDM + "000000.VCT");
                }

            }

            // FileMode.Create truncates an existing file of the same name. This writer stays open
            // for the whole export, and every section is written to it in order.
            FileStream savefilestream = new FileStream(savepath, FileMode.Create);
            StreamWriter outsw = new StreamWriter(savefilestream, Encoding.GetEncoding("gb2312"));
            StreamWriter vctvarcharsw = null;
            StreamWriter stylesw = null;

            try
            {
                // Collects the VARCHAR values that GetAttributeTohsb moves out of attribute rows.
                // It is opened before any table writer runs, because they all receive this writer,
                // and it is copied in after the attribute section.
                string vctvarcharpath = tempsavepath + "\\vctvarchar.txt";
                FileStream vctvarcharfilestream = new FileStream(vctvarcharpath, FileMode.OpenOrCreate);
                vctvarcharsw = new StreamWriter(vctvarcharfilestream, Encoding.GetEncoding("gb2312"));
                vctvarcharsw.WriteLine("VarcharBegin");


                // Opened with the StyleBegin and RepresentationBegin markers and passed to
                // WriteAnnotation. RepresentationEnd and StyleEnd are written below before the
                // file is copied into the output.
                string styletxtpath = tempsavepath + "\\vctstyle.txt";
                FileStream stylefilestrem = new FileStream(styletxtpath, FileMode.OpenOrCreate);
                stylesw = new StreamWriter(stylefilestrem, Encoding.GetEncoding("gb2312"));
                stylesw.WriteLine("StyleBegin");
                stylesw.WriteLine("RepresentationBegin");
                #region geodatabase仓储
                // The ComReleaser frees the geometry factory and both workspaces when this block
                // ends. That happens before the buffered text files are read back and
                // concatenated.
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    #region 创建临时数据库

                    string mdbtempsavepath = Path.Combine(tempsavepath, Path.GetFileName(mdbpath));
                    // Work happens on a copy. FeatureToLine may run RepairGeometry on input
                    // polygon classes in place, and the copy keeps the source .mdb unchanged.
                    // File.Copy would throw if the target existed, which the fresh GUID folder
                    // rules out.
                    File.Copy(mdbpath, mdbtempsavepath);

                    IGeometryFactory3 geometryFactory = new GeometryEnvironmentClass() as IGeometryFactory3;
                    AccessWorkspaceFactory inaccessWorkspaceFactory = new AccessWorkspaceFactoryClass();
                    IWorkspace pInWorkSpace = inaccessWorkspaceFactory.OpenFromFile(mdbtempsavepath, 0);
                    FileGDBWorkspaceFactory fileGDBWorkspaceFactory = new FileGDBWorkspaceFactoryClass();
                    // temp.gdb receives the "_JX" line layers produced by polygon-to-line
                    // conversion. Those layers also get the OBJECTID2 field written back by
                    // SetLineObjectid.
                    IWorkspaceName pWorkspaceName = fileGDBWorkspaceFactory.Create(tempsavepath, "temp.gdb", null, 0);
                    IFeatureWorkspace pOutFeatureWorkSpace = (pWorkspaceName as IName).Open() as IFeatureWorkspace;

                    comReleaser.ManageLifetime(geometryFactory);
                    comReleaser.ManageLifetime(fileGDBWorkspaceFactory);
                    comReleaser.ManageLifetime(pWorkspaceName);
                    comReleaser.ManageLifetime(pOutFeatureWorkSpace);
                    comReleaser.ManageLifetime(pInWorkSpace);

                    IFeatureWorkspace pInFeatureWorkSpace = pInWorkSpace as IFeatureWorkspace;

                    #endregion
                    #region 取值并保存

                    LogHelper.WriteLogToFile("=============开始写入头部信息==============");
                    // Must run first. Besides writing the head, it fills VctHead.Parameters, the
                    // extent and the date from the data.
                    WriteHead(vctdata, outsw, pInFeatureWorkSpace);//写入VCT头文件
                    LogHelper.WriteLogToFile("=============开始写入要素类型集合==============");
                    #region 要素类型集合
                    // These two sections are written by VctVectorData from its own lists. This
                    // class only fixes their place between the head and the geometry sections.
                    vctdata.FeatureCodeTypeWriter(outsw);
                    #endregion
                    LogHelper.WriteLogToFile("=============开始写入属性表结构==============");
                    #region 属性表结构
                    vctdata.TableStructureWriter(outsw);
                    #endregion

                    LogHelper.WriteLogToFile("=============开始写入点图层对象==============");
                    // Each geometry writer creates the <table>.txt buffer for its tables. The
                    // concatenation loop below relies on those buffers existing.
                    WritePoint(vctdata, outsw, tempsavepath, pInFeatureWorkSpace, vctvarcharsw);
                    LogHelper.WriteLogToFile("=============开始写入线图层对象==============");
                    // Writes LineBegin and the line-layer records but not LineEnd. The polygon
                    // step closes that section after adding its boundary lines, so no other writer
                    // may run between these two calls.
                    WriteLine(vctdata, outsw, tempsavepath, pInFeatureWorkSpace, geometryFactory, vctvarcharsw);
                    LogHelper.WriteLogToFile("=============开始写入面图层对象==============");
                    // Builds boundary lines into temp.gdb, writes them into the open line section,
                    // closes it, and then writes the whole polygon section.
                    WritePolygon(vctdata, outsw, tempsavepath, pInFeatureWorkSpace, pOutFeatureWorkSpace, geometryFactory, vctvarcharsw);


                    LogHelper.WriteLogToFile("=============开始写入注记图层对象==============");
                    WriteAnnotation(vctdata, outsw, tempsavepath, pInFeatureWorkSpace, geometryFactory, stylesw, vctvarcharsw);

                    LogHelper.WriteLogToFile("=============开始写入属性表数据==============");
                    #region 属性表数据
                    // Runs last. Its rows still take BSMs from the same counter, so attribute-only
                    // tables get identifiers after all geometry objects.
                    WriteNoneGeometryTable(vctdata, tempsavepath, pInFeatureWorkSpace, vctvarcharsw);
                    #endregion
                    #endregion
                }
                #endregion

                // The varchar writer and its stream must be closed before the file is reopened for
                // reading. Otherwise buffered text would be missing from the output.
                vctvarcharsw.WriteLine("VarcharEnd");
                vctvarcharsw.Flush();
                vctvarcharsw.Dispose();
                vctvarcharfilestream.Dispose();

                stylesw.WriteLine("RepresentationEnd");
                stylesw.WriteLine("StyleEnd");

                stylesw.Flush();
                stylesw.Dispose();
                stylefilestrem.Dispose();




                // The attribute section is assembled only now. Every table's rows were buffered
                // separately, which lets each table appear as one contiguous block.
                outsw.WriteLine("AttributeBegin");

                

                #region 拼接其他表数据
                // Each table's rows were buffered in <table>.txt by the geometry or plain-table
                // writers. They are concatenated here in table-structure order. A table that none
                // of those writers created would make this StreamReader throw. The files are
                // written and read back as GB2312.
                for (int i = 0; i < vctdata.TableStructureList.Count; i++)
                {
                    string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                    StreamReader sr = new StreamReader(txtpath, Encoding.GetEncoding("gb2312"));
                    String line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        outsw.WriteLine(line);
                    }
                    sr.Dispose();
                }
                #endregion

                // After AttributeEnd, the varchar block and then the style block are copied in
                // verbatim. The output ends with those two blocks.
                outsw.WriteLine("AttributeEnd");




                // Reads the varchar file back in GB2312, the same encoding it was written with.
                StreamReader vctvarcharsr = new StreamReader(vctvarcharpath, Encoding.GetEncoding("gb2312"));
                String vctvarcharline = string.Empty;
                while ((vctvarcharline = vctvarcharsr.ReadLine()) != null)
                {
                    outsw.WriteLine(vctvarcharline);
                }
                vctvarcharsr.Dispose();

                StreamReader styleline = new StreamReader(styletxtpath, Encoding.GetEncoding("gb2312"));
                String stylelineline = string.Empty;
                while ((stylelineline = styleline.ReadLine()) != null)
                {
                    outsw.WriteLine(stylelineline);
                }
                styleline.Dispose();


                // Flushing before disposal ensures the last buffered lines reach the .VCT file.
                outsw.Flush();
                outsw.Dispose();
                savefilestream.Dispose();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the caller sees the failure. The
                // finally block still closes the output file, which may be left partly written.
                LogHelper.WriteLogToFile(ex);
                throw ex;
            }
            finally
            {
                // The writers and streams are disposed again after the normal path, and disposing
                // twice has no effect. On failure, this is what closes the partly written files.
                outsw.Dispose();
                savefilestream.Dispose();
                if (vctvarcharsw != null) vctvarcharsw.Dispose();
                if (stylesw != null) stylesw.Dispose();
            }

            // The temporary folder with the .mdb copy, temp.gdb and the buffers is left in place.
            // A later run removes it only through the relative "tempvct" deletion at the start.
            return savepath;
        }

        /// <summary>
        /// Computes the combined extent of all feature classes named in FeatureCodeTypeList and
        /// takes the first spatial reference found. From a projected reference it parses the
        /// spheroid, prime meridian and projection parameters into VctHead. It then stamps the date
        /// and writes the head.
        /// </summary>
        void WriteHead(VctVectorData vctdata, StreamWriter outsw, IFeatureWorkspace pFeatureWorkSpace)
        {
            // Starting values lie beyond any real coordinate, so the first extent read replaces
            // them. Extents (0,0)-(10,10) and (5,-2)-(20,8) give a minimum of (0,-2) and a maximum
            // of (20,10).
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;

            string SpatialReferencestring = string.Empty;

            if (vctdata.FeatureCodeTypeList != null && vctdata.FeatureCodeTypeList.Count > 0)
            {
                // Each entry is opened by its AttributeTableName. An entry whose class cannot be
                // opened or read is skipped by the empty catch. A duplicate entry opens the same
                // class again, which does not change the minimum or maximum.
                foreach (var item in vctdata.FeatureCodeTypeList)
                {
                    try
                    {
                        IFeatureClass pFeatureClass = pFeatureWorkSpace.OpenFeatureClass(item.AttributeTableName);
                        try
                        {
                            IGeoDataset pGeoDataset = pFeatureClass as IGeoDataset;
                            if (pGeoDataset != null)
                            {
                                if (xmin > pGeoDataset.Extent.XMin)
                                {
                                    xmin = pGeoDataset.Extent.XMin;
                                }
                                if (ymin > pGeoDataset.Extent.YMin)
                                {
                                    ymin = pGeoDataset.Extent.YMin;
                                }
                                if (xmax < pGeoDataset.Extent.XMax)
                                {
                                    xmax = pGeoDataset.Extent.XMax;
                                }
                                if (ymax < pGeoDataset.Extent.YMax)
                                {
                                    ymax = pGeoDataset.Extent.YMax;
                                }
                                // Only the first class with a spatial reference supplies the
                                // string. Later classes never replace it, even if their reference
                                // differs.
                                if (string.IsNullOrWhiteSpace(SpatialReferencestring) && pGeoDataset.SpatialReference != null)
                                {
                                    int vcsWKID;
                                    IESRISpatialReferenceGEN2 sr2 = pGeoDataset.SpatialReference as IESRISpatialReferenceGEN2;
                                    // The exported string is the ESRI text form, for example
                                    // PROJCS[...GEOGCS[...SPHEROID[...]...]...]. The vertical WKID
                                    // output is not used.
                                    sr2.ExportToESRISpatialReference2(out SpatialReferencestring, out vcsWKID);
                                }
                            }
                        }
                        finally
                        {
                            // Released in finally, so each opened class is freed even when reading
                            // its extent throws.
                            Marshal.ReleaseComObject(pFeatureClass);
                            pFeatureClass = null;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            

            // Projection parameters are cut out of the ESRI spatial reference string by tag. Each
            // value is the second comma-separated item before the next "]", so a tag such as
            // PARAMETER["False_Easting",500000.0] yields 500000.0. If a tag is missing, IndexOf
            // gives -1 and the cut starts near the beginning of the string. The extent is also set
            // only inside this block, and only a projected system's string is read: a geographic
            // one keeps the template's head values.
            if (!string.IsNullOrEmpty(SpatialReferencestring) && SpatialReferencestring.StartsWith("PROJCS["))
            {
                string starttagxx = "SPHEROID[";
                // For SPHEROID["GRS_1980",6378137.0,298.257222101] the text up to the first "]"
                // loses its quotes and underscores, which gives GRS1980,6378137.0,298.257222101.
                int startpos = SpatialReferencestring.IndexOf(starttagxx) + starttagxx.Length;
                string tempstr = SpatialReferencestring.Substring(startpos);
                int endpos = tempstr.IndexOf("]");
                vctdata.VctHead.Spheroid = tempstr.Substring(0,endpos).Replace("\"", "").Replace("_", "");

                starttagxx = "PRIMEM[";
                // Only the text up to the first comma is kept. PRIMEM["Greenwich",0.0] therefore
                // yields Greenwich.
                startpos = SpatialReferencestring.IndexOf(starttagxx) + starttagxx.Length;
                tempstr = SpatialReferencestring.Substring(startpos);
                endpos = tempstr.IndexOf(",");
                vctdata.VctHead.PrimeMeridian = tempstr.Substring(0, endpos).Replace("\"", "");

                starttagxx = "Central_Meridian".ToLower();
                // The position is found in a lowercased copy and used on the original, which works
                // because lowercasing an ASCII string keeps every position. After the tag, the
                // text runs as ",117.0] and the cut ends at "]", so Split gives a quote and
                // "117.0". Index 1 is then the value.
                startpos = SpatialReferencestring.ToLower().IndexOf(starttagxx) + starttagxx.Length;
                tempstr = SpatialReferencestring.Substring(startpos);
                endpos = tempstr.IndexOf("]");
                string Central_Meridian = tempstr.Substring(0, endpos).Split(',')[1];

                string K0 = "0.000000";//原点比例尺系数 Scale_Factor
                string SJ = "0.000000";//三度分带的带号度 native原始坐标系meridian 到projected投影坐标系 central meridian 之间的经度差
                string EasternOffset = "0.000000";//东偏 False_Easting
                string NorthOffset = "0.000000";//北偏 False_Northing

                starttagxx = "Scale_Factor";
                // Unlike the central meridian, this and the two false-offset searches are
                // case-sensitive and match the tag exactly as written.
                startpos = SpatialReferencestring.IndexOf(starttagxx) + starttagxx.Length;
                tempstr = SpatialReferencestring.Substring(startpos);
                endpos = tempstr.IndexOf("]");
                string Scale_Factor = tempstr.Substring(0, endpos).Split(',')[1];

                starttagxx = "False_Easting";
                startpos = SpatialReferencestring.IndexOf(starttagxx) + starttagxx.Length;
                tempstr = SpatialReferencestring.Substring(startpos);
                endpos = tempstr.IndexOf("]");
                string False_Easting = tempstr.Substring(0, endpos).Split(',')[1];

                starttagxx = "False_Northing";
                startpos = SpatialReferencestring.IndexOf(starttagxx) + starttagxx.Length;
                tempstr = SpatialReferencestring.Substring(startpos);
                endpos = tempstr.IndexOf("]");
                string False_Northing = tempstr.Substring(0, endpos).Split(',')[1];

                string newDK = (vctdata.VctHead.DK).ToTrim();
                // The central meridian divided by DK, rounded to a whole number. With
                // Central_Meridian 117 and DK 3, this gives 39. Math.Round uses banker's rounding,
                // so 37.5 becomes 38. A non-numeric DK or a DK of zero gives a parse error or an
                // infinite result.
                string newK = (Math.Round(float.Parse(Central_Meridian) / float.Parse(newDK), 0)).ToTrim();

                // The order is central meridian, scale factor, false easting, false northing, DK
                // and the computed quotient. With the example above and DK 3, the tail reads
                // ...,3,39.
                string parameters = Central_Meridian + "," + Scale_Factor + "," + False_Easting + "," + False_Northing + "," + newDK + "," + newK;
                vctdata.VctHead.Parameters = parameters;
                // Both corners are written as "x,y" using the current culture's default double
                // format.
                vctdata.VctHead.ExtentMin = string.Format("{0},{1}", xmin, ymin);
                vctdata.VctHead.ExtentMax = string.Format("{0},{1}", xmax, ymax);
            }


            // Today's date in yyyyMMdd form, which replaces any date already held in VctHead.
            vctdata.VctHead.Date = DateTime.Now.ToString("yyyyMMdd");
            // HeadWriter is called unconditionally. A non-projected or missing spatial reference
            // still produces a head, with whatever VctHead already held.
            vctdata.VctHead.HeadWriter(outsw);
        }
        #region 导出表数据第一步 导出点

        /// <summary>
        /// For each table whose first matching feature-code entry is POINT, all of its features are
        /// written as point records to the output. Their attribute rows go to the table's .txt
        /// buffer.
        /// </summary>
        void WritePoint(VctVectorData vctdata, StreamWriter outsw, string tempsavepath, IFeatureWorkspace pFeatureWorkSpace, StreamWriter vctvarcharsw)
        {
            outsw.WriteLine("PointBegin");
            for (int i = 0; i < vctdata.TableStructureList.Count; i++)
            {
                //判断图层围要素编码表内是否存在
                var FeatureCodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                // Only the first entry with this table name decides whether the table is treated
                // as a point table. The inner loop then re-checks each entry's own GeoType.
                if (FeatureCodetype == null || FeatureCodetype.GeoType != GeoTypeEnum.POINT)
                {
                    continue;
                }

                string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                // FileMode.Create truncates, so the buffer holds only this table's rows, framed by
                // the table name and TableEnd.
                FileStream filestream = new FileStream(txtpath, FileMode.Create);
                StreamWriter sw = new StreamWriter(filestream, Encoding.GetEncoding("gb2312"));
                sw.WriteLine(vctdata.TableStructureList[i].TableName);

                List<VctColumnItem> ColumnNameList = vctdata.TableStructureList[i].Columns;

                // Every entry naming this table opens and writes the class separately. Two such
                // entries would therefore write its features twice, each time with new BSMs.
                foreach (var item in vctdata.FeatureCodeTypeList.Where(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName))
                {
                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        if (item.GeoType != GeoTypeEnum.POINT)
                        {
                            continue;
                        }
                        IFeatureClass pInFeatureClass = null;
                        try
                        {
                            // A class that cannot be opened skips the entry silently. The buffer
                            // still receives the table name and TableEnd, so an empty block
                            // appears in the attribute section.
                            pInFeatureClass = pFeatureWorkSpace.OpenFeatureClass(item.AttributeTableName);
                        }
                        catch
                        {
                            continue;
                        }

                        if (pInFeatureClass == null)
                        {
                            continue;
                        }

                        comReleaser.ManageLifetime(pInFeatureClass);

                        // A recycling cursor reuses one feature object, so cFeature is valid only
                        // until the next NextFeature call.
                        IFeatureCursor pCursor = pInFeatureClass.Search(null, true);
                        if (pCursor == null)
                        {
                            continue;
                        }
                        comReleaser.ManageLifetime(pCursor);
                        StringBuilder hsb = new StringBuilder();
                        IFeature cFeature = null;
                        while ((cFeature = pCursor.NextFeature()) != null)
                        {
                            try
                            {
                                // Attributes are built before the object's BSM is taken, so
                                // VARCHAR values consume identifiers first. With MaxBSM 10 and one
                                // non-blank VARCHAR column, the text gets 10 and the point gets
                                // 11.
                                GetAttributeTohsb(vctdata, cFeature, vctvarcharsw, vctdata.TableStructureList[i].TableName, ColumnNameList, hsb);
                                int tempbsm = MaxBSM++;
                                //生成VCT文件
                                sw.WriteLine(tempbsm + vctdata.VctHead.Separator + Regex.Replace(hsb.ToTrim(), "[\\r\\n]", ""));
                                // The point record consists of the BSM, the feature code,
                                // "unknown", "1", the "x,y" coordinates and a "0" terminator, each
                                // on its own line.
                                outsw.WriteLine(tempbsm);
                                outsw.WriteLine(item.Code);
                                outsw.WriteLine("unknown");
                                outsw.WriteLine("1");
                                outsw.WriteLine((cFeature.Shape as IPoint).X + "," + (cFeature.Shape as IPoint).Y);
                                outsw.WriteLine("0");
                            }
                            catch (Exception ex)
                            {
                                // A failure on one feature is logged and the cursor moves on. Any
                                // lines already written for that feature stay in the output.
                                LogHelper.WriteLogToFile("VCT导出点异常:" + ex);
                            }
                        }
                    }
                }

                // Marks the end of this table's block in its buffer before the buffer is closed.
                sw.WriteLine("TableEnd");
                if (filestream != null && sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                    filestream.Dispose();
                }
            }
            outsw.WriteLine("PointEnd");
        }

        /// <summary>
        /// Builds one attribute row in hsb: the values in ColumnNameList order, joined by
        /// VctHead.Separator. N columns always produce N-1 separators, so positions stay aligned
        /// even when fields are missing or null.
        /// </summary>
        void GetAttributeTohsb(VctVectorData vctdata, IRow cFeature, StreamWriter vctvarcharsw, string tablename, List<VctColumnItem> ColumnNameList, StringBuilder hsb)
        {
            // The same builder is reused for every row of a table, so it must be emptied first.
            hsb.Clear();

            for (int i = 0; i < ColumnNameList.Count; i++)
            {
                int vctcolumnIndex = cFeature.Fields.FindField(ColumnNameList[i].ColumnName);
                if (vctcolumnIndex == -1)
                {
                    // A column absent from the row still gets its separator. Columns A, B and C
                    // with B missing yield "a", separator, separator, "c".
                    if (i < ColumnNameList.Count - 1)
                    {
                        hsb.Append(vctdata.VctHead.Separator);
                    }
                    continue;
                }
                else
                {
                    // In the DLTB case below, the value is replaced after it is read, so the field
                    // still occupies its position as an empty value.
                    object objval = cFeature.get_Value(vctcolumnIndex);

                    // For DLTB rows, the BZ value is blanked when XZQDM starts with "22".
                    if (ColumnNameList[i].ColumnName == "BZ" && tablename == "DLTB")
                    {
                        if (vctdata.VctHead.XZQDM.ToTrim().StartsWith("22"))
                        {
                            objval = null;
                        }
                    }
                    if (objval != null)
                    {
                        // A DateTime becomes a four-digit year, two-digit month and two-digit day
                        // with no separators. Any other value in a DATE column is written as
                        // trimmed text with commas replaced.
                        if (ColumnNameList[i].ColumnType == VctColumsTypeEnum.DATE)
                        {
                            if (objval is DateTime)
                            {
                                hsb.Append(((DateTime)objval).ToString("yyyyMMdd"));
                            }
                            else
                            {
                                hsb.Append(GetReplaceDH(objval.ToTrim()));
                            }

                        }
                        else if (ColumnNameList[i].ColumnType == VctColumsTypeEnum.VARBIN)
                        {
                            // The row receives the copied file's path, or an empty string when the
                            // value names no existing file.
                            VarBinFileCoby(tablename, hsb, objval);
                        }
                        else if (ColumnNameList[i].ColumnType == VctColumsTypeEnum.VARCHAR)
                        {
                            // A non-blank VARCHAR value is written to the varchar file as three
                            // lines: a new BSM, the text with commas replaced, and the separator.
                            // The row holds only that BSM. A blank value leaves the field empty
                            // and consumes no BSM.
                            if (objval != null && !string.IsNullOrEmpty(objval.ToTrim().TrimEnd()))
                            {
                                int hstemp = MaxBSM++;
                                vctvarcharsw.WriteLine(hstemp);
                                vctvarcharsw.WriteLine(GetReplaceDH(objval.ToTrim()));
                                vctvarcharsw.WriteLine(vctdata.VctHead.Separator);
                                hsb.Append(hstemp);
                            }
                            else
                            {
                                hsb.Append("");
                            }
                        }
                        else
                        {
                            // Every other column type is written as trimmed text with commas
                            // turned into "&".
                            hsb.Append(GetReplaceDH(objval.ToTrim()));
                        }
                    }
                }
                // A separator follows every column except the last, so no row ends with a trailing
                // separator.
                if (i < ColumnNameList.Count - 1)
                {
                    hsb.Append(vctdata.VctHead.Separator);
                }
            }
        }

        /// <summary>
        /// Each comma becomes "&amp;", so "a,b,c" turns into "a&amp;b&amp;c".
        /// </summary>
        string GetReplaceDH(string inputstr)
        {
            return inputstr.Replace(",", "&");
        }

        #endregion


        #region 导出表数据第一步 导出线
        /// <summary>
        /// Follows the same table and entry loop as WritePoint for LINE tables, but writes each
        /// line's vertices taken from its WKB. It opens the line section without closing it.
        /// </summary>
        void WriteLine(VctVectorData vctdata, StreamWriter outsw, string tempsavepath, IFeatureWorkspace pFeatureWorkSpace, IGeometryFactory3 factory, StreamWriter vctvarcharsw)
        {
            outsw.WriteLine("LineBegin");
            for (int i = 0; i < vctdata.TableStructureList.Count; i++)
            {
                try
                {
                    //判断图层围要素编码表内是否存在
                    var FeatureCodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                    if (FeatureCodetype == null || FeatureCodetype.GeoType != GeoTypeEnum.LINE)
                    {
                        continue;
                    }

                    string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                    // FileMode.Create truncates the table's buffer before the name line and rows
                    // are written.
                    FileStream filestream = new FileStream(txtpath, FileMode.Create);
                    StreamWriter sw = new StreamWriter(filestream, Encoding.GetEncoding("gb2312"));
                    sw.WriteLine(vctdata.TableStructureList[i].TableName);

                    List<VctColumnItem> ColumnNameList = vctdata.TableStructureList[i].Columns;

                    foreach (var item in vctdata.FeatureCodeTypeList.Where(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName))
                    {
                        using (ComReleaser comReleaser = new ComReleaser())
                        {
                            if (item.GeoType != GeoTypeEnum.LINE)
                            {
                                continue;
                            }
                            IFeatureClass pInFeatureClass = null;
                            try
                            {
                                pInFeatureClass = pFeatureWorkSpace.OpenFeatureClass(item.AttributeTableName);
                            }
                            catch
                            {
                                continue;
                            }

                            if (pInFeatureClass == null)
                            {
                                continue;
                            }

                            comReleaser.ManageLifetime(pInFeatureClass);

                            IFeatureCursor pCursor = pInFeatureClass.Search(null, true);
                            if (pCursor == null)
                            {
                                continue;
                            }
                            comReleaser.ManageLifetime(pCursor);
                            StringBuilder hsb = new StringBuilder();
                            IFeature cFeature = null;
                            while ((cFeature = pCursor.NextFeature()) != null)
                            {
                                try
                                {
                                    // As in the point writer, attribute VARCHARs take their BSMs
                                    // before the line record's own BSM.
                                    GetAttributeTohsb(vctdata, cFeature, vctvarcharsw, vctdata.TableStructureList[i].TableName, ColumnNameList, hsb);
                                    int tempbsm = MaxBSM++;
                                    //生成VCT文件
                                    sw.WriteLine(tempbsm + vctdata.VctHead.Separator + Regex.Replace(hsb.ToTrim(), "[\\r\\n]", ""));
                                    // The line record consists of the BSM, the code, "unknown",
                                    // two "1" lines and "11", followed by the vertex count, one
                                    // "x,y" line per vertex and a "0" terminator.
                                    outsw.WriteLine(tempbsm);
                                    outsw.WriteLine(item.Code);
                                    outsw.WriteLine("unknown");
                                    outsw.WriteLine("1");
                                    outsw.WriteLine("1");
                                    outsw.WriteLine("11");

                                    // The shape is converted to WKB by the ArcObjects factory and
                                    // parsed by WKBConvertor. Only LineString.points is read. When
                                    // it is null, no count or coordinates are written and the
                                    // record goes straight to its terminator.
                                    byte[] WKBSource = (byte[])factory.CreateWkbVariantFromGeometry(cFeature.Shape);
                                    WKBGeometry ws_line = WKBConvertor.FromWKB(WKBSource);
                                    if (ws_line.LineString.points != null)
                                    {
                                        outsw.WriteLine(ws_line.LineString.points.Length);
                                        for (int k = 0; k < ws_line.LineString.points.Length; k++)
                                        {
                                            outsw.WriteLine(ws_line.LineString.points[k].x.ToString() + "," + ws_line.LineString.points[k].y.ToString());
                                        }
                                    }
                                    outsw.WriteLine("0");
                                }
                                catch (Exception ex)
                                {
                                    // Per-feature failures are logged and skipped. Errors outside
                                    // this loop, such as failing to create the buffer file, reach
                                    // the outer catch and end the export.
                                    LogHelper.WriteLogToFile("VCT线导出异常:" + ex);
                                }
                            }
                        }
                    }
                    sw.WriteLine("TableEnd");
                    if (filestream != null && sw != null)
                    {
                        sw.Flush();
                        sw.Dispose();
                        filestream.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion


        #region 导出表数据第一步 导出面
        #region 插入面数据
        /// <summary>
        /// Handles every POLYGON table in two stages per class. First it converts the polygons to
        /// "_JX" boundary lines, writes them into the open line section with fresh BSMs, and
        /// indexes them by polygon OBJECTID. Then each polygon is written to polygon.txt as a list
        /// of signed boundary-line BSMs. Afterwards LineEnd is written, and the buffered polygon
        /// section follows.
        /// </summary>
        void WritePolygon(VctVectorData vctdata, StreamWriter outsw, string tempsavepath, IFeatureWorkspace pInFeatureWorkSpace, IFeatureWorkspace pOutFeatureWorkSpace, IGeometryFactory3 factory, StreamWriter vctvarcharsw)
        {
            // The polygon section is buffered because the boundary lines must go to outsw first,
            // while the line section is still open.
            string polygonpath = tempsavepath + "\\polygon.txt";

            FileStream polygonfilestream = new FileStream(polygonpath, FileMode.Create);
            StreamWriter polygonsw = new StreamWriter(polygonfilestream, Encoding.GetEncoding("gb2312"));
            //写入面
            for (int i = 0; i < vctdata.TableStructureList.Count; i++)
            {
                //判断图层围要素编码表内是否存在
                var FeatureCodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                if (FeatureCodetype == null || FeatureCodetype.GeoType != GeoTypeEnum.POLYGON)
                {
                    continue;
                }
                LogHelper.WriteLogToFile(string.Format("=============开始写入面层【{0}】对象==============", vctdata.TableStructureList[i].TableName));
                int featurecount = 0;
                string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                // OpenOrCreate does not truncate. The buffer starts empty only because the temp
                // folder is new for this run.
                FileStream filestream = new FileStream(txtpath, FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(filestream, Encoding.GetEncoding("gb2312"));
                sw.WriteLine(vctdata.TableStructureList[i].TableName);
                List<VctColumnItem> ColumnNameList = vctdata.TableStructureList[i].Columns;
                var vctfctype = vctdata.FeatureCodeTypeList.Where(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                foreach (var item in vctfctype)
                {
                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        if (item.GeoType != GeoTypeEnum.POLYGON)
                        {
                            continue;
                        }
                        IFeatureClass pInFeatureClass = null;
                        try
                        {
                            LogHelper.WriteLogToFile(string.Format("正在写入【{0}】层数据", item.AttributeTableName));

                            pInFeatureClass = pInFeatureWorkSpace.OpenFeatureClass(item.AttributeTableName);
                        }
                        catch
                        {
                            continue;
                        }

                        if (pInFeatureClass == null)
                        {
                            continue;
                        }

                        comReleaser.ManageLifetime(pInFeatureClass);

                        // Maps each polygon OBJECTID to the boundary segments that have it as
                        // their left or right FID.
                        Dictionary<long, List<TopoJXEntity>> allline = null;
                        // Remains null here, so each polygon looks up only its own OBJECTID in
                        // allline.
                        Dictionary<long, List<long>> zddltb = null;
                        StringBuilder hsb = new StringBuilder();
                        featurecount = 0;

                        // An empty class is skipped before conversion, so no "_JX" layer is
                        // created for it.
                        if (pInFeatureClass.FeatureCount(null) > 0)
                        {
                            try
                            {
                                #region 面转线及关系表构建
                                LogHelper.WriteLogToFile(string.Format("正在将【{0}】层进行面转线处理", item.AttributeTableName));

                                // Builds the "_JX" layer once per layer name and writes its lines
                                // to outsw. The segment index is built on every call.
                                allline = GetPloygonCPlineFc(pInFeatureClass, pInFeatureWorkSpace, pOutFeatureWorkSpace, item.AttributeTableName, factory, outsw);
                                #endregion

                                if (allline == null || allline.Count == 0)
                                {
                                    // With no segments no polygon could be written, so the class
                                    // is skipped. Its buffer still gets the table name and
                                    // TableEnd.
                                    LogHelper.WriteLogToFile(vctdata.TableStructureList[i].TableName + " 面对应线图层为空！");
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Conversion failures are logged and only this class is skipped.
                                // The export goes on with the next entry.
                                LogHelper.WriteLogToFile(ex);
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }

                        LogHelper.WriteLogToFile(string.Format("正在将面层数据写入VCT"));
                        // A second cursor over the polygons, now that allline is ready. Its
                        // lifetime is managed by the same releaser as the class.
                        IFeatureCursor pCursor = pInFeatureClass.Search(null, true);
                        comReleaser.ManageLifetime(pCursor);
                        IFeature cFeature = null;
                        string tablename = vctdata.TableStructureList[i].TableName;
                        while ((cFeature = pCursor.NextFeature()) != null)
                        {
                            featurecount++;
                            // Null or empty shapes are skipped before any BSM or attribute row is
                            // produced for them.
                            if (cFeature.Shape == null || cFeature.Shape.IsEmpty)
                            {
                                continue;
                            }
                            
                            // allline is passed by ref because the per-polygon writer removes
                            // same-sided segments from it. Any exception thrown there is not
                            // caught in this loop and ends the whole export.
                            WritePolygon(vctdata, vctvarcharsw, polygonsw, tablename, sw, ColumnNameList, item, zddltb, hsb, cFeature, ref allline);
                        }
                    }
                }


                sw.WriteLine("TableEnd");
                LogHelper.WriteLogToFile(string.Format("=============面层【{0}】对象写入完成==============", vctdata.TableStructureList[i].TableName));
                if (filestream != null && sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                    filestream.Dispose();
                }
            }

            // polygon.txt must be closed before it is reopened for reading below.
            if (polygonfilestream != null)
            {
                polygonsw.Flush();
                polygonsw.Dispose();
                polygonfilestream.Dispose();
            }

            // Closes the line section that WriteLine opened, now that every boundary line has been
            // written.
            outsw.WriteLine("LineEnd");
            outsw.WriteLine("PolygonBegin");

            StreamReader polygonline = new StreamReader(polygonpath, Encoding.GetEncoding("gb2312"));
            String polygonlineline = string.Empty;
            while ((polygonlineline = polygonline.ReadLine()) != null)
            {
                outsw.WriteLine(polygonlineline);
            }
            polygonline.Dispose();
            outsw.WriteLine("PolygonEnd");
        }

        /// <summary>
        /// Writes one polygon record to polygonsw and its attribute row to sw. The record is made
        /// of the BSM, the code, "unknown", "100", a label point and "21", then the count and the
        /// signed boundary BSMs, eight per line, and a "0" terminator.
        /// </summary>
        void WritePolygon(VctVectorData vctdata,StreamWriter vctvarcharsw,StreamWriter polygonsw, string tablename, StreamWriter sw, List<VctColumnItem> ColumnNameList, VctFeatureCodeEntity item, Dictionary<long, List<long>> zddltb, StringBuilder hsb, IFeature cFeature,ref Dictionary<long, List<TopoJXEntity>> dicline)
        {
            try
            {
                #region 输出Polygon
                // The OBJECTID value is the key into dicline. A class without an OBJECTID field
                // makes get_Value throw, which is logged and rethrown.
                long sourceobjid = long.Parse(cFeature.get_Value(cFeature.Fields.FindField("OBJECTID")).ToTrim());

                List<long> tempobjids = new List<long>();
                // With a grouping dictionary, the polygon's OBJECTID selects a list of ids and a
                // missing key throws. Without one, the polygon stands alone.
                if (zddltb == null || zddltb.Count == 0)
                {
                    tempobjids.Add(sourceobjid);
                }
                else
                {
                    tempobjids = zddltb[sourceobjid];
                }


                // The same segment object is stored under both of its FIDs, so it can be collected
                // twice when both ids are in tempobjids.
                List<TopoJXEntity> boundarylines = new List<TopoJXEntity>();
                foreach (var item1 in tempobjids)
                {
                    if (dicline.ContainsKey(item1))
                    {
                        boundarylines.AddRange(dicline[item1]);
                    }
                }
                // A polygon without boundary segments returns before taking a BSM or writing an
                // attribute row, so it is absent from both sections.
                if (boundarylines.Count == 0) return;
                GetAttributeTohsb(vctdata, cFeature, vctvarcharsw, tablename, ColumnNameList, hsb);
                // As elsewhere, VARCHAR values take their BSMs before the polygon's own BSM.
                int tempbsm = MaxBSM++;
                //生成VCT文件
                sw.WriteLine(tempbsm + vctdata.VctHead.Separator + Regex.Replace(hsb.ToTrim(), "[\\r\\n]", ""));
                polygonsw.WriteLine(tempbsm);
                polygonsw.WriteLine(item.Code);
                polygonsw.WriteLine("unknown");
                polygonsw.WriteLine("100");
                try
                {
                    // Uses the label point first, then the centroid if that throws, then "0,0" as
                    // a last resort.
                    IArea outarea = cFeature.Shape as IArea;
                    polygonsw.WriteLine(outarea.LabelPoint.X + "," + outarea.LabelPoint.Y);
                }
                catch
                {
                    try
                    {
                        IArea outarea = cFeature.Shape as IArea;
                        polygonsw.WriteLine(outarea.Centroid.X + "," + outarea.Centroid.Y);
                    }
                    catch (Exception)
                    {
                        polygonsw.WriteLine("0,0");
                    }
                }

                polygonsw.WriteLine("21");

                // Distinct relies on TopoJXEntity's equality and at least drops the same object
                // collected under two ids.
                boundarylines = boundarylines.Distinct().ToList();

                // Segments whose LeftFID equals RightFID have the same polygon on both sides. Such
                // segments of matching length are removed from the shared dictionary, which affects
                // every later polygon that looks up that FID. Because of this shared edit, dicline is
                // passed by ref and polygons must be written one by one in cursor order.
                List<TopoJXEntity> cutlines = boundarylines.FindAll(x =>
                {
                    if (x.LeftFID == x.RightFID)
                    {
                        return true;
                    }
                    return false;
                });
                bool isHaveCutLine = (cutlines != null && cutlines.Count > 0);
                if (isHaveCutLine)
                {
                    foreach (var deleteTopo in cutlines)
                    {
                        // RemoveAll works on the list keyed by the shared FID. It drops every
                        // same-sided segment of equal length, including ones that were not in
                        // cutlines.
                        if (dicline.ContainsKey(deleteTopo.LeftFID))
                            dicline[deleteTopo.LeftFID].RemoveAll(x => x.LeftFID == x.RightFID && x.length == deleteTopo.length);
                    }

                    // The list is rebuilt from the edited dictionary, so removed segments are gone
                    // from this polygon's boundary.
                    boundarylines = new List<TopoJXEntity>();
                    foreach (var item1 in tempobjids)
                    {
                        if (dicline.ContainsKey(item1))
                        {
                            boundarylines.AddRange(dicline[item1]);
                        }
                    }

                    boundarylines = boundarylines.Distinct().ToList();
                }

                // Returns the signed BSMs ring by ring, with a 0 after each ring.
                List<int> wrtemp = GetPolygonToLineBSMListByTopoJXList(boundarylines, tempobjids);
                // The final ring's trailing 0 is excluded from the count and from the output,
                // while 0s between rings stay. For [5,-7,9,0,12,0], the count is 5 and the values
                // are 5,-7,9,0,12.
                polygonsw.WriteLine(wrtemp.Count - 1);
                string polygonstr = string.Empty;
                for (int k = 0; k < wrtemp.Count - 1; k++)
                {
                    // A new output line starts every eight values. With 10 values, items 0 to 7 go
                    // on one line and items 8 and 9 on the next.
                    if (k > 0 && k % 8 == 0)
                    {
                        polygonsw.WriteLine(polygonstr.TrimEnd(','));
                        polygonstr = wrtemp[k] + ",";
                    }
                    else
                    {
                        polygonstr = polygonstr + wrtemp[k] + ",";
                    }
                }

                // Writes the last, possibly shorter, group without its trailing comma.
                polygonsw.WriteLine(polygonstr.TrimEnd(','));

                polygonsw.WriteLine("0");
                #endregion
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown, which ends the export through the caller's
                // catch.
                LogHelper.WriteLogToFile("VCT导出面异常:" + ex);
                throw ex;
            }
        }

        /// <summary>
        /// Groups ids by the value in the second field. Rows (id 3, key 1) and (id 4, key 1) give
        /// {1: [3, 4]}. Values that do not parse as long throw.
        /// </summary>
        void AddZDDLTB(Dictionary<long, List<long>> zddltb, IFeature zddltbFeature, int fidindex, int fidindex2)
        {
            long id = long.Parse(zddltbFeature.get_Value(fidindex).ToTrim());
            long DLTBfid = long.Parse(zddltbFeature.get_Value(fidindex2).ToTrim());
            if (!zddltb.ContainsKey(DLTBfid))
            {
                zddltb.Add(DLTBfid, new List<long>());
            }
            zddltb[DLTBfid].Add(id);
        }

        /// <summary>
        /// Filters the segments to the boundary of the id group, chains them end to end into rings,
        /// and returns each ring's BSMs followed by 0. A BSM is negated when its segment is walked
        /// from EndPoint to BeginPoint.
        /// </summary>
        List<int> GetPolygonToLineBSMListByTopoJXList(List<TopoJXEntity> flist,List<long> objectidlist)
        {
            //过滤同一性线
            List<TopoJXEntity> filterflist = new List<TopoJXEntity>();
            foreach (TopoJXEntity item in flist)
            {
                 int leftIndex= objectidlist.IndexOf(item.LeftFID);
                 int rightIndex = objectidlist.IndexOf(item.RightFID);
                 // A segment with both sides in the id group, including one whose left and right
                 // FID are equal, does not bound the group and is dropped.
                 if (leftIndex >= 0 && rightIndex >= 0)
                 {
                     continue;
                 }
                 else
                 {
                     // IsBegin is set on the shared TopoJXEntity, so it holds this call's value
                     // for whichever polygon last used the segment. Here it is true when the group
                     // lies on the segment's right.
                     if (rightIndex >= 0)
                     {
                         item.IsBegin = true;
                     }
                     else
                     {
                         item.IsBegin = false;
                     }
                     // Equal segments are kept only once, so a segment reached through two ids is
                     // not chained twice.
                     if (filterflist.FindIndex(p => p.Equals(item)) < 0)
                     {
                         filterflist.Add(item);
                     }
                 }
            }

            List<TopoPolygonEntity> polygonlist = new List<TopoPolygonEntity>();
            // Each ring starts from the first remaining segment. The loop ends once every filtered
            // segment has been placed in a ring.
            while (filterflist.Count > 0)
            {
                TopoPolygonEntity pentity = new TopoPolygonEntity();
                // XH is the ring's position: 0 for the first ring, 1 for the next.
                pentity.XH = polygonlist.Count;
                pentity.TopoJXList = new List<TopoJXEntity>();
                pentity.TopoJXList.Add(filterflist[0]);
                // The seed segment's direction flag is flipped here, and each chained segment is
                // flipped as it is added below. The output loop therefore negates ids whose flag
                // ends up true, which are the segments walked against their digitized direction.
                filterflist[0].IsBegin = !filterflist[0].IsBegin;
                filterflist.Remove(filterflist[0]);
                while (filterflist.Count > 0)
                {
                    if (pentity.TopoJXList.Count > 1)
                    {
                        // After the flip, a true IsBegin means the segment is walked from EndPoint
                        // to BeginPoint. start is where the first segment is entered and end is
                        // where the last one is left, and the ring is closed when they meet.
                        Point2D start = (pentity.TopoJXList[0].IsBegin ? pentity.TopoJXList[0].EndPoint : pentity.TopoJXList[0].BeginPoint);
                        Point2D end = (pentity.TopoJXList[pentity.TopoJXList.Count - 1].IsBegin ? pentity.TopoJXList[pentity.TopoJXList.Count - 1].BeginPoint : pentity.TopoJXList[pentity.TopoJXList.Count - 1].EndPoint);
                        if (start.Equals(end))
                        {
                            break;
                        }
                    }
                    else if (pentity.TopoJXList.Count == 1)
                    {
                        // A single segment that begins and ends at the same point is already a
                        // closed ring.
                        if (pentity.TopoJXList[0].BeginPoint.Equals(pentity.TopoJXList[0].EndPoint))
                        {
                            break;
                        }
                    }

                    TopoJXEntity lasttopo = pentity.TopoJXList[pentity.TopoJXList.Count - 1];
                    // The walk continues from where the last segment was left: its BeginPoint if
                    // reversed, otherwise its EndPoint.
                    Point2D equalspoint = lasttopo.BeginPoint;
                    if (!lasttopo.IsBegin)
                    {
                        equalspoint = lasttopo.EndPoint;
                    }

                    // A segment beginning at that point and lying right of the group is walked
                    // forward. Otherwise a segment ending there with the group on its left is
                    // walked backward. For example, A (BSM 10, (0,0) to (1,0), group on the right)
                    // seeds a ring. B (BSM 11, (0,0) to (1,0), group on the left) is then picked
                    // by its end and reversed, which closes the ring as [10, -11, 0].
                    TopoJXEntity topo = filterflist.Where(x => x.BeginPoint.Equals(equalspoint) && x.IsBegin).FirstOrDefault();
                    if (topo == null)
                    {
                        topo = filterflist.Where(x => x.EndPoint.Equals(equalspoint) && !x.IsBegin).FirstOrDefault();
                    }
                    if (topo == null)
                    {
                        // When no segment connects, the ring stays open and is kept as it is. The
                        // next segment then seeds a new ring.
                        break;
                    }
                    topo.IsBegin = !topo.IsBegin;
                    pentity.TopoJXList.Add(topo);
                    filterflist.Remove(topo);
                }
                polygonlist.Add(pentity);
            }



            List<int> result = new List<int>();
            foreach (TopoPolygonEntity pentity in polygonlist)
            {
                List<int> resulttemp = new List<int>();
                foreach (TopoJXEntity topo in pentity.TopoJXList)
                {
                    // A false IsBegin after the flips means a forward walk, which keeps the BSM
                    // positive. A true one negates it.
                    if (!topo.IsBegin)
                    {
                        resulttemp.Add(topo.BSM);
                    }
                    else
                    {
                        resulttemp.Add(topo.BSM * -1);
                    }
                }
                result.AddRange(resulttemp);
                // The 0 after each ring separates rings in the polygon record. The caller drops
                // only the very last one.
                result.Add(0);
            }
            return result;
        }
        /// <summary>
        /// For each ring, finds the first feature in flist with any vertex within 0.001 of the
        /// ring's first point. It then repeatedly appends an unused feature whose start or end
        /// touches the last point reached. Each feature contributes its fieldIndex value, negated
        /// when walked backwards. A ring's values and a 0 are added to bsmlist only if at least one
        /// feature matched.
        /// </summary>
        void WritePolygon(List<IFeature> flist, StreamWriter outsw, List<int> bsmlist,LinearRing[] linearing, IGeometryFactory3 factory, int fieldIndex, List<int> objectidlist)
        {
            foreach (LinearRing itempolygon in linearing)
            {
                List<int> bsmlisttemp = new List<int>();
                if (flist != null)
                {
                    List<Point2D> newobject = new List<Point2D>();
                    List<IFeature> alreadyfeatures = new List<IFeature>();

                    for (int i = 0; i < flist.Count; i++)
                    {
                        // LEFT_FID and RIGHT_FID must exist and parse as int. Otherwise FindField
                        // returns -1 or int.Parse throws.
                        int leftfid = int.Parse((flist[i].get_Value(flist[i].Fields.FindField("LEFT_FID"))).ToTrim());
                        int rightfid = int.Parse(flist[i].get_Value(flist[i].Fields.FindField("RIGHT_FID")).ToTrim());
                        byte[] WKBSource = (byte[])factory.CreateWkbVariantFromGeometry(flist[i].Shape);
                        WKBGeometry ws_line = WKBConvertor.FromWKB(WKBSource);
                        if (ws_line.LineString.points != null)
                        {
                            if (ws_line.LineString.points.Count(x => Math.Abs(x.x - itempolygon.points[0].x) < 0.001 && Math.Abs(x.y - itempolygon.points[0].y) < 0.001) > 0)
                            {
                                // When the group lies on the feature's right, its value stays
                                // positive and the walk continues from its last vertex. Otherwise
                                // it is negated and continues from its first vertex.
                                if (objectidlist.Count(x => x == rightfid) > 0)
                                {
                                    bsmlisttemp.Add(int.Parse((flist[i].get_Value(fieldIndex)).ToTrim()));
                                    newobject.Add(ws_line.LineString.points[ws_line.LineString.points.Length - 1]);
                                    alreadyfeatures.Add(flist[i]);
                                }
                                else
                                {
                                    bsmlisttemp.Add(int.Parse((flist[i].get_Value(fieldIndex)).ToTrim()) * -1);
                                    newobject.Add(ws_line.LineString.points[0]);
                                    alreadyfeatures.Add(flist[i]);
                                }
                                break;
                            }
                        }
                    }

                    bool doflag = true;
                    int XHcount = 0;
                    // The pass counter limits the search to flist.Count + 1 rounds, so a ring that
                    // never closes still ends the loop.
                    while (doflag && XHcount <= flist.Count)
                    {
                        XHcount++;

                        foreach (IFeature itemf in flist)
                        {
                            if (alreadyfeatures.Count(x => x == itemf) > 0)
                            {
                                continue;
                            }
                            byte[] WKBSource = (byte[])factory.CreateWkbVariantFromGeometry(itemf.Shape);
                            WKBGeometry ws_line = WKBConvertor.FromWKB(WKBSource);
                            if (ws_line.LineString.points != null)
                            {
                                // newobject and alreadyfeatures grow together, so
                                // alreadyfeatures.Count - 1 indexes the last point reached.
                                if (Math.Abs(ws_line.LineString.points[0].x - newobject[alreadyfeatures.Count - 1].x) < 0.001 && Math.Abs(ws_line.LineString.points[0].y - newobject[alreadyfeatures.Count - 1].y) < 0.001)
                                {
                                    bsmlisttemp.Add(int.Parse((itemf.get_Value(fieldIndex)).ToTrim()));
                                    newobject.Add(ws_line.LineString.points[ws_line.LineString.points.Length - 1]);
                                    alreadyfeatures.Add(itemf);
                                    break;
                                }
                                else if (Math.Abs(ws_line.LineString.points[ws_line.LineString.points.Length - 1].x - newobject[alreadyfeatures.Count - 1].x) < 0.001 && Math.Abs(ws_line.LineString.points[ws_line.LineString.points.Length - 1].y - newobject[alreadyfeatures.Count - 1].y) < 0.001)
                                {
                                    bsmlisttemp.Add(int.Parse((itemf.get_Value(fieldIndex)).ToTrim()) * -1);
                                    newobject.Add(ws_line.LineString.points[0]);
                                    alreadyfeatures.Add(itemf);
                                    break;
                                }
                            }
                        }
                        // The ring is considered closed when the last point reached lies within
                        // 0.001 in both x and y of the first point reached.
                        if (newobject.Count > 1 && Math.Abs(newobject[0].x - newobject[alreadyfeatures.Count - 1].x) < 0.001 && Math.Abs(newobject[0].y - newobject[alreadyfeatures.Count - 1].y) < 0.001)
                        {
                            doflag = false;
                        }
                    }
                }

                if (bsmlisttemp.Count > 0)
                {
                    bsmlist.AddRange(bsmlisttemp);
                    bsmlist.Add(0);
                }
            }
        }

        /// <summary>
        /// Writes each ring as its own line record with the fixed code and a fresh BSM, and adds
        /// that BSM and a 0 to bsmlist. With MaxBSM 50 and two rings, bsmlist gains 50, 0, 51, 0.
        /// </summary>
        void WritePolygonToLine(StreamWriter outsw, List<int> bsmlist, LinearRing[] linearing)
        {
            foreach (LinearRing itempolygon in linearing)
            {
                int bsm = MaxBSM++;
                outsw.WriteLine(bsm);
                outsw.WriteLine("1099000000");
                outsw.WriteLine("unknown");
                outsw.WriteLine("1");
                outsw.WriteLine("1");
                outsw.WriteLine("11");
                outsw.WriteLine(itempolygon.points.Length);
                for (int k = 0; k < itempolygon.points.Length; k++)
                {
                    outsw.WriteLine(itempolygon.points[k].x.ToString() + "," + itempolygon.points[k].y.ToString());
                }
                outsw.WriteLine("0");
                bsmlist.Add(bsm);
                bsmlist.Add(0);
            }
        }

        /// <summary>
        /// 获取面对应线的线要素集合
        /// </summary>
        Dictionary<long, List<TopoJXEntity>> GetPloygonCPlineFc(IFeatureClass inFeatureclass, IFeatureWorkspace pInFeatureWorkSpace, IFeatureWorkspace pOutFeatureWorkSpace, string polygonlayername, IGeometryFactory3 factory, StreamWriter outsw)
        {
            // The line layer is named after the polygon layer, so "DLTB" becomes "DLTB_JX" in the
            // output workspace.
            string linelayername = polygonlayername + "_JX";
            if (ploygontolinelayernamelist == null)
            {
                ploygontolinelayernamelist = new List<string>();
            }
            IFeatureClass pLineFeatureClass = null;

            // Each "_JX" line layer is built and its lines written to the output only once per
            // export. Later polygon tables sharing the same layer name reuse the existing
            // feature class. Without this check the boundary lines would be emitted twice and get
            // new BSM values that no longer match OBJECTID2.
            if (ploygontolinelayernamelist.Count(x => x == linelayername) == 0)
            {
                // Conversion overwrites any existing layer of that name. SetLineObjectid then
                // writes each line to the line section and stores its BSM in OBJECTID2.
                FeatureToLine(inFeatureclass, pOutFeatureWorkSpace, linelayername);
                pLineFeatureClass = pOutFeatureWorkSpace.OpenFeatureClass(linelayername);
                LogHelper.WriteLogToFile(string.Format("正在将生成的线层数据写入VCT"));
                SetLineObjectid(factory, outsw, pLineFeatureClass);
                ploygontolinelayernamelist.Add(linelayername);
            }
            else
            {
                pLineFeatureClass = pOutFeatureWorkSpace.OpenFeatureClass(linelayername);
            }

            if (pLineFeatureClass == null)
            {
                return null;
            }

            // Built afresh on every call from OBJECTID2 and the left and right FIDs, including
            // when the layer already existed.
            Dictionary<long, List<TopoJXEntity>> allline = new Dictionary<long, List<TopoJXEntity>>();
            using (ComReleaser comReleaser = new ComReleaser())
            {
                IFeatureCursor pCursor = pLineFeatureClass.Search(null, true);
                IFeature cFeature = pCursor.NextFeature();
                comReleaser.ManageLifetime(pLineFeatureClass);
                comReleaser.ManageLifetime(pCursor);
                comReleaser.ManageLifetime(cFeature);
                IFields fields = pLineFeatureClass.Fields;
                // OBJECTID2 holds the BSM that SetLineObjectid wrote. The FID fields link each
                // line to the polygons on either side.
                int objectid2index = fields.FindField("OBJECTID2");
                int leftfidindex = fields.FindField("Left_FID");
                int rightfidindex = fields.FindField("RIGHT_FID");
                int lengthindex = fields.FindField("SHAPE_Length");
                while (cFeature != null)
                {
                    AddTopoJXEntity(allline, cFeature, objectid2index, leftfidindex, rightfidindex, lengthindex, factory);
                    cFeature = pCursor.NextFeature();
                }
            }
            return allline;
        }

        /// <summary>
        /// Adds one segment under its left FID and under its right FID when each is above zero. A
        /// segment with equal FIDs is therefore added twice to the same list. Lines with fewer than
        /// two WKB points are ignored.
        /// </summary>
        void AddTopoJXEntity(Dictionary<long, List<TopoJXEntity>> resultdic, IFeature cFeature, int objectid2index, int leftfidindex, int rightfidindex, int lengthfidindex, IGeometryFactory3 factory)
        {
            byte[] WKBSource = (byte[])factory.CreateWkbVariantFromGeometry(cFeature.Shape);
            WKBGeometry ws_line = WKBConvertor.FromWKB(WKBSource);
            if (ws_line.LineString.points != null && ws_line.LineString.points.Length > 1)
            {
                TopoJXEntity topo = new TopoJXEntity();
                topo.BSM = int.Parse(cFeature.get_Value(objectid2index).ToTrim());
                topo.LeftFID = long.Parse(cFeature.get_Value(leftfidindex).ToTrim());
                topo.RightFID = long.Parse(cFeature.get_Value(rightfidindex).ToTrim());
                topo.length = double.Parse(cFeature.get_Value(lengthfidindex).ToTrim());
                topo.BeginPoint = ws_line.LineString.points[0];
                topo.EndPoint = ws_line.LineString.points[ws_line.LineString.points.Length - 1];
                // The second vertex is stored as Centroid. For a two-point line this is the end
                // point.
                topo.Centroid = ws_line.LineString.points[1];
                if (topo.LeftFID > 0)
                {
                    if (!resultdic.ContainsKey(topo.LeftFID))
                    {
                        resultdic.Add(topo.LeftFID, new List<TopoJXEntity>());
                    }
                    resultdic[topo.LeftFID].Add(topo);
                }
                if (topo.RightFID > 0)
                {
                    if (!resultdic.ContainsKey(topo.RightFID))
                    {
                        resultdic.Add(topo.RightFID, new List<TopoJXEntity>());
                    }
                    resultdic[topo.RightFID].Add(topo);
                }
            }
        }

        /// <summary>
        /// Unions the ZD and DLTB classes of the input workspace into "ZDDLTB" in the output
        /// workspace, keeping all attributes. It then converts the union to a line layer named
        /// layername. Returns true or throws.
        /// </summary>
        public bool FeatureToLineByDLTBAndZD2(IFeatureWorkspace pInFeatureWorkSpace, IFeatureWorkspace pOutFeatureWorkSpace, string layername)
        {
            try
            {
                IFeatureClass zdFeatureClass = pInFeatureWorkSpace.OpenFeatureClass("ZD");
                IFeatureClass dltbFeatureClass = pInFeatureWorkSpace.OpenFeatureClass("DLTB");
                string zddatasetname = string.Empty;
                string dltbdatasetname = string.Empty;
                // A class inside a feature dataset needs the dataset name in its path, for example
                // <workspace>\<dataset>\ZD.
                if (zdFeatureClass.FeatureDataset != null)
                {
                    zddatasetname = zdFeatureClass.FeatureDataset.Name + "\\";
                }
                if (dltbFeatureClass.FeatureDataset != null)
                {
                    dltbdatasetname = dltbFeatureClass.FeatureDataset.Name + "\\";
                }
                string unionname = "ZDDLTB";
                List<string> inputs = new List<string>();
                inputs.Add((pInFeatureWorkSpace as IWorkspace).PathName + "\\" + zddatasetname + "ZD");
                inputs.Add((pInFeatureWorkSpace as IWorkspace).PathName + "\\" + dltbdatasetname + "DLTB");
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    Geoprocessor gp = new Geoprocessor();
                    comReleaser.ManageLifetime(gp);
                    gp.OverwriteOutput = true;
                    ESRI.ArcGIS.AnalysisTools.Union union = new ESRI.ArcGIS.AnalysisTools.Union();
                    comReleaser.ManageLifetime(union);
                    // Each input path is wrapped in single quotes and the paths are joined with
                    // ";", which gives 'pathA';'pathB'.
                    union.in_features = "'" + string.Join("';'", inputs) + "'";
                    union.join_attributes = "ALL";
                    union.out_feature_class = (pOutFeatureWorkSpace as IWorkspace).PathName + "\\" + unionname;
                    IGeoProcessorResult result = (IGeoProcessorResult)gp.Execute(union, null);
                    comReleaser.ManageLifetime(result);
                    // A missing or unsuccessful result logs the geoprocessor messages and aborts
                    // with an exception.
                    if (result == null || result.Status != esriJobStatus.esriJobSucceeded)
                    {
                        ReturnMessages(gp);
                        throw new Exception("合并发生错误！");
                    }
                }
                IFeatureClass unionFeatureClass = pOutFeatureWorkSpace.OpenFeatureClass(unionname);
                FeatureToLine(unionFeatureClass, pOutFeatureWorkSpace, layername);
                if (Marshal.IsComObject(unionFeatureClass)) Marshal.ReleaseComObject(unionFeatureClass);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs PolygonToLine from ifc into the output workspace. If the first attempt fails,
        /// RepairGeometry is run on ifc and the conversion is tried once more. A second failure, or
        /// a failed repair, throws. The method never returns false.
        /// </summary>
        public bool FeatureToLine(IFeatureClass ifc, IFeatureWorkspace pOutFeatureWorkSpace, string layername)
        {
            try
            {
                bool isrepaired = false;
                bool retry = true;
                while (retry)
                {
                    retry = false;
                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        Geoprocessor gp = new Geoprocessor();
                        comReleaser.ManageLifetime(gp);
                        gp.OverwriteOutput = true;
                        ESRI.ArcGIS.DataManagementTools.PolygonToLine polygonToLine = new ESRI.ArcGIS.DataManagementTools.PolygonToLine();
                        comReleaser.ManageLifetime(polygonToLine);
                        polygonToLine.in_features = ifc;
                        // OverwriteOutput is set, so an existing layer with this name is replaced.
                        polygonToLine.out_feature_class = (pOutFeatureWorkSpace as IWorkspace).PathName + "\\" + layername;
                        IGeoProcessorResult result = (IGeoProcessorResult)gp.Execute(polygonToLine, null);
                        comReleaser.ManageLifetime(result);
                        if (result == null || result.Status != esriJobStatus.esriJobSucceeded)
                        {
                            ReturnMessages(gp);
                            if (!isrepaired)
                            {
                                // The repair runs at most once, so a class that still fails after
                                // repair cannot loop forever.
                                isrepaired = true;
                                ESRI.ArcGIS.DataManagementTools.RepairGeometry repairGeometry = new ESRI.ArcGIS.DataManagementTools.RepairGeometry();
                                comReleaser.ManageLifetime(repairGeometry);
                                repairGeometry.in_features = ifc;
                                repairGeometry.out_feature_class = ifc;
                                result = (IGeoProcessorResult)gp.Execute(repairGeometry, null);
                                comReleaser.ManageLifetime(result);
                                if (result == null || result.Status != esriJobStatus.esriJobSucceeded)
                                {
                                    ReturnMessages(gp);
                                    throw new Exception(layername + "面转线发生异常、修复发生异常");
                                }
                                retry = true;
                                // continue leaves the using block, which frees this geoprocessor.
                                // The while condition then starts a new attempt with a fresh one.
                                continue;
                            }
                            throw new Exception("面转线发生异常");
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Ensures an integer OBJECTID2 field, then walks the lines with an update cursor. Each
        /// line gets a fresh BSM stored in the field and written as a line record.
        /// GetPloygonCPlineFc later reads these BSMs back to refer to the lines from polygons.
        /// </summary>
        void SetLineObjectid(IGeometryFactory3 factory, StreamWriter outsw, IFeatureClass pFeatureClass)
        {
            if (pFeatureClass.Fields.FindField("OBJECTID2") == -1)
            {
                IFieldEdit fieldEdit = new FieldClass();
                fieldEdit.Name_2 = "OBJECTID2";
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                pFeatureClass.AddField(fieldEdit as IField);
            }
            using (ComReleaser comReleaser = new ComReleaser())
            {
                IFeatureCursor pUpdateCursor = pFeatureClass.Update(null, true);
                IFeature cFeature = pUpdateCursor.NextFeature();
                comReleaser.ManageLifetime(pUpdateCursor);
                comReleaser.ManageLifetime(cFeature);
                IFields fields = pFeatureClass.Fields;
                int fieldIndex = fields.FindField("OBJECTID2");
                while (cFeature != null)
                {
                    SetLineFeature(factory, outsw, cFeature, fieldIndex);
                    // UpdateFeature writes the new OBJECTID2 back. Without it, the stored value
                    // would not match the BSM written to the line section.
                    pUpdateCursor.UpdateFeature(cFeature);
                    cFeature = pUpdateCursor.NextFeature();
                }
            }
        }

        /// <summary>
        /// Uses the same record layout as WriteLine with a fixed code string. The BSM is assigned
        /// to the feature before its record is written.
        /// </summary>
        void SetLineFeature(IGeometryFactory3 factory, StreamWriter outsw, IFeature cFeature, int fieldIndex)
        {
            int bsm = MaxBSM++;
            cFeature.set_Value(fieldIndex, bsm);
            outsw.WriteLine(bsm);
            outsw.WriteLine("1099000000");
            outsw.WriteLine("unknown");
            outsw.WriteLine("1");
            outsw.WriteLine("1");
            outsw.WriteLine("11");
            byte[] WKBSource = (byte[])factory.CreateWkbVariantFromGeometry(cFeature.Shape);
            WKBGeometry ws_line = WKBConvertor.FromWKB(WKBSource);
            if (ws_line.LineString.points != null)
            {
                outsw.WriteLine(ws_line.LineString.points.Length);
                for (int k = 0; k < ws_line.LineString.points.Length; k++)
                {
                    outsw.WriteLine(ws_line.LineString.points[k].x.ToString() + "," + ws_line.LineString.points[k].y.ToString());
                }
            }
            outsw.WriteLine("0");
        }

        /// <summary>
        /// Joins every geoprocessor message, each prefixed with "$" and followed by two newlines,
        /// logs the text and returns it. Two messages give "$m0\n\n$m1\n\n".
        /// </summary>
        string ReturnMessages(Geoprocessor gp)
        {
            string messages = "";
            if (gp.MessageCount > 0)
            {
                for (int count = 0; count <= gp.MessageCount - 1; count++)
                {
                    messages += "$" + gp.GetMessage(count) + "\n\n";
                }
            }
            LogHelper.WriteLogToFile(messages);
            return messages;
        }

        #endregion
        #endregion

        #region 导出注记
        /// <summary>
        /// For ANNOTATION tables, writes each feature's text, coordinates and angle as an
        /// annotation record and its attribute row to the table buffer. Unlike the point and line
        /// writers, every entry with the table name is processed without checking its GeoType.
        /// </summary>
        void WriteAnnotation(VctVectorData vctdata, StreamWriter outsw, string tempsavepath, IFeatureWorkspace pFeatureWorkSpace, IGeometryFactory3 factory, StreamWriter stylesw, StreamWriter vctvarcharsw)
        {
            outsw.WriteLine("AnnotationBegin");
            // Allows the "ZJ" class to be tried only once per call. Later entries that fail to
            // open are skipped.
            bool isopenzj = false;
            for (int i = 0; i < vctdata.TableStructureList.Count; i++)
            {
                //判断图层围要素编码表内是否存在
                var FeatureCodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                if (FeatureCodetype == null || FeatureCodetype.GeoType != GeoTypeEnum.ANNOTATION)
                {
                    continue;
                }

                string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                FileStream filestream = new FileStream(txtpath, FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(filestream, Encoding.GetEncoding("gb2312"));
                sw.WriteLine(vctdata.TableStructureList[i].TableName);

                List<VctColumnItem> ColumnNameList = vctdata.TableStructureList[i].Columns;
                var vctfctype = vctdata.FeatureCodeTypeList.Where(x => x.AttributeTableName == vctdata.TableStructureList[i].TableName);
                foreach (var item in vctfctype)
                {
                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        IFeatureClass pInFeatureClass = null;
                        try
                        {
                            pInFeatureClass = pFeatureWorkSpace.OpenFeatureClass(item.AttributeTableName);
                        }
                        catch
                        {
                            // When the named class cannot be opened, "ZJ" is tried in its place,
                            // but only the first time. If that also fails, the entry is skipped.
                            if (isopenzj)
                            {
                                continue;
                            }
                            isopenzj = true;
                            try
                            {
                                pInFeatureClass = pFeatureWorkSpace.OpenFeatureClass("ZJ");
                            }
                            catch
                            {
                                continue;
                            }
                        }

                        if (pInFeatureClass == null)
                        {
                            continue;
                        }

                        comReleaser.ManageLifetime(pInFeatureClass);

                        IFeatureCursor pCursor = pInFeatureClass.Search(null, true);
                        if (pCursor == null)
                        {
                            continue;
                        }
                        comReleaser.ManageLifetime(pCursor);
                        // The coordinates come from these attribute fields, not from the
                        // annotation geometry. If a field is absent, 0 is written for that
                        // coordinate.
                        int xzbindex = pInFeatureClass.Fields.FindField("ZJDZXJXZB");
                        int yzbindex = pInFeatureClass.Fields.FindField("ZJDZXJYZB");
                        StringBuilder hsb = new StringBuilder();
                        IFeature cFeature = null;
                        while ((cFeature = pCursor.NextFeature()) != null)
                        {
                            try
                            {
                                // A feature that is not an annotation feature makes the Annotation
                                // call throw. That failure is logged and the feature is skipped.
                                IAnnotationFeature annoFeature = cFeature as IAnnotationFeature;
                                GetAttributeTohsb(vctdata, cFeature, vctvarcharsw, vctdata.TableStructureList[i].TableName, ColumnNameList, hsb);
                                ITextElement textElement = annoFeature.Annotation as ITextElement;
                                int tempbsm = MaxBSM++;
                                //生成VCT文件
                                sw.WriteLine(tempbsm + vctdata.VctHead.Separator + Regex.Replace(hsb.ToTrim(), "[\\r\\n]", ""));
                                outsw.WriteLine(tempbsm);
                                outsw.WriteLine(item.Code);
                                outsw.WriteLine("unknown");
                                outsw.WriteLine("1");

                                string zjnr = string.Empty;
                                double angle = 0;
                                // The text and angle come from the text element when there is one.
                                // Otherwise the text comes from the ZJNR field and the angle stays
                                // 0.
                                if (textElement != null)
                                {
                                    angle = textElement.Symbol.Angle;
                                    zjnr = textElement.Text;
                                }
                                else
                                {
                                    int zjnrindex = cFeature.Fields.FindField("ZJNR");
                                    if (zjnrindex >= 0)
                                    {
                                        zjnr = cFeature.get_Value(zjnrindex).ToTrim();
                                    }
                                }
                                // Line breaks are removed so the annotation text fits on one line
                                // of the record.
                                outsw.WriteLine(Regex.Replace(zjnr.ToTrim(), "[\\r\\n]", ""));

                                double zjx = 0;
                                if (xzbindex > 0)
                                {
                                    double.TryParse(cFeature.get_Value(xzbindex).ToString(), out zjx);
                                }
                                double zjy = 0;
                                if (yzbindex > 0)
                                {
                                    double.TryParse(cFeature.get_Value(yzbindex).ToString(), out zjy);
                                }
                                // Written as "x,y,angle". For example, 500.5, 300.25 and 45 give
                                // 500.5,300.25,45.
                                outsw.WriteLine(string.Format("{0},{1},{2}", zjx, zjy, angle));
                                outsw.WriteLine("0");
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteLogToFile("VCT异常:" + ex);
                            }
                        }
                    }
                }

                sw.WriteLine("TableEnd");
                if (filestream != null && sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                    filestream.Dispose();
                }
            }
            outsw.WriteLine("AnnotationEnd");
        }
        #endregion

        #region 导出属性表
        /// <summary>
        /// For every table marked NoneGeometry, writes each row with a fresh BSM to the table's
        /// buffer. These rows have no geometry record, only attribute rows.
        /// </summary>
        void WriteNoneGeometryTable(VctVectorData vctdata, string tempsavepath, IFeatureWorkspace pFeatureWorkSpace, StreamWriter vctvarcharsw)
        {
            for (int i = 0; i < vctdata.TableStructureList.Count; i++)
            {
                if (!vctdata.TableStructureList[i].NoneGeometry)
                {
                    continue;
                }

                string txtpath = tempsavepath + "\\" + vctdata.TableStructureList[i].TableName + ".txt";
                // FileMode.Create truncates any buffer left by a geometry writer for the same
                // table name.
                FileStream filestream = new FileStream(txtpath, FileMode.Create);
                StreamWriter sw = new StreamWriter(filestream, Encoding.GetEncoding("gb2312"));
                sw.WriteLine(vctdata.TableStructureList[i].TableName);

                List<VctColumnItem> ColumnNameList = vctdata.TableStructureList[i].Columns;
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    ITable pTable = null;
                    try
                    {
                        // Errors from opening or reading the table are logged. The buffer then
                        // holds only the table name and TableEnd.
                        pTable = pFeatureWorkSpace.OpenTable(vctdata.TableStructureList[i].TableName);
                        if (pTable != null)
                        {
                            comReleaser.ManageLifetime(pTable);
                            ICursor pCursor = pTable.Search(null, true);
                            comReleaser.ManageLifetime(pCursor);
                            IRow row = null;
                            StringBuilder hsb = new StringBuilder();
                            while ((row = pCursor.NextRow()) != null)
                            {
                                GetAttributeTohsb(vctdata, row, vctvarcharsw, vctdata.TableStructureList[i].TableName, ColumnNameList, hsb);
                                // The BSM is taken after the attributes, so VARCHAR values in the
                                // row are numbered first.
                                int tempbsm = MaxBSM++;
                                sw.WriteLine(tempbsm + vctdata.VctHead.Separator + Regex.Replace(hsb.ToTrim(), "[\\r\\n]", ""));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLogToFile(ex);
                    }
                }

                sw.WriteLine("TableEnd");
                if (filestream != null && sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                    filestream.Dispose();
                }
            }
        }

        /// <summary>
        /// Only a value that names an existing file is copied, into RootPath\外挂文件\&lt;table&gt;.
        /// The row then records the new path. Otherwise an empty string is appended. A file of the
        /// same name already there is overwritten.
        /// </summary>
        void VarBinFileCoby(string tablename, StringBuilder hsb, object valueobj)
        {
            string savefilepath = string.Empty;
            if (File.Exists(valueobj.ToTrim()))
            {
                savefilepath = Path.Combine(RootPath, "外挂文件", tablename);
                if (!Directory.Exists(savefilepath))
                {
                    Directory.CreateDirectory(savefilepath);
                }
                savefilepath = Path.Combine(savefilepath, Path.GetFileName(valueobj.ToTrim()));
                // The value is used as a source file path. The copy overwrites a file of the same
                // name that an earlier row or run left there.
                File.Copy(valueobj.ToTrim(), savefilepath, true);
            }
            // The full combined destination path goes into the row, or an empty string when
            // nothing was copied.
            hsb.Append(savefilepath);
        }
        #endregion
    }
}
