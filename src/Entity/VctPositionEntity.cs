namespace TALDAVEL.Framework.VCT.Entity
{
    /// <summary>
    /// 起始位置
    /// </summary>
   public class VctPositionEntity
    {
        /// <summary>
        /// 开始位置
        /// </summary>
        public long BeginPosition { get; set; }
        
        /// <summary>
        /// 终止位置
        /// </summary>
        public long EndPostion { get; set; }
    }
}
