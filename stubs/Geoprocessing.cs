// Stand-in for the ArcObjects geoprocessor and the three tools that the library runs
// (PolygonToLine, RepairGeometry, Union), which need Windows and COM. The tools work on the
// stand-in store, their geometry through NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using NetTopologySuite.Operation.Linemerge;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Union;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGeoProcessorResult
    {
        esriJobStatus Status { get; }
    }

    internal class GeoProcessorResultClass : IGeoProcessorResult
    {
        public esriJobStatus Status { get; internal set; }
    }
}

namespace ESRI.ArcGIS.Geoprocessor
{
    public interface IGPProcess { }

    /// <summary>Runs a tool; a failing tool gives a failed result and says why in its messages.</summary>
    public class Geoprocessor
    {
        private readonly List<string> messages = new List<string>();

        public bool OverwriteOutput { get; set; }

        public int MessageCount { get { return messages.Count; } }

        public string GetMessage(int Index) { return messages[Index]; }

        /// <summary>
        /// trackCancel is never read, so a run here cannot be cancelled and reports no progress;
        /// and a failing tool comes back as esriJobFailed, whereas the ArcObjects Geoprocessor
        /// throws a COMException when a tool fails.
        /// </summary>
        public object Execute(IGPProcess process, ITrackCancel trackCancel)
        {
            messages.Clear();
            messages.Add("Executing: " + process.GetType().Name);
            try
            {
                // A process of any other type runs nothing yet still ends with "Succeeded" and
                // esriJobSucceeded, whereas ArcObjects runs whichever tool the process object
                // stands for.
                if (process is DataManagementTools.PolygonToLine)
                    Tools.PolygonToLine((DataManagementTools.PolygonToLine)process, OverwriteOutput);
                else if (process is DataManagementTools.RepairGeometry)
                    Tools.RepairGeometry((DataManagementTools.RepairGeometry)process);
                else if (process is AnalysisTools.Union)
                    Tools.Union((AnalysisTools.Union)process, OverwriteOutput);
                messages.Add("Succeeded");
                return new GeoProcessorResultClass { Status = esriJobStatus.esriJobSucceeded };
            }
            catch (Exception ex)
            {
                messages.Add("ERROR: " + ex.Message);
                messages.Add("Failed to execute (" + process.GetType().Name + ").");
                return new GeoProcessorResultClass { Status = esriJobStatus.esriJobFailed };
            }
        }
    }

    internal static class Tools
    {
        private static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        private static TableClass Input(object features)
        {
            TableClass table = features as TableClass;
            if (table != null)
                return table;
            string dataset, name;
            return (TableClass)Workspace.Resolve(((string)features).Trim('\'', ' '), out dataset, out name).OpenFeatureClass(name);
        }

