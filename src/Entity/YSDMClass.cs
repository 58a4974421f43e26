/*
 * Translates between ten-digit feature codes and layer names through two static lookup tables,
 * each built on first read of its property. GetYSDMByLayerName and GetLayerNameByYSDM both consult
 * only the YSDM table, which gives every code its own name. VCT_YSDM covers a subset of the same
 * codes and maps many of them to the shared name "ZJ". GeoTypeEnum gives fixed numbers to point,
 * line, polygon and annotation geometry.
 */
using System;
using System.Collections.Generic;
using TALDAVEL.Framework.VCT.Enums;
using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.VCT.Entity
{
    public class YSDMClass
    {
        /// <summary>
        /// Backing store for YSDM; it stays null until the property is first read, and that null is
        /// what triggers the build.
        /// </summary>
        static Dictionary<string, string> ysdm { get; set; }
        /// <summary>
        /// Backing store for VCT_YSDM, built on its own first read, independently of ysdm.
        /// </summary>
        static Dictionary<string, string> vct_ysdm { get; set; }

        /// <summary>
        /// ysdm对应的图层
        /// </summary>
        public static Dictionary<string, string> YSDM {
            get
            {
                // The null check makes the table build only once; later reads go straight to the
                // return.
                if (ysdm == null)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so every code
                    // must stay distinct. Because ysdm is assigned before filling, a throw would
                    // leave a partly filled table that later reads return as is. The current codes
                    // and names are all distinct, so GetYSDMByLayerName finds at most one match.
                    ysdm = new Dictionary<string, string>();
                    ysdm.Add("1000110000", "CLKZD");
                    //1000110408	控制点
                    ysdm.Add("1000110408", "JZKZD");
                    ysdm.Add("1000119000", "CLKZDZJ");
                    ysdm.Add("1000600100", "XZQ");
                    ysdm.Add("1000600200", "XZQJX");
                    ysdm.Add("1000609000", "XZQZJ");
                    // These three codes, like the two added last (2099110100 and 2099100100), have
                    // no entry in VCT_YSDM, so a code valid here can be absent there.
                    ysdm.Add("1000600400", "CJDCQ");
                    ysdm.Add("1000600500", "CJDCQJX");
                    ysdm.Add("1000608000", "CJDCQZJ");
                    ysdm.Add("1000710000", "DGX");
                    ysdm.Add("1000720000", "GCZJD");
                    ysdm.Add("1000780000", "PDT");
                    //2001010100	DLTB
                    ysdm.Add("2001010100", "DLTB");
                    //2001010200	DLTBZJ
                    ysdm.Add("2001010200", "DLTBZJ");
                    ysdm.Add("2006010100", "TDQSQ");
                    ysdm.Add("2006010200", "TDQSQZJ");
                    ysdm.Add("2006020100", "TDQSQJX");
                    ysdm.Add("2006020200", "TDQSQJXZJ");
                    ysdm.Add("2005010300", "YJJBNTTB");
                    //2005010900	YJJBNTTBZJ
                    ysdm.Add("2005010900", "YJJBNTTBZJ");
                    ysdm.Add("2099010100", "LSYD");
                    //2099010200	LSYDZJ
                    ysdm.Add("2099010200", "LSYDZJ");
                    //2099020100	PZWJSTD
                    ysdm.Add("2099020100", "PZWJSTD");
                    //2099020200	PZWJSTBZJ
                    ysdm.Add("2099020200", "PZWJSTBZJ");
                    //2099030100	CZCDYD
                    ysdm.Add("2099030100", "CZCDYD");
                    //2099030200	CZCDYDZJ
                    ysdm.Add("2099030200", "CZCDYDZJ");
                    //2099040100	GDDB
                    ysdm.Add("2099040100", "GDDB");
                    //2099040200	GDDBZJ
                    ysdm.Add("2099040200", "GDDBZJ");
                    //2099050100	ZYXMYD
                    ysdm.Add("2099050100", "ZYXMYD");
                    //2099050200	ZYXMYDZJ
                    ysdm.Add("2099050200", "ZYXMYDZJ");
                    //2099060100	KFYQ
                    ysdm.Add("2099060100", "KFYQ");
                    //2099060200	KFYQZJ
                    ysdm.Add("2099060200", "KFYQZJ");
                    //3001010000	GJGY
                    ysdm.Add("3001010000", "GJGY");
                    //3001020000	ZRBHQ
                    ysdm.Add("3001020000", "ZRBHQ");
                    //3001030000	SLGY
                    ysdm.Add("3001030000", "SLGY");
                    //3001040000	FJMSQ
                    ysdm.Add("3001040000", "FJMSQ");
                    //3001050000	DZGY
                    ysdm.Add("3001050000", "DZGY");
                    //3001060000	ZRYCBHQ
                    ysdm.Add("3001060000", "ZRYCBHQ");
                    ysdm.Add("3001070000", "SDGY");
                    ysdm.Add("3001080000", "YYSSYD");
                    //3001090000	SCZZBHQ
                    ysdm.Add("3001090000", "SCZZBHQ");
                    //3001990000	其他禁止开发区
                    ysdm.Add("3001990000", "QTJZKFQ");
                    //3001200000	ZRBHQZJ
                    ysdm.Add("3001200000", "ZRBHQZJ");
                    //3002010000	CSKFBJ
                    ysdm.Add("3002010000", "CSKFBJ");
                    //3002020000	CSKFBJZJ
                    ysdm.Add("3002020000", "CSKFBJZJ");
                    //2099110100	WJMHD
                    ysdm.Add("2099110100","WJMHD");
                    //2099100100	LMFW
                    ysdm.Add("2099100100","LMFW");
                }
                // Returns the cached instance itself, so a caller's changes to it are seen by
                // every later reader.
                return ysdm;
            }
        }




        /// <summary>
        /// ysdm对应的图层
        /// </summary>
        public static Dictionary<string, string> VCT_YSDM {
            get
            {
                if (vct_ysdm == null)
                {
                    // The keys are a subset of YSDM's, in the same order. Where YSDM gives a name
                    // ending in ZJ this table gives "ZJ"; every other entry has the same name as
                    // in YSDM.
                    vct_ysdm = new Dictionary<string, string>();
                    vct_ysdm.Add("1000110000", "CLKZD");
                    //1000110408	控制点
                    vct_ysdm.Add("1000110408", "JZKZD");
                    // Values repeat here, so unlike YSDM this table cannot be searched by value to
                    // recover a single code; only the keys must stay distinct.
                    vct_ysdm.Add("1000119000", "ZJ");
                    vct_ysdm.Add("1000600100", "XZQ");
                    vct_ysdm.Add("1000600200", "XZQJX");
                    vct_ysdm.Add("1000609000", "ZJ");
                    vct_ysdm.Add("1000710000", "DGX");
                    vct_ysdm.Add("1000720000", "GCZJD");
                    vct_ysdm.Add("1000780000", "PDT");
                    //2001010100	DLTB
                    vct_ysdm.Add("2001010100", "DLTB");
                    //2001010200	DLTBZJ
                    vct_ysdm.Add("2001010200", "ZJ");
                    vct_ysdm.Add("2006010100", "TDQSQ");
                    vct_ysdm.Add("2006010200", "ZJ");
                    vct_ysdm.Add("2006020100", "TDQSQJX");
                    vct_ysdm.Add("2006020200", "ZJ");
                    vct_ysdm.Add("2005010300", "YJJBNTTB");
                    //2005010900	YJJBNTTBZJ
                    vct_ysdm.Add("2005010900", "ZJ");
                    vct_ysdm.Add("2099010100", "LSYD");
                    //2099010200	LSYDZJ
                    vct_ysdm.Add("2099010200", "ZJ");
                    //2099020100	PZWJSTD
                    vct_ysdm.Add("2099020100", "PZWJSTD");
                    //2099020200	PZWJSTBZJ
                    vct_ysdm.Add("2099020200", "ZJ");
                    //2099030100	CZCDYD
                    vct_ysdm.Add("2099030100", "CZCDYD");
                    //2099030200	CZCDYDZJ
                    vct_ysdm.Add("2099030200", "ZJ");
                    //2099040100	GDDB
                    vct_ysdm.Add("2099040100", "GDDB");
                    //2099040200	GDDBZJ
                    vct_ysdm.Add("2099040200", "ZJ");
                    //2099050100	ZYXMYD
                    vct_ysdm.Add("2099050100", "ZYXMYD");
                    //2099050200	ZYXMYDZJ
                    vct_ysdm.Add("2099050200", "ZJ");
                    //2099060100	KFYQ
                    vct_ysdm.Add("2099060100", "KFYQ");
                    //2099060200	KFYQZJ
                    vct_ysdm.Add("2099060200", "ZJ");
                    //3001010000	GJGY
                    vct_ysdm.Add("3001010000", "GJGY");
                    //3001020000	ZRBHQ
                    vct_ysdm.Add("3001020000", "ZRBHQ");
                    //3001030000	SLGY
                    vct_ysdm.Add("3001030000", "SLGY");
                    //3001040000	FJMSQ
                    vct_ysdm.Add("3001040000", "FJMSQ");
                    //3001050000	DZGY
                    vct_ysdm.Add("3001050000", "DZGY");
                    //3001060000	ZRYCBHQ
                    vct_ysdm.Add("3001060000", "ZRYCBHQ");
                    vct_ysdm.Add("3001070000", "SDGY");
                    vct_ysdm.Add("3001080000", "YYSSYD");
                    //3001090000	SCZZBHQ
                    vct_ysdm.Add("3001090000", "SCZZBHQ");
                    //3001990000	其他禁止开发区
                    vct_ysdm.Add("3001990000", "QTJZKFQ");
                    //3001200000	ZRBHQZJ
                    vct_ysdm.Add("3001200000", "ZJ");
                    //3002010000	CSKFBJ
                    vct_ysdm.Add("3002010000", "CSKFBJ");
                    //3002020000	CSKFBJZJ
                    vct_ysdm.Add("3002020000", "ZJ");
                }
                // Like YSDM, hands back the shared cached instance.
                return vct_ysdm;
            }
        }

        /// <summary>
        /// Searches YSDM values, not VCT_YSDM, upper-casing both sides so case is ignored: "dltb"
        /// and "DLTB" both give "2001010100". The loop visits every entry and keeps the last match.
        /// A name found nowhere, such as "ZJ" from VCT_YSDM, yields string.Empty. A null layername
        /// throws NullReferenceException at ToUpper on the first entry.
        /// </summary>
        public static string GetYSDMByLayerName(string layername)
        {
            string code = string.Empty;
            foreach (var item in YSDM)
            {
                if (item.Value.ToUpper() == layername.ToUpper())
                {
                    code = item.Key;
                }
            }
            return code;
        }

        /// <summary>
        /// Reads YSDM by exact key after a ContainsKey check, so "1000600100" gives "XZQ" and an
        /// unknown code gives string.Empty rather than a KeyNotFoundException. Surrounding spaces
        /// make a key differ. A null _ysdm makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string GetLayerNameByYSDM(string _ysdm)
        {
            string code = string.Empty;
            if (YSDM.ContainsKey(_ysdm))
            {
                code = YSDM[_ysdm];
            }
            return code;
        }
    }

    /// <summary>
    /// Explicit values 0 to 3 keep each stored or cast number tied to its member even if members
    /// are reordered.
    /// </summary>
    public enum GeoTypeEnum
    {
        POINT = 0,
        LINE=1,
        POLYGON=2,
        ANNOTATION=3
    }
}
