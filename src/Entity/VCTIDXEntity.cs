/*
 * Index record giving a feature's bounding box and the byte positions of its shape and attribute
 * data in the data file.
 */
using System.Globalization;

namespace TALDAVEL.Framework.VCT.Entity
{
    public class VCTIDXEntity
    {
        /// <summary>
        /// BSM
        /// </summary>
        public int BSM { get; set; }
        /// <summary>
        /// 要素代码
        /// </summary>
        public string YSDM { get; set; }

        /// <summary>
        /// E[0]:xmin;E[1]:ymin;E[2]:xmax;E[3]:ymax
        /// </summary>
        public double[] Extent { get; set; }
        /// <summary>
        /// 图形在数据文件中的开始位置
        /// </summary>
        public long ShapePosition { get; set; }
        /// <summary>
        /// 属性在数据文件中的开始位置
        /// </summary>
        public long AttrPosition { get; set; }
        public override string ToString()
        {
            // The output line is BSM,xmin,ymin,xmax,ymax,shape position,attribute position, and
            // YSDM is left out. InvariantCulture keeps the decimal separator a dot in any locale,
            // and Extent must hold at least four values.
            string result = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}", this.BSM, this.Extent[0], this.Extent[1], this.Extent[2], this.Extent[3], this.ShapePosition, this.AttrPosition);
            return result;
        }
    }
}