        private static TableClass Output(object outFeatureClass, bool overwrite, IEnumerable<FieldClass> fields, esriGeometryType shapeType, ISpatialReference spatialReference)
        {
            string dataset, name;
            Workspace workspace = Workspace.Resolve((string)outFeatureClass, out dataset, out name);
            if (workspace.Exists(name))
            {
                if (!overwrite)
                    throw new InvalidOperationException(name + " already exists.");
                workspace.Delete(name);
            }
            FieldsClass list = new FieldsClass();
            list.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID, Length = 4 });
            list.AddField(new FieldClass { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass { GeometryType = shapeType, SpatialReference = spatialReference } });
            foreach (FieldClass field in fields)
                list.AddField(field);
            return workspace.Create(name, dataset, list, TableKind.Feature, 0);
        }

        private static List<Tuple<int, Nts.Geometry, object[]>> Polygons(TableClass table)
        {
            int oid = table.Data.Fields.List.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID);
            return table.Data.Rows.Select(r => Tuple.Create((int)r[oid], table.Data.ShapeOf(r) as GeometryBase, r))
                .Where(t => t.Item2 != null && !t.Item2.IsEmpty)
                .Select(t => Tuple.Create(t.Item1, t.Item2.ToNts(), t.Item3)).ToList();
        }

        private static void Insert(TableClass table, IGeometry shape, params object[] values)
        {
            RowClass row = (RowClass)table.CreateFeatureBuffer();
            row.Shape = shape;
            for (int i = 0; i < values.Length; i++)
                row.set_Value(i + 2, values[i]);
            ((IFeatureClass)table).Insert(true).InsertFeature(row);
        }

        private static int Containing(List<Tuple<int, Nts.Geometry, object[]>> polygons, Nts.Point point)
        {
            Tuple<int, Nts.Geometry, object[]> found = polygons.FirstOrDefault(p => p.Item2.Contains(point));
            return found == null ? -1 : found.Item1;
        }

        /// <summary>
        /// The boundaries of all input polygons, noded where they meet, each stretch between two
        /// nodes once, with the OBJECTID of the polygon left and right of it as it runs.
        /// </summary>
        internal static void PolygonToLine(DataManagementTools.PolygonToLine tool, bool overwrite)
        {
            TableClass input = Input(tool.in_features);
            List<Tuple<int, Nts.Geometry, object[]>> polygons = Polygons(input);
            Tuple<int, Nts.Geometry, object[]> invalid = polygons.FirstOrDefault(p => !p.Item2.IsValid);
            if (invalid != null)
                throw new InvalidOperationException("Invalid geometry in feature " + invalid.Item1 + ".");
            LineMerger merger = new LineMerger();
            merger.Add(UnaryUnionOp.Union(polygons.Select(p => p.Item2.Boundary).ToList()));
            TableClass output = Output(tool.out_feature_class, overwrite, new[]
            {
                new FieldClass { Name = "LEFT_FID", Type = esriFieldType.esriFieldTypeInteger, Length = 4 },
                new FieldClass { Name = "RIGHT_FID", Type = esriFieldType.esriFieldTypeInteger, Length = 4 },
                new FieldClass { Name = "Shape_Length", Type = esriFieldType.esriFieldTypeDouble }
            }, esriGeometryType.esriGeometryPolyline, input.SpatialReference);
            foreach (Nts.LineString line in merger.GetMergedLineStrings())
            {
                Nts.Coordinate a = line.GetCoordinateN(0), b = line.GetCoordinateN(1);
                double length = a.Distance(b), offset = Math.Min(length / 100, 0.001);
                double nx = -(b.Y - a.Y) / length * offset, ny = (b.X - a.X) / length * offset;
                double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2;
                int left = Containing(polygons, Factory.CreatePoint(new Nts.Coordinate(mx + nx, my + ny)));
                int right = Containing(polygons, Factory.CreatePoint(new Nts.Coordinate(mx - nx, my - ny)));
                Insert(output, GeometryBase.FromNts(line), left, right, line.Length);
            }
            output.Workspace.SaveIfIdle();
        }

        /// <summary>Makes each invalid shape of the input valid, in place.</summary>
        internal static void RepairGeometry(DataManagementTools.RepairGeometry tool)
        {
            TableClass input = Input(tool.in_features);
            int shapeIndex = input.Data.ShapeIndex;
            foreach (object[] row in input.Data.Rows)
            {
                GeometryBase shape = input.Data.ShapeOf(row) as GeometryBase;
                esriNonSimpleReasonEnum reason;
                if (shape != null && !shape.get_IsSimpleEx(out reason))
                {
                    shape.Simplify();
                    input.Workspace.Update(row, row.Select((v, i) => i == shapeIndex ? shape : v).ToArray());
                }
            }
            input.Workspace.SaveIfIdle();
        }

        /// <summary>
        /// Every piece of the overlay of the inputs, with FID_&lt;input&gt; (-1 where the piece lies
        /// outside it) and the fields of each input; a name met twice gets a suffix.
        /// </summary>
        internal static void Union(AnalysisTools.Union tool, bool overwrite)
        {
            List<TableClass> inputs = ((string)tool.in_features).Split(';').Select(s => Input(s)).ToList();
            List<List<Tuple<int, Nts.Geometry, object[]>>> polygons = inputs.Select(Polygons).ToList();
            List<FieldClass> fields = new List<FieldClass>();
            List<List<int>> sources = new List<List<int>>();
            for (int i = 0; i < inputs.Count; i++)
            {
                fields.Add(new FieldClass { Name = "FID_" + inputs[i].Data.Name, Type = esriFieldType.esriFieldTypeInteger, Length = 4 });
                List<int> indexes = new List<int>();
                for (int j = 0; j < inputs[i].Data.Fields.FieldCount; j++)
                {
                    FieldClass field = inputs[i].Data.Fields.List[j];
                    if (field.Type == esriFieldType.esriFieldTypeOID || field.Type == esriFieldType.esriFieldTypeGeometry)
                        continue;
                    FieldClass copy = field.Copy();
                    for (int n = 1; fields.Any(f => string.Equals(f.Name, copy.Name, StringComparison.OrdinalIgnoreCase)); n++)
                        copy.Name = field.Name + "_" + n;
                    fields.Add(copy);
                    indexes.Add(j);
                }
                sources.Add(indexes);
            }
            TableClass output = Output(tool.out_feature_class, overwrite, fields, esriGeometryType.esriGeometryPolygon, inputs[0].SpatialReference);
            Polygonizer polygonizer = new Polygonizer();
            polygonizer.Add(UnaryUnionOp.Union(polygons.SelectMany(p => p).Select(p => p.Item2.Boundary).ToList()));
            foreach (Nts.Polygon piece in polygonizer.GetPolygons().Cast<Nts.Polygon>())
            {
                Nts.Point inside = piece.InteriorPoint;
                List<object> values = new List<object>();
                bool covered = false;
                for (int i = 0; i < inputs.Count; i++)
                {
                    Tuple<int, Nts.Geometry, object[]> owner = polygons[i].FirstOrDefault(p => p.Item2.Contains(inside));
                    covered |= owner != null;
                    values.Add(owner == null ? -1 : owner.Item1);
                    values.AddRange(sources[i].Select(j => owner == null ? DBNull.Value : owner.Item3[j]));
                }
                if (covered)
                {
                    PolygonClass shape = (PolygonClass)GeometryBase.FromNts(piece);
                    shape.Simplify();
                    Insert(output, shape, values.ToArray());
                }
            }
            output.Workspace.SaveIfIdle();
        }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class PolygonToLine : IGPProcess
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }

    public class RepairGeometry : IGPProcess
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class Union : IGPProcess
    {
        public object in_features { get; set; }
        /// <summary>
        /// Never read: the output always carries the FID_ fields and every attribute, as ArcGIS's
        /// ALL option does, so NO_FID and ONLY_FID change nothing in this stub.
        /// </summary>
        public object join_attributes { get; set; }
        public object out_feature_class { get; set; }
    }
}
