// Stand-in for the ArcObjects Geometry assembly (COM, Windows only): only the members that the
// library calls. Shapes keep their coordinates as given; the geometry work is handed on to
// NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Valid;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryMultipoint = 2,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5,
        esriGeometryPath = 6,
        esriGeometryAny = 7,
        esriGeometryRing = 11
    }

    public enum esriNonSimpleReasonEnum
    {
        esriNonSimpleOK = 0,
        esriNonSimpleRingOrientation = 1,
        esriNonSimpleSegmentOrientation = 2,
        esriNonSimpleShortSegments = 3,
        esriNonSimpleSelfIntersections = 4,
        esriNonSimpleUnclosedRing = 5,
        esriNonSimpleEmptyPart = 6
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        bool IsEmpty { get; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; }
        double Y { get; }
    }

    public interface IPolyline : IGeometry { }

    public interface IRing : IGeometry { }

    public interface IPolygon : IGeometry
    {
        void ReverseOrientation();
    }

    public interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
        IPoint LabelPoint { get; }
    }

    public interface IEnvelope
    {
        double XMin { get; }
        double YMin { get; }
        double XMax { get; }
        double YMax { get; }
    }

    public interface ISegmentCollection
    {
        void AddSegmentCollection(ISegmentCollection segments);
    }

    public interface IGeometryCollection
    {
        void GeometriesChanged();
    }

    public interface ITopologicalOperator
    {
        void Simplify();
    }

    public interface ITopologicalOperator3 : ITopologicalOperator
    {
        bool IsKnownSimple { get; set; }
        bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason);
    }

    public interface IGeometryFactory3
    {
        void CreateGeometryFromWkbVariant(object wkb, out IGeometry outGeometry, out int byteCount);
        object CreateWkbVariantFromGeometry(IGeometry inGeometry);
    }

    /// <summary>Common ground of the stand-in shapes: cloning, simplifying and the simple check.</summary>
    public abstract class GeometryBase : IGeometry, IClone, ITopologicalOperator3, IGeometryCollection
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public abstract esriGeometryType GeometryType { get; }
        public abstract bool IsEmpty { get; }
        public bool IsKnownSimple { get; set; }

        public void GeometriesChanged() { IsKnownSimple = false; }

        public abstract IClone Clone();

        /// <summary>The shape as NetTopologySuite sees it.</summary>
        internal abstract Nts.Geometry ToNts();

        /// <summary>
        /// Points and polylines come out of Simplify unchanged in this stub, unlike ArcObjects,
        /// which for a polyline removes zero-length and overlapping segments.
        /// </summary>
        public virtual void Simplify() { IsKnownSimple = true; }

        public virtual bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason)
        {
            reason = esriNonSimpleReasonEnum.esriNonSimpleOK;
            return true;
        }

        /// <summary>Point, polyline (line strings) or polygon (rings as given) from a NetTopologySuite shape.</summary>
        internal static IGeometry FromNts(Nts.Geometry g)
        {
            if (g is Nts.Point)
                return g.IsEmpty ? new PointClass() : new PointClass { X = g.Coordinate.X, Y = g.Coordinate.Y };
            if (g is Nts.ILineal)
                return new PolylineClass(Parts(g).Select(x => ((Nts.LineString)x).Coordinates));
            if (g is Nts.IPolygonal)
            {
                PolygonClass polygon = new PolygonClass();
                foreach (Nts.Polygon part in Parts(g))
                {
                    polygon.Rings.Add(part.ExteriorRing.Coordinates);
                    polygon.Rings.AddRange(part.InteriorRings.Select(x => x.Coordinates));
                }
                return polygon;
            }
            throw new NotSupportedException("Geometry type " + g.GeometryType);
        }

        internal static IEnumerable<Nts.Geometry> Parts(Nts.Geometry g)
        {
            for (int i = 0; i < g.NumGeometries; i++)
                if (!g.GetGeometryN(i).IsEmpty)
                    yield return g.GetGeometryN(i);
        }

        internal static Nts.Coordinate[] Copy(Nts.Coordinate[] coordinates)
        {
            return coordinates.Select(c => new Nts.Coordinate(c.X, c.Y)).ToArray();
        }
    }

    internal class PointClass : GeometryBase, IPoint
    {
        private double x = double.NaN;
        private double y = double.NaN;

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override bool IsEmpty { get { return double.IsNaN(x) || double.IsNaN(y); } }

        public override IClone Clone() { return new PointClass { X = x, Y = y }; }

        internal override Nts.Geometry ToNts()
        {
            return IsEmpty ? Factory.CreatePoint() : Factory.CreatePoint(new Nts.Coordinate(x, y));
        }
    }

    internal class PolylineClass : GeometryBase, IPolyline
    {
        internal readonly List<Nts.Coordinate[]> Paths = new List<Nts.Coordinate[]>();

        public PolylineClass() { }

        internal PolylineClass(IEnumerable<Nts.Coordinate[]> paths) { Paths.AddRange(paths.Select(Copy)); }

        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        public override bool IsEmpty { get { return Paths.Count == 0; } }

        public override IClone Clone() { return new PolylineClass(Paths); }

        internal override Nts.Geometry ToNts()
        {
            if (Paths.Count == 1)
                return Factory.CreateLineString(Paths[0]);
            return Factory.CreateMultiLineString(Paths.Select(p => Factory.CreateLineString(p)).ToArray());
        }

        public override bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason)
        {
            bool simple = IsEmpty || ToNts().IsSimple;
            reason = simple ? esriNonSimpleReasonEnum.esriNonSimpleOK : esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections;
            return simple;
        }
    }

    /// <summary>
    /// Rings are kept as given: a clockwise ring is an outer ring, a counter-clockwise one a hole,
    /// and the area of each ring counts with that sign.
    /// </summary>
    public class PolygonClass : GeometryBase, IPolygon, IArea, ISegmentCollection
    {
        internal readonly List<Nts.Coordinate[]> Rings = new List<Nts.Coordinate[]>();

        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        public override bool IsEmpty { get { return Rings.Count == 0; } }

        public override IClone Clone()
        {
            PolygonClass copy = new PolygonClass();
            copy.Rings.AddRange(Rings.Select(Copy));
            return copy;
        }

        public void ReverseOrientation()
        {
            for (int i = 0; i < Rings.Count; i++)
                Rings[i] = Rings[i].Reverse().ToArray();
        }

        /// <summary>
        /// Anything but a polygon is refused in this stub, while ArcObjects takes any segment
        /// collection.
        /// </summary>
        public void AddSegmentCollection(ISegmentCollection segments)
        {
            PolygonClass other = segments as PolygonClass;
            if (other == null)
                throw new NotSupportedException("Only polygon segments can be added.");
            Rings.AddRange(other.Rings.Select(Copy));
        }

        /// <summary>Clockwise rings give a positive area, counter-clockwise ones a negative area.</summary>
        internal static double SignedArea(Nts.Coordinate[] ring)
        {
            double sum = 0;
            for (int i = 0; i < ring.Length; i++)
            {
                Nts.Coordinate a = ring[i], b = ring[(i + 1) % ring.Length];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return -sum / 2;
        }

        public double Area { get { return Rings.Sum(SignedArea); } }

        public IPoint Centroid { get { return (IPoint)FromNts(ToNts().Centroid); } }

        public IPoint LabelPoint { get { return (IPoint)FromNts(ToNts().InteriorPoint); } }

        private static Nts.LinearRing Ring(Nts.Coordinate[] coordinates)
        {
            if (!coordinates[0].Equals2D(coordinates[coordinates.Length - 1]))
                coordinates = coordinates.Concat(new[] { coordinates[0] }).ToArray();
            return Factory.CreateLinearRing(coordinates);
        }

        /// <summary>
        /// Outer rings (clockwise, or all rings when none is) each take the holes that lie inside
        /// them, giving a polygon or a multipolygon.
        /// </summary>
        internal override Nts.Geometry ToNts()
        {
            List<Nts.Coordinate[]> rings = Rings.Where(r => r.Length >= 3).ToList();
            List<Nts.Coordinate[]> outer = rings.Where(r => SignedArea(r) >= 0).ToList();
            if (outer.Count == 0)
                outer = rings;
            List<Nts.LinearRing> shells = outer.Select(Ring).ToList();
            List<List<Nts.LinearRing>> holes = shells.Select(s => new List<Nts.LinearRing>()).ToList();
            foreach (Nts.Coordinate[] ring in rings.Except(outer))
            {
                Nts.LinearRing hole = Ring(ring);
                int shell = shells.FindIndex(s => Factory.CreatePolygon(s).Covers(hole));
                holes[shell < 0 ? 0 : shell].Add(hole);
            }
            Nts.Polygon[] polygons = shells.Select((s, i) => Factory.CreatePolygon(s, holes[i].ToArray())).ToArray();
            return polygons.Length == 1 ? (Nts.Geometry)polygons[0] : Factory.CreateMultiPolygon(polygons);
        }

        /// <summary>Made valid through NetTopologySuite, outer rings clockwise and holes counter-clockwise.</summary>
        public override void Simplify()
        {
            Nts.Geometry valid = IsEmpty ? Factory.CreatePolygon() : GeometryFixer.Fix(ToNts());
            Rings.Clear();
            foreach (Nts.Polygon part in Parts(valid).OfType<Nts.Polygon>())
            {
                Rings.Add(Oriented(part.ExteriorRing.Coordinates, true));
                Rings.AddRange(part.InteriorRings.Select(r => Oriented(r.Coordinates, false)));
            }
            base.Simplify();
        }

        private static Nts.Coordinate[] Oriented(Nts.Coordinate[] ring, bool clockwise)
        {
            return (SignedArea(ring) >= 0) == clockwise ? Copy(ring) : Copy(ring.Reverse().ToArray());
        }

        public override bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason)
        {
            reason = esriNonSimpleReasonEnum.esriNonSimpleOK;
            if (IsEmpty)
                return true;
            if (Rings.Any(r => r.Length < 4))
                reason = esriNonSimpleReasonEnum.esriNonSimpleShortSegments;
            else if (Rings.Any(r => !r[0].Equals2D(r[r.Length - 1])))
                reason = esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing;
            else
            {
                TopologyValidationError error = new IsValidOp(ToNts()).ValidationError;
                if (error != null && (error.ErrorType == TopologyValidationErrors.SelfIntersection || error.ErrorType == TopologyValidationErrors.RingSelfIntersection))
                    reason = esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections;
                else if (error != null || Area <= 0)
                    reason = esriNonSimpleReasonEnum.esriNonSimpleRingOrientation;
            }
            return reason == esriNonSimpleReasonEnum.esriNonSimpleOK;
        }
    }

    /// <summary>An empty envelope has NaN bounds, so every comparison with them is false.</summary>
    internal class EnvelopeClass : IEnvelope
    {
        public double XMin { get; internal set; } = double.NaN;
        public double YMin { get; internal set; } = double.NaN;
        public double XMax { get; internal set; } = double.NaN;
        public double YMax { get; internal set; } = double.NaN;
        public bool IsEmpty { get { return double.IsNaN(XMin); } }

        internal static EnvelopeClass Of(IEnumerable<IGeometry> shapes)
        {
            EnvelopeClass envelope = new EnvelopeClass();
            foreach (GeometryBase shape in shapes.OfType<GeometryBase>().Where(s => !s.IsEmpty))
            {
                Nts.Envelope e = shape.ToNts().EnvelopeInternal;
                bool first = envelope.IsEmpty;
                envelope.XMin = first ? e.MinX : Math.Min(envelope.XMin, e.MinX);
                envelope.YMin = first ? e.MinY : Math.Min(envelope.YMin, e.MinY);
                envelope.XMax = first ? e.MaxX : Math.Max(envelope.XMax, e.MaxX);
                envelope.YMax = first ? e.MaxY : Math.Max(envelope.YMax, e.MaxY);
            }
            return envelope;
        }
    }

    /// <summary>Reads and writes well-known binary (WKB) through NetTopologySuite.</summary>
    public class GeometryEnvironmentClass : IGeometryFactory3
    {
        public void CreateGeometryFromWkbVariant(object wkb, out IGeometry outGeometry, out int byteCount)
        {
            byte[] bytes = (byte[])wkb;
            WKBReader reader = new WKBReader { RepairRings = true };
            outGeometry = GeometryBase.FromNts(reader.Read(bytes));
            // The count is the length of the whole array, not the bytes the reader used, unlike
            // ArcObjects, which reports how many bytes it read.
            byteCount = bytes.Length;
        }

        public object CreateWkbVariantFromGeometry(IGeometry inGeometry)
        {
            return new WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian).Write(((GeometryBase)inGeometry).ToNts());
        }
    }
}
