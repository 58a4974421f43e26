/*
 * Holds the header block of a VCT file, reads it from disk and writes it back. SetValueByVCTFile
 * opens the file as GB2312 and scans the lines from HeadBegin to HeadEnd, putting each "Key:
 * value" line into the matching property. It then returns the still-open reader, positioned just
 * after HeadEnd, so the following sections can be read from the same stream. HeadWriter emits the
 * same keys in the same order between HeadBegin and HeadEnd, in a form SetValueByVCTFile reads
 * back.
 */
using TALDAVEL.Framework.VCT.Extend;
using System;
using System.IO;
using System.Text;

namespace TALDAVEL.Framework.VCT.Entity
{
    /// <summary>
    /// VCT头部实体
    /// </summary>
    public class VctHeadEntity
    {
        #region 头部信息

        /// <summary>
        /// 数据标志
        /// </summary>
        public string DataMark { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 坐标系统类型
        /// </summary>
        public string CoordinateSystemType { get; set; }

        /// <summary>
        /// 维数
        /// </summary>
        public string Dim { get; set; }

        /// <summary>
        /// X轴的方向
        /// </summary>
        public string XAxisDirection { get; set; }

        /// <summary>
        /// Y轴的方向
        /// </summary>
        public string YAxisDirection { get; set; }

        /// <summary>
        /// XY单位
        /// </summary>
        public string XYUnit { get; set; }

        /// <summary>
        /// Z单位
        /// </summary>
        public string ZUnit { get; set; }

        /// <summary>
        /// 参考椭球
        /// </summary>
        public string Spheroid { get; set; }

        /// <summary>
        /// 本初子午线
        /// </summary>
        public string PrimeMeridian { get; set; }

        /// <summary>
        /// 投影系统
        /// </summary>
        public string Projection { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// 高程基准
        /// </summary>
        public string VerticalDatum { get; set; }

        /// <summary>
        /// 时间参照系统
        /// </summary>
        public string TemporalReferenceSystem { get; set; }

        /// <summary>
        /// 数据边界最小边界值
        /// </summary>
        public string ExtentMin { get; set; }

        /// <summary>
        /// 数据边界最大边界值
        /// </summary>
        public string ExtentMax { get; set; }

        /// <summary>
        /// 地图比例尺
        /// </summary>
        public string MapScale { get; set; }

        /// <summary>
        /// 偏移值
        /// </summary>
        public string Offset { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 分隔符
        /// </summary>
        public string Separator { get; set; }

        /// <summary>
        /// 图廓线
        /// </summary>
        public float DK { get; set; }

        /// <summary>
        /// 行政区代码
        /// </summary>
        public string XZQDM { get; set; }

        #endregion

        /// <summary>
        /// 根据VCT文件获取头文件
        /// </summary>
        /// <param name="vctfilepath"></param>
        /// <returns></returns>
        public StreamReader SetValueByVCTFile(string vctfilepath)
        {
            try
            {
                // GB2312 is looked up by name. On .NET Core and later, this encoding is available
                // only after the code-pages encoding provider is registered; otherwise GetEncoding
                // throws. The reader is not disposed here: it is returned, and the caller owns it.
                StreamReader sr = new StreamReader(vctfilepath, Encoding.GetEncoding("gb2312"));
                bool start = false;
                //判断头部是否开始
                string strline = string.Empty;
                // The loop ends either at HeadEnd or at end of file. If there is no HeadEnd, the
                // returned reader is already exhausted and later section readers find nothing.
                while ((strline = sr.ReadLine()) != null)
                {
                    // Uppercasing lets markers and keys match in any case, but it also stores
                    // every header value in uppercase.
                    strline = strline.ToUpper();
                    // Lines before HeadBegin are ignored. The HeadBegin line itself falls through
                    // to the key checks below and matches none of them.
                    if (strline == "HEADBEGIN")
                    {
                        start = true;
                    }
                    else if (strline == "HEADEND")
                    {
                        // Breaking here consumes the HeadEnd line without storing anything, so the
                        // next ReadLine on the returned reader gives the first line after the
                        // header.
                        break;
                    }
                    // Once started, every line up to HeadEnd is tested against the keys in turn;
                    // lines matching no key are ignored.
                    if (start)
                    {
                        // IndexOf(...) == 0 acts as a prefix test. Replace then removes the key
                        // and Trim removes the space after the colon, so "DIM: 2" yields "2".
                        if (strline.IndexOf("DATAMARK:") == 0)
                        {
                            this.DataMark = strline.Replace("DATAMARK:", "").Trim();
                        }
                        else if (strline.IndexOf("VERSION:") == 0)
                        {
                            this.Version = strline.Replace("VERSION:", "").Trim();
                        }
                        else if (strline.IndexOf("COORDINATESYSTEMTYPE:") == 0)
                        {
                            this.CoordinateSystemType = strline.Replace("COORDINATESYSTEMTYPE:", "").Trim();
                        }
                        else if (strline.IndexOf("DIM:") == 0)
                        {
                            this.Dim = strline.Replace("DIM:", "").Trim();
                        }
                        else if (strline.IndexOf("XAXISDIRECTION:") == 0)
                        {
                            this.XAxisDirection = strline.Replace("XAXISDIRECTION:", "").Trim();
                        }
                        else if (strline.IndexOf("YAXISDIRECTION:") == 0)
                        {
                            this.YAxisDirection = strline.Replace("YAXISDIRECTION:", "").Trim();
                        }
                        else if (strline.IndexOf("XYUNIT:") == 0)
                        {
                            this.XYUnit = strline.Replace("XYUNIT:", "").Trim();
                        }
                        else if (strline.IndexOf("ZUNIT:") == 0)
                        {
                            this.ZUnit = strline.Replace("ZUNIT:", "").Trim();
                        }
                        else if (strline.IndexOf("SPHEROID:") == 0)
                        {
                            this.Spheroid = strline.Replace("SPHEROID:", "").Trim();
                        }
                        else if (strline.IndexOf("PRIMEMERIDIAN:") == 0)
                        {
                            this.PrimeMeridian = strline.Replace("PRIMEMERIDIAN:", "").Trim();
                        }
                        else if (strline.IndexOf("PROJECTION:") == 0)
                        {
                            this.Projection = strline.Replace("PROJECTION:", "").Trim();
                        }
                        else if (strline.IndexOf("PARAMETERS:") == 0)
                        {
                            this.Parameters = strline.Replace("PARAMETERS:", "").Trim();
                        }
                        else if (strline.IndexOf("VERTICALDATUM:") == 0)
                        {
                            this.VerticalDatum = strline.Replace("VERTICALDATUM:", "").Trim();
                        }
                        else if (strline.IndexOf("TEMPORALREFERENCESYSTEM:") == 0)
                        {
                            this.TemporalReferenceSystem = strline.Replace("TEMPORALREFERENCESYSTEM:", "").Trim();
                        }
                        else if (strline.IndexOf("EXTENTMIN:") == 0)
                        {
                            this.ExtentMin = strline.Replace("EXTENTMIN:", "").Trim();
                        }
                        else if (strline.IndexOf("EXTENTMAX:") == 0)
                        {
                            this.ExtentMax = strline.Replace("EXTENTMAX:", "").Trim();
                        }
                        else if (strline.IndexOf("MAPSCALE:") == 0)
                        {
                            this.MapScale = strline.Replace("MAPSCALE:", "").Trim();
                        }
                        else if (strline.IndexOf("OFFSET:") == 0)
                        {
                            this.Offset = strline.Replace("OFFSET:", "").Trim();
                        }
                        else if (strline.IndexOf("DATE:") == 0)
                        {
                            this.Date = strline.Replace("DATE:", "").Trim();
                        }
                        else if (strline.IndexOf("SEPARATOR:") == 0)
                        {
                            // An empty separator value defaults to a comma; otherwise the trimmed
                            // value is kept.
                            this.Separator = strline.Replace("SEPARATOR:", "").Trim() == "" ? "," : strline.Replace("SEPARATOR:", "").Trim();
                        }
                    }
                }
                // Returned open and positioned after the header, so the feature code and table
                // structure readers can continue from here.
                return sr;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Each key is written with a colon and a space. The mixed-case keys still parse back,
        /// because SetValueByVCTFile uppercases each line. A null property produces an empty value
        /// after its key.
        /// </summary>
        public void HeadWriter(StreamWriter sw)
        {
            try {
                // HeadBegin and HeadEnd must bracket the block, since the reader ignores
                // everything before HeadBegin and stops at HeadEnd.
                sw.WriteLine("HeadBegin");
                sw.WriteLine("DataMark: " +this.DataMark);
                sw.WriteLine("Version: " + this.Version);
                sw.WriteLine("CoordinateSystemType: " + this.CoordinateSystemType);
                sw.WriteLine("Dim: " + this.Dim);
                sw.WriteLine("XAxisDirection: " + this.XAxisDirection);
                sw.WriteLine("YAxisDirection: " + this.YAxisDirection);
                sw.WriteLine("XYUnit: " + this.XYUnit);
                sw.WriteLine("ZUnit: " + this.ZUnit);
                sw.WriteLine("Spheroid: " + this.Spheroid);
                sw.WriteLine("PrimeMeridian: " + this.PrimeMeridian);
                sw.WriteLine("Projection: " + this.Projection);
                sw.WriteLine("Parameters: " + this.Parameters);
                sw.WriteLine("VerticalDatum: " + this.VerticalDatum);
                sw.WriteLine("TemporalReferenceSystem: " + this.TemporalReferenceSystem);
                sw.WriteLine("ExtentMin: " + this.ExtentMin);
                sw.WriteLine("ExtentMax: " + this.ExtentMax);
                sw.WriteLine("MapScale: " + this.MapScale);
                sw.WriteLine("Offset: " +this.Offset);
                sw.WriteLine("Date: " + this.Date);
                sw.WriteLine("Separator: " + this.Separator);
                sw.WriteLine("HeadEnd");
            }
            catch (Exception ex) {
                throw ex;
            }

        }
    }
}
