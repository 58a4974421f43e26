/*
 * Holds one shared boundary edge with its left and right polygon IDs, endpoints, centroid,
 * direction flag and length. Two edges match regardless of which way they run.
 */
using TALDAVEL.Framework.VCT.Helper;
using System;

namespace TALDAVEL.Framework.VCT.Entity
{
   public class TopoJXEntity
    {
       /// <summary>
       /// BSM
       /// </summary>
       public int BSM { get; set; }
       /// <summary>
       /// 左面fid
       /// </summary>
       public long LeftFID { get; set; }
       /// <summary>
       /// 右面fid
       /// </summary>
       public long RightFID { get; set; }
       /// <summary>
       /// 起始点
       /// </summary>
       public Point2D BeginPoint { get; set; }
       /// <summary>
       /// 终止点
       /// </summary>
       public Point2D EndPoint { get; set; }

       public Point2D Centroid { get; set; }
       /// <summary>
       /// 正接
       /// </summary>
       public bool IsBegin { get; set; }

       public double length { get; set; }

       public bool Equals(TopoJXEntity other)
       {
           // Edges match when their centroids agree within Point2D's 0.0001 tolerance and their
           // endpoints agree in either order. So an edge from A to B equals one from B to A,
           // provided the centroids also match.
           return  other.Centroid.Equals(this.Centroid) &&
               ((other.BeginPoint.Equals(this.BeginPoint) && other.EndPoint.Equals(this.EndPoint)) || 
               (other.BeginPoint.Equals(this.EndPoint) && other.EndPoint.Equals(this.BeginPoint))) ;
       }
    }
}
