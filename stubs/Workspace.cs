// Stand-in for a geodatabase (personal .mdb, file .gdb or an enterprise server), which ArcObjects
// keeps through COM on Windows. The store lives in memory and is written to disk as indented
// JSON: a .mdb path is that JSON file, a .gdb path a folder holding gdb.json. It is written when
// the schema changes, when a cursor is flushed, when an edit session is saved and when the
// workspace is released, not once per record.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    internal enum TableKind { Table, Feature, Annotation }

    internal class TableData
    {
        internal const string ElementField = "ELEMENT";

        public string Name;
        public string Dataset;
        public TableKind Kind;
        public double ReferenceScale;
        public ProjectedCoordinateSystemClass SpatialReference;
        public FieldsClass Fields = new FieldsClass();
        public List<object[]> Rows = new List<object[]>();
        public int NextOid = 1;

        public int ShapeIndex { get { return Fields.List.FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry); } }

        public object[] NewRow() { return Enumerable.Repeat((object)DBNull.Value, Fields.FieldCount).ToArray(); }

        public IGeometry ShapeOf(object[] row)
        {
            int index = ShapeIndex;
            return index < 0 || !(row[index] is IClone) ? null : (IGeometry)((IClone)row[index]).Clone();
        }

        /// <summary>Converts a value to the field's type, as the engine does when a value is set.</summary>
        public object Coerce(FieldClass field, object value)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;
            CultureInfo invariant = CultureInfo.InvariantCulture;
            switch (field.Type)
            {
                case esriFieldType.esriFieldTypeOID:
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                    return value is string ? (int)Math.Round(double.Parse((string)value, invariant)) : Convert.ToInt32(value, invariant);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                    return value is string ? double.Parse((string)value, invariant) : Convert.ToDouble(value, invariant);
                case esriFieldType.esriFieldTypeString:
                    return Convert.ToString(value, invariant);
                case esriFieldType.esriFieldTypeDate:
                    return value is DateTime ? value : DateTime.Parse(value.ToString(), invariant);
                case esriFieldType.esriFieldTypeGeometry:
                    return ((IClone)value).Clone();
                default:
                    return value;
            }
        }
    }

    /// <summary>What an annotation feature keeps of its text element.</summary>
    internal class StoredElement
    {
        public JsonObject Json;

        public static StoredElement FromElement(IElement element)
        {
            TextElementClass text = element as TextElementClass;
            // Only a text element is kept, with its text, scale flag, geometry and the angle,
            // size, alignments, RGB color and font of its symbol; any other element gives null,
            // whereas an ArcObjects annotation feature keeps the whole element with all symbol
            // properties.
            if (text == null)
                return null;
            JsonObject json = new JsonObject { ["Text"] = text.Text, ["ScaleText"] = text.ScaleText, ["Geometry"] = Workspace.GeometryToJson(text.Geometry) };
            ITextSymbol symbol = text.Symbol;
            if (symbol != null)
            {
                IRgbColor color = symbol.Color as IRgbColor;
                stdole.IFontDisp font = symbol.Font;
                json["Angle"] = symbol.Angle;
                json["Size"] = symbol.Size;
                json["HorizontalAlignment"] = symbol.HorizontalAlignment.ToString();
                json["VerticalAlignment"] = symbol.VerticalAlignment.ToString();
                json["Color"] = color == null ? null : new JsonArray(color.Red, color.Green, color.Blue);
                json["Font"] = font == null ? null : new JsonObject { ["Name"] = font.Name, ["Bold"] = font.Bold, ["Italic"] = font.Italic, ["Underline"] = font.Underline, ["Strikethrough"] = font.Strikethrough };
            }
            return new StoredElement { Json = json };
        }

        public static IElement ToElement(StoredElement stored)
        {
            if (stored == null)
                return null;
            JsonObject json = stored.Json;
            TextElementClass element = new TextElementClass { Text = (string)json["Text"], ScaleText = (bool)json["ScaleText"], Geometry = Workspace.GeometryFromJson(json["Geometry"]) };
            if (json.ContainsKey("Angle"))
            {
                TextSymbolClass symbol = new TextSymbolClass
                {
                    Angle = (double)json["Angle"],
                    Size = (double)json["Size"],
                    HorizontalAlignment = Enum.Parse<esriTextHorizontalAlignment>((string)json["HorizontalAlignment"]),
                    VerticalAlignment = Enum.Parse<esriTextVerticalAlignment>((string)json["VerticalAlignment"])
                };
                JsonArray color = json["Color"] as JsonArray;
                if (color != null)
                    symbol.Color = new RgbColorClass { Red = (int)color[0], Green = (int)color[1], Blue = (int)color[2] };
                JsonObject font = json["Font"] as JsonObject;
                if (font != null)
                    symbol.Font = new stdole.StdFontClass { Name = (string)font["Name"], Bold = (bool)font["Bold"], Italic = (bool)font["Italic"], Underline = (bool)font["Underline"], Strikethrough = (bool)font["Strikethrough"] };
                element.Symbol = symbol;
            }
            return element;
        }
    }

    internal class WorkspacePropertyClass : IWorkspaceProperty
    {
        public bool IsSupported { get; internal set; }
        public object PropertyValue { get; internal set; }
    }

    internal class WorkspaceNameClass : IWorkspaceName, IName
    {
        public string PathName { get; internal set; }

        public object Open() { return Workspace.OpenPath(PathName); }
    }

    internal class Workspace : IWorkspace, IFeatureWorkspace, IWorkspaceEdit, IWorkspaceProperties, IFeatureWorkspaceAnno, IDisposable
    {
        private const string FolderDataFile = "gdb.json";
        private static readonly Dictionary<string, Workspace> Registry = new Dictionary<string, Workspace>();
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly string path;
        private readonly bool folder;
        private readonly Dictionary<string, ProjectedCoordinateSystemClass> datasets = new Dictionary<string, ProjectedCoordinateSystemClass>(StringComparer.OrdinalIgnoreCase);
        private readonly List<TableData> tables = new List<TableData>();
        private DateTime stamp;
        private bool dirty;
        private bool editing;
        private Dictionary<TableData, Tuple<List<object[]>, int>> sessionStart;
        private Dictionary<TableData, Tuple<List<object[]>, int>> operationStart;

        private Workspace(string path, bool folder)
        {
            this.path = path;
            this.folder = folder;
        }

        public string PathName { get { return path; } }

        private string DataFile { get { return folder ? Path.Combine(path, FolderDataFile) : path; } }

        #region opening and saving

        internal static IWorkspaceName CreateNew(string path, string name, bool folder)
        {
            string full = Path.GetFullPath(Path.Combine(path, name));
            lock (Registry)
            {
                if (File.Exists(full) || Directory.Exists(full))
                    throw new IOException("A geodatabase already exists at " + full);
                if (folder)
                    Directory.CreateDirectory(full);
                Workspace workspace = new Workspace(full, folder);
                workspace.Save();
                Registry[full] = workspace;
            }
            return new WorkspaceNameClass { PathName = full };
        }

        /// <summary>The open store of that path, read again from disk when another process has written it.</summary>
        internal static Workspace OpenPath(string path)
        {
            string full = Path.GetFullPath(path);
            lock (Registry)
            {
                Workspace workspace = new Workspace(full, Directory.Exists(full));
                if (!File.Exists(workspace.DataFile))
                    throw new FileNotFoundException("No geodatabase at " + path);
                Workspace open;
                if (Registry.TryGetValue(full, out open) && open.stamp == File.GetLastWriteTimeUtc(workspace.DataFile))
                    return open;
                workspace.Load();
                Registry[full] = workspace;
                return workspace;
            }
        }

        /// <summary>
        /// Splits "workspace\dataset\name" or "workspace\name", joined with backslashes, into the
        /// open workspace and the dataset and table names.
        /// </summary>
        /// <summary>The store that a connection's DATABASE property names.</summary>
        internal static Workspace OpenConnection(IPropertySet connectionProperties)
        {
            return OpenPath((string)((PropertySetClass)connectionProperties).GetProperty("DATABASE"));
        }

        internal static Workspace Resolve(string catalogPath, out string dataset, out string name)
        {
            string[] parts = catalogPath.Split('\\');
            for (int k = parts.Length - 1; k >= 1; k--)
            {
                string candidate = string.Join("\\", parts.Take(k));
                bool known;
                lock (Registry)
                    known = Registry.ContainsKey(Path.GetFullPath(candidate));
                if (known || File.Exists(candidate) || Directory.Exists(candidate))
                {
                    Workspace workspace = OpenPath(candidate);
                    string[] rest = parts.Skip(k).ToArray();
                    dataset = rest.Length > 1 ? rest[0] : null;
                    name = rest[rest.Length - 1];
                    return workspace;
                }
            }
            throw new FileNotFoundException("No geodatabase in " + catalogPath);
        }

        internal void SaveIfIdle()
        {
            if (!editing && dirty)
                Save();
        }

        public void Dispose() { SaveIfIdle(); }

        private void Save()
        {
            JsonObject root = new JsonObject
            {
                ["Format"] = "Geodatabase stand-in (JSON)",
                ["Datasets"] = new JsonArray(datasets.Select(d => (JsonNode)new JsonObject { ["Name"] = d.Key, ["SpatialReference"] = SpatialReferenceToJson(d.Value) }).ToArray()),
                ["Tables"] = new JsonArray(tables.Select(t => (JsonNode)TableToJson(t)).ToArray())
            };
            File.WriteAllText(DataFile, root.ToJsonString(WriteOptions));
            stamp = File.GetLastWriteTimeUtc(DataFile);
            dirty = false;
        }

        private void Load()
        {
            JsonObject root = JsonNode.Parse(File.ReadAllText(DataFile)).AsObject();
            foreach (JsonObject dataset in root["Datasets"].AsArray())
                datasets[(string)dataset["Name"]] = SpatialReferenceFromJson(dataset["SpatialReference"]);
            foreach (JsonObject table in root["Tables"].AsArray())
                tables.Add(TableFromJson(table));
            stamp = File.GetLastWriteTimeUtc(DataFile);
        }

        private static JsonObject TableToJson(TableData table)
        {
            // Only name, type, length, precision and geometry type of each field are written, so
            // any other property a field carries is lost once the store is read back, unlike a
            // real geodatabase, which keeps the full field definition.
            return new JsonObject
            {
                ["Name"] = table.Name,
                ["Dataset"] = table.Dataset,
                ["Kind"] = table.Kind.ToString(),
                ["ReferenceScale"] = table.ReferenceScale,
                ["SpatialReference"] = SpatialReferenceToJson(table.SpatialReference),
                ["NextOid"] = table.NextOid,
                ["Fields"] = new JsonArray(table.Fields.List.Select(f => (JsonNode)new JsonObject
                {
                    ["Name"] = f.Name,
                    ["Type"] = f.Type.ToString(),
                    ["Length"] = f.Length,
                    ["Precision"] = f.Precision,
                    ["GeometryType"] = f.GeometryDef == null ? null : ((GeometryDefClass)f.GeometryDef).GeometryType.ToString()
                }).ToArray()),
                ["Rows"] = new JsonArray(table.Rows.Select(r => (JsonNode)new JsonArray(r.Select(ValueToJson).ToArray())).ToArray())
            };
        }

        private static TableData TableFromJson(JsonObject json)
        {
            TableData table = new TableData
            {
                Name = (string)json["Name"],
                Dataset = (string)json["Dataset"],
                Kind = Enum.Parse<TableKind>((string)json["Kind"]),
                ReferenceScale = (double)json["ReferenceScale"],
                SpatialReference = SpatialReferenceFromJson(json["SpatialReference"]),
                NextOid = (int)json["NextOid"]
            };
            foreach (JsonObject field in json["Fields"].AsArray())
            {
                FieldClass f = new FieldClass { Name = (string)field["Name"], Type = Enum.Parse<esriFieldType>((string)field["Type"]), Length = (int)field["Length"], Precision = (int)field["Precision"] };
                if (field["GeometryType"] != null)
                    f.GeometryDef = new GeometryDefClass { GeometryType = Enum.Parse<esriGeometryType>((string)field["GeometryType"]), SpatialReference = table.SpatialReference };
                table.Fields.AddField(f);
            }
            foreach (JsonArray row in json["Rows"].AsArray())
                table.Rows.Add(row.Select((v, i) => ValueFromJson(v, table.Fields.List[i].Type)).ToArray());
            return table;
        }

        private static JsonNode ValueToJson(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (value is IGeometry)
                return GeometryToJson((IGeometry)value);
            if (value is StoredElement)
                return ((StoredElement)value).Json.DeepClone();
            if (value is int)
                return (int)value;
            if (value is double)
                return (double)value;
            return value is string ? (string)value : null;
        }

        private static object ValueFromJson(JsonNode node, esriFieldType type)
        {
            if (node == null)
                return DBNull.Value;
            switch (type)
            {
                case esriFieldType.esriFieldTypeOID:
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                    return (int)node;
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                    return (double)node;
                case esriFieldType.esriFieldTypeDate:
                    return DateTime.Parse((string)node, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeGeometry:
                    return (object)GeometryFromJson(node) ?? DBNull.Value;
                case esriFieldType.esriFieldTypeBlob:
                    return new StoredElement { Json = node.DeepClone().AsObject() };
                default:
                    return (string)node;
            }
        }

        private static JsonArray CoordinatesToJson(IEnumerable<Nts.Coordinate[]> parts)
        {
            return new JsonArray(parts.Select(p => (JsonNode)new JsonArray(p.Select(c => (JsonNode)new JsonArray(c.X, c.Y)).ToArray())).ToArray());
        }

        private static IEnumerable<Nts.Coordinate[]> CoordinatesFromJson(JsonNode parts)
        {
            return parts.AsArray().Select(p => p.AsArray().Select(c => new Nts.Coordinate((double)c[0], (double)c[1])).ToArray());
        }

        internal static JsonNode GeometryToJson(IGeometry geometry)
        {
            // Only points, polylines and polygons are written, and only their X and Y; any other
            // geometry gives null and Z or M values are dropped, whereas a Z- or M-aware feature
            // class in ArcObjects keeps them.
            if (geometry is PointClass)
                return geometry.IsEmpty ? null : new JsonObject { ["x"] = ((PointClass)geometry).X, ["y"] = ((PointClass)geometry).Y };
            if (geometry is PolylineClass)
                return new JsonObject { ["paths"] = CoordinatesToJson(((PolylineClass)geometry).Paths) };
            if (geometry is PolygonClass)
                return new JsonObject { ["rings"] = CoordinatesToJson(((PolygonClass)geometry).Rings) };
            return null;
        }

        internal static IGeometry GeometryFromJson(JsonNode node)
        {
            if (node == null)
                return null;
            if (node["x"] != null)
                return new PointClass { X = (double)node["x"], Y = (double)node["y"] };
            if (node["paths"] != null)
                return new PolylineClass(CoordinatesFromJson(node["paths"]));
            PolygonClass polygon = new PolygonClass();
            polygon.Rings.AddRange(CoordinatesFromJson(node["rings"]));
            return polygon;
        }

        private static JsonNode SpatialReferenceToJson(ProjectedCoordinateSystemClass sr)
        {
            if (sr == null)
                return null;
            return new JsonObject { ["Text"] = sr.Text, ["FactoryCode"] = sr.FactoryCode, ["IsHighPrecision"] = sr.IsHighPrecision, ["XYResolution"] = sr.XYResolution, ["XYTolerance"] = sr.XYTolerance, ["ZTolerance"] = sr.ZTolerance, ["MTolerance"] = sr.MTolerance };
        }

        private static ProjectedCoordinateSystemClass SpatialReferenceFromJson(JsonNode node)
        {
            if (node == null)
                return null;
            return new ProjectedCoordinateSystemClass { Text = (string)node["Text"], FactoryCode = (int)node["FactoryCode"], IsHighPrecision = (bool)node["IsHighPrecision"], XYResolution = (double)node["XYResolution"], XYTolerance = (double)node["XYTolerance"], ZTolerance = (double)node["ZTolerance"], MTolerance = (double)node["MTolerance"] };
        }

        #endregion

        #region schema

        private TableData Find(string name)
        {
            return tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IFeatureClass OpenFeatureClass(string Name)
        {
            TableData table = Find(Name);
            if (table == null || table.Kind == TableKind.Table)
                throw new ArgumentException("No feature class named " + Name + " in " + path);
            return new TableClass(this, table);
        }

        public ITable OpenTable(string Name)
        {
            TableData table = Find(Name);
            if (table == null)
                throw new ArgumentException("No table named " + Name + " in " + path);
            return new TableClass(this, table);
        }

        public IFeatureDataset CreateFeatureDataset(string Name, ISpatialReference SpatialReference)
        {
            if (datasets.ContainsKey(Name))
                throw new ArgumentException("The feature dataset " + Name + " exists.");
            datasets[Name] = (ProjectedCoordinateSystemClass)SpatialReference;
            Save();
            return new FeatureDatasetClass { Workspace = this, Name = Name };
        }

        /// <summary>
        /// CLSID, EXTCLSID and ConfigKeyword are ignored here; ArcObjects uses them to pick the
        /// class behavior and the storage configuration.
        /// </summary>
        public ITable CreateTable(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ConfigKeyword)
        {
            return Create(Name, null, Fields, TableKind.Table, 0);
        }

        public IFeatureClass CreateAnnotationClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ShapeFieldName, string ConfigKeyword, IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCreate, bool updateOnShapeChange, bool requireSymbolID)
        {
            // Only the name, fields, destination dataset and reference scale are used; annotation
            // properties, symbol collection, source feature class and the auto-create, update and
            // symbol-ID flags are ignored, so no feature-linked or symbol-based behavior comes of
            // them here.
            IGraphicsLayerScale scale = referenceScale as IGraphicsLayerScale;
            return Create(Name, dstFeatureDataset == null ? null : dstFeatureDataset.Name, Fields, TableKind.Annotation, scale == null ? 0 : scale.ReferenceScale);
        }

        /// <summary>A new table with the given fields, an OBJECTID first when they have none.</summary>
        internal TableClass Create(string name, string dataset, IFields fields, TableKind kind, double referenceScale)
        {
            if (Find(name) != null)
                throw new ArgumentException("The table " + name + " exists.");
            TableData table = new TableData { Name = name, Dataset = dataset, Kind = kind, ReferenceScale = referenceScale };
            foreach (FieldClass field in ((FieldsClass)fields).List)
                table.Fields.AddField(field.Copy());
            if (!table.Fields.List.Any(f => f.Type == esriFieldType.esriFieldTypeOID))
                table.Fields.List.Insert(0, new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID, Length = 4 });
            if (kind == TableKind.Annotation && table.Fields.FindField(TableData.ElementField) < 0)
                table.Fields.AddField(new FieldClass { Name = TableData.ElementField, Type = esriFieldType.esriFieldTypeBlob });
            if (kind != TableKind.Table)
            {
                FieldClass shape = table.Fields.List.First(f => f.Type == esriFieldType.esriFieldTypeGeometry);
                table.SpatialReference = (shape.GeometryDef == null ? null : ((GeometryDefClass)shape.GeometryDef).SpatialReference) as ProjectedCoordinateSystemClass;
                if (table.SpatialReference == null && dataset != null)
                    datasets.TryGetValue(dataset, out table.SpatialReference);
            }
            tables.Add(table);
            Save();
            return new TableClass(this, table);
        }

        internal void Delete(string name)
        {
            tables.Remove(Find(name));
            Save();
        }

        internal bool Exists(string name) { return Find(name) != null; }

        internal void AddField(TableData table, FieldClass field)
        {
            if (table.Fields.FindField(field.Name) >= 0)
                throw new ArgumentException("The field " + field.Name + " exists.");
            table.Fields.AddField(field.Copy());
            table.Rows = table.Rows.Select(r => r.Concat(new object[] { DBNull.Value }).ToArray()).ToList();
            Save();
        }

        public IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType propertyGroup, int PropertyType)
        {
            // Every property group and type answers supported with the value true, whatever is
            // asked; ArcObjects returns the workspace's actual value for each.
            return new WorkspacePropertyClass { IsSupported = true, PropertyValue = true };
        }

        #endregion

        #region rows and edits

        internal int Insert(TableData table, object[] values)
        {
            object[] row = (object[])values.Clone();
            int oid = table.NextOid++;
            row[table.Fields.List.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID)] = oid;
            table.Rows.Add(row);
            dirty = true;
            return oid;
        }

        internal void Update(object[] stored, object[] values)
        {
            Array.Copy(values, stored, stored.Length);
            dirty = true;
        }

        private Dictionary<TableData, Tuple<List<object[]>, int>> Snapshot()
        {
            return tables.ToDictionary(t => t, t => Tuple.Create(t.Rows.Select(r => (object[])r.Clone()).ToList(), t.NextOid));
        }

        private void Restore(Dictionary<TableData, Tuple<List<object[]>, int>> snapshot)
        {
            foreach (KeyValuePair<TableData, Tuple<List<object[]>, int>> item in snapshot)
            {
                item.Key.Rows = item.Value.Item1.Select(r => (object[])r.Clone()).ToList();
                item.Key.NextOid = item.Value.Item2;
            }
        }

        public void StartEditing(bool withUndoRedo)
        {
            // withUndoRedo is ignored: there is no undo or redo stack here, only a snapshot that
            // StopEditing(false) restores.
            editing = true;
            sessionStart = Snapshot();
        }

        public void StartEditOperation() { operationStart = Snapshot(); }

        public void StopEditOperation()
        {
            if (operationStart == null)
                throw new InvalidOperationException("No edit operation is in progress.");
            operationStart = null;
        }

        public void AbortEditOperation()
        {
            if (operationStart != null)
                Restore(operationStart);
            operationStart = null;
        }

        public void StopEditing(bool saveEdits)
        {
            if (!saveEdits && sessionStart != null)
                Restore(sessionStart);
            editing = false;
            sessionStart = null;
            if (saveEdits)
                Save();
        }

        #endregion
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    using ESRI.ArcGIS.Geodatabase;

    public interface AccessWorkspaceFactory : IWorkspaceFactory { }

    public interface FileGDBWorkspaceFactory : IWorkspaceFactory { }

    /// <summary>A personal geodatabase: the .mdb path is one JSON file.</summary>
    public class AccessWorkspaceFactoryClass : AccessWorkspaceFactory
    {
        public IWorkspaceName Create(string path, string Name, IPropertySet ConnectionProperties, int hWnd) { return Workspace.CreateNew(path, Name, false); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return Workspace.OpenPath(fileName); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return Workspace.OpenConnection(ConnectionProperties); }
    }

    /// <summary>A file geodatabase: the .gdb path is a folder.</summary>
    public class FileGDBWorkspaceFactoryClass : FileGDBWorkspaceFactory
    {
        public IWorkspaceName Create(string path, string Name, IPropertySet ConnectionProperties, int hWnd) { return Workspace.CreateNew(path, Name, true); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return Workspace.OpenPath(fileName); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return Workspace.OpenConnection(ConnectionProperties); }
    }

    /// <summary>
    /// No enterprise geodatabase server can be had here: a connection opens the stand-in
    /// geodatabase at the path that its DATABASE property names, whose schema exists beforehand.
    /// </summary>
    public class SdeWorkspaceFactoryClass : IWorkspaceFactory
    {
        /// <summary>
        /// ArcObjects writes an enterprise connection file here; this stub throws instead.
        /// </summary>
        public IWorkspaceName Create(string path, string Name, IPropertySet ConnectionProperties, int hWnd) { throw new NotSupportedException("An enterprise geodatabase is not created from here."); }
        /// <summary>
        /// fileName is taken as the path of the store itself, where ArcObjects reads the connection
        /// properties from an .sde connection file.
        /// </summary>
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return Workspace.OpenPath(fileName); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return Workspace.OpenConnection(ConnectionProperties); }
    }
}
