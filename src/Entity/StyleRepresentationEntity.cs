namespace TALDAVEL.Framework.VCT.Entity
{
   /// <summary>
   /// A key and value pair, plus an alternate form of the value in ValueToBSM.
   /// </summary>
   public class StyleRepresentationEntity
    {
        /// <summary>
        /// 字段名
        /// </summary>
       public string Key { get; set; }
        /// <summary>
        /// 值
        /// </summary>
       public string Value { get; set; }

       /// <summary>
       /// 以G开头的值
       /// </summary>
       public string ValueToBSM { get; set; }
    }
}
