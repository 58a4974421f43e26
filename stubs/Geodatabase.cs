// Stand-in for the ArcObjects Geodatabase assembly (COM, Windows only): only the members that the
// library calls. Tables, feature classes, rows and cursors work on the stand-in store (Workspace).
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0,
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7,
        esriFieldTypeBlob = 8
    }

    public enum esriFeatureType
    {
        esriFTSimple = 1,
        esriFTAnnotation = 11
    }

    public enum esriWorkspacePropertyGroupType
    {
        esriWorkspacePropertyGroup = 0
    }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
    }

    public interface IFieldEdit
    {
        string Name { get; set; }
        esriFieldType Type { get; set; }
        int Length { get; set; }
        int Precision { get; set; }
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public class FieldClass : IField, IFieldEdit
    {
        public string Name { get; set; }
        public esriFieldType Type { get; set; }
        public int Length { get; set; }
        public int Precision { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set { Name = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }

        internal FieldClass Copy()
        {
            return new FieldClass { Name = Name, Type = Type, Length = Length, Precision = Precision, GeometryDef = GeometryDef };
        }
    }

    public interface IGeometryDef { }

    public interface IGeometryDefEdit
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
    }

    public interface IFields
    {
        IField get_Field(int Index);
        int FindField(string Name);
    }

    public interface IFieldsEdit
    {
        void AddField(IField Field);
    }

    /// <summary>An ordered field list; FindField ignores case and gives -1 for a missing name.</summary>
    public class FieldsClass : IFields, IFieldsEdit
    {
        internal readonly List<FieldClass> List = new List<FieldClass>();

        internal int FieldCount { get { return List.Count; } }
        public IField get_Field(int Index) { return List[Index]; }
        public int FindField(string Name) { return List.FindIndex(f => string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase)); }
        public void AddField(IField Field) { List.Add((FieldClass)Field); }
    }

    public interface IEnumFieldError { }

    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { set; }
        void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields);
    }

    /// <summary>Copies the fields, replacing characters that a field name can't hold with '_'.</summary>
    public class FieldCheckerClass : IFieldChecker
    {
        /// <summary>
        /// The workspace is ignored in this stub, so names are not checked against what that
        /// workspace accepts, unlike ArcObjects, which validates field names for the workspace it
        /// is given.
        /// </summary>
        public IWorkspace ValidateWorkspace { set { } }

        public void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields)
        {
            FieldsClass fixedFields = new FieldsClass();
            foreach (FieldClass field in ((FieldsClass)Fields).List)
            {
                FieldClass copy = field.Copy();
                copy.Name = new string(field.Name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                fixedFields.AddField(copy);
            }
            Error = null;
            FixedFields = fixedFields;
        }
    }

    public interface IWorkspace
    {
        string PathName { get; }
    }

    public interface IWorkspaceName { }

    public interface IWorkspaceFactory
    {
        IWorkspaceName Create(string path, string Name, IPropertySet ConnectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspace Open(IPropertySet ConnectionProperties, int hWnd);
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string Name);
        ITable OpenTable(string Name);
        ITable CreateTable(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ConfigKeyword);
        IFeatureDataset CreateFeatureDataset(string Name, ISpatialReference SpatialReference);
    }

    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        void StopEditing(bool saveEdits);
    }

    public interface IWorkspaceProperty
    {
        bool IsSupported { get; }
        object PropertyValue { get; }
    }

    public interface IWorkspaceProperties
    {
        IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType propertyGroup, int PropertyType);
    }

    public interface IFeatureDataset
    {
        string Name { get; }
        IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword);
    }

    public interface IQueryFilter { }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int Index);
        void set_Value(int Index, object Value);
    }

    public interface IRow : IRowBuffer { }

    public interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }

    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
    }

    public interface ICursor
    {
        IFields Fields { get; }
        object InsertRow(IRowBuffer buffer);
        IRow NextRow();
        void Flush();
    }

    public interface IFeatureCursor
    {
        object InsertFeature(IFeatureBuffer buffer);
        IFeature NextFeature();
        void UpdateFeature(IFeature Object);
        void Flush();
    }

    public interface ITable
    {
        ICursor Insert(bool useBuffering);
        IRowBuffer CreateRowBuffer();
        ICursor Search(IQueryFilter QueryFilter, bool Recycling);
    }

    public interface IFeatureClass
    {
        IFields Fields { get; }
        IFeatureDataset FeatureDataset { get; }
        int FeatureCount(IQueryFilter QueryFilter);
        void AddField(IField Field);
        IFeatureCursor Insert(bool useBuffering);
        IFeatureBuffer CreateFeatureBuffer();
        IFeatureCursor Search(IQueryFilter filter, bool Recycling);
        IFeatureCursor Update(IQueryFilter filter, bool Recycling);
    }

    internal class FeatureDatasetClass : IFeatureDataset
    {
        internal Workspace Workspace;

        public string Name { get; internal set; }

        public IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword)
        {
            // CLSID, EXTCLSID, ShapeFieldName and ConfigKeyword are ignored in this stub; only the
            // name, fields and the annotation-or-simple choice reach the store, unlike ArcObjects,
            // which uses them for the class's behaviour, extension, shape field and storage.
            return Workspace.Create(Name, this.Name, Fields, FeatureType == esriFeatureType.esriFTAnnotation ? TableKind.Annotation : TableKind.Feature, 0);
        }
    }

    /// <summary>A table or feature class of the store.</summary>
    internal class TableClass : ITable, IFeatureClass, IGeoDataset
    {
        internal readonly Workspace Workspace;
        internal readonly TableData Data;

        internal TableClass(Workspace workspace, TableData data)
        {
            Workspace = workspace;
            Data = data;
        }

        public IFields Fields { get { return Data.Fields; } }

        public IFeatureDataset FeatureDataset
        {
            get { return string.IsNullOrEmpty(Data.Dataset) ? null : new FeatureDatasetClass { Workspace = Workspace, Name = Data.Dataset }; }
        }

        public ISpatialReference SpatialReference { get { return Data.SpatialReference; } }

        public IEnvelope Extent { get { return EnvelopeClass.Of(Data.Rows.Select(r => Data.ShapeOf(r))); } }

        /// <summary>
        /// The query filter is ignored in this stub, so the count is always that of all rows,
        /// unlike ArcObjects, which counts only the rows matching the filter.
        /// </summary>
        public int FeatureCount(IQueryFilter QueryFilter) { return Data.Rows.Count; }

        public void AddField(IField Field) { Workspace.AddField(Data, (FieldClass)Field); }

        public IRowBuffer CreateRowBuffer() { return new RowClass(Data, null); }

        public IFeatureBuffer CreateFeatureBuffer() { return new RowClass(Data, null); }

        ICursor ITable.Insert(bool useBuffering) { return new CursorClass(Workspace, Data, false); }

        /// <summary>
        /// The filter and Recycling are both ignored in this stub: every search walks all rows,
        /// unlike ArcObjects, which returns only matching rows.
        /// </summary>
        ICursor ITable.Search(IQueryFilter QueryFilter, bool Recycling) { return new CursorClass(Workspace, Data, false); }

        IFeatureCursor IFeatureClass.Insert(bool useBuffering) { return new CursorClass(Workspace, Data, false); }

        /// <summary>
        /// As with table search, the filter is ignored here and every feature is returned.
        /// </summary>
        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool Recycling) { return new CursorClass(Workspace, Data, false); }

        /// <summary>
        /// The filter is ignored here too, so an update cursor visits every feature of the class.
        /// </summary>
        IFeatureCursor IFeatureClass.Update(IQueryFilter filter, bool Recycling) { return new CursorClass(Workspace, Data, true); }
    }

    /// <summary>
    /// A row buffer, a row or a feature. Values are converted to the field's type when set; an
    /// annotation feature keeps its text element in the ELEMENT field.
    /// </summary>
    internal class RowClass : IRow, IFeature, IFeatureBuffer, IAnnotationFeature, IAnnotationFeature2
    {
        internal readonly TableData Table;
        internal readonly object[] Values;
        internal readonly object[] Source;

        internal RowClass(TableData table, object[] source)
        {
            Table = table;
            Source = source;
            Values = source == null ? table.NewRow() : (object[])source.Clone();
        }

        public IFields Fields { get { return Table.Fields; } }

        public object get_Value(int Index) { return Values[Index] is IClone ? ((IClone)Values[Index]).Clone() : Values[Index]; }

        public void set_Value(int Index, object Value) { Values[Index] = Table.Coerce(Table.Fields.List[Index], Value); }

        public IGeometry Shape
        {
            get { return Table.ShapeOf(Values); }
            set { set_Value(Table.ShapeIndex, value); }
        }

        /// <summary>
        /// In this stub the status is kept only on this row object and is not written to any field,
        /// unlike ArcObjects, which stores it with the annotation feature.
        /// </summary>
        public esriAnnotationStatus Status { get; set; }

        public IElement Annotation
        {
            get
            {
                int index = Table.Fields.FindField(TableData.ElementField);
                return index < 0 ? null : StoredElement.ToElement(Values[index] as StoredElement);
            }
            set
            {
                set_Value(Table.Fields.FindField(TableData.ElementField), StoredElement.FromElement(value));
                Shape = value == null ? null : value.Geometry;
            }
        }
    }

    /// <summary>Insert, search and update cursor over one table.</summary>
    internal class CursorClass : ICursor, IFeatureCursor
    {
        private readonly Workspace workspace;
        private readonly TableData table;
        private readonly bool update;
        private readonly List<object[]> rows;
        private int position;

        internal CursorClass(Workspace workspace, TableData table, bool update)
        {
            this.workspace = workspace;
            this.table = table;
            this.update = update;
            rows = table.Rows.ToList();
        }

        public IFields Fields { get { return table.Fields; } }

        public object InsertRow(IRowBuffer buffer) { return workspace.Insert(table, ((RowClass)buffer).Values); }

        public object InsertFeature(IFeatureBuffer buffer) { return InsertRow(buffer); }

        /// <summary>
        /// Each call makes a new row object even for a recycling cursor, unlike ArcObjects, where a
        /// recycling cursor hands back the same object refilled.
        /// </summary>
        public IRow NextRow() { return position < rows.Count ? new RowClass(table, rows[position++]) : null; }

        public IFeature NextFeature() { return (IFeature)NextRow(); }

        public void UpdateFeature(IFeature Object)
        {
            if (!update)
                throw new InvalidOperationException("Not an update cursor.");
            RowClass row = (RowClass)Object;
            workspace.Update(row.Source, row.Values);
        }

        public void Flush() { workspace.SaveIfIdle(); }
    }
}
