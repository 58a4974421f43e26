/*
 * Groups the edge records of one polygon under a number and reports how many edges it has.
 */
using TALDAVEL.Framework.VCT.Extend;
using System.Collections.Generic;

namespace TALDAVEL.Framework.VCT.Entity
{
   public class TopoPolygonEntity
    {
       public int XH { get; set; }

       public List<TopoJXEntity> TopoJXList { get; set; }

       /// <summary>
       /// A null list counts as zero edges, so callers can read the count without checking the list
       /// first.
       /// </summary>
       public int JXCount {
           get {
               if (TopoJXList == null) {
                   return 0;
               }
               return TopoJXList.Count;
           }
       }
    }
}
