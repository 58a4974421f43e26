/*
 * Helpers that import VCT files with VCTConvertGeodatabaseHelper and read the resulting
 * geodatabases back as features, rows, field values and WKB.
 */
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Helper;

namespace TALDAVEL.Framework.VCT.Tests
{
    /// <summary>Reads a geodatabase back through the stand-in's interfaces.</summary>
    internal static class Gdb
    {
        /// <summary>Opens a copy of the file, so what is read comes from disk.</summary>
        public static IFeatureWorkspace OpenCopy(string mdb)
        {
            // The copy goes into a fresh folder and keeps the original file name.
            string copy = Path.Combine(TestData.NewFolder(), Path.GetFileName(mdb));
            File.Copy(mdb, copy);
            return (IFeatureWorkspace)new AccessWorkspaceFactoryClass().OpenFromFile(copy, 0);
        }

        public static IFeatureWorkspace Open(string path)
        {
            // Picks the factory by extension: ".mdb" opens a personal geodatabase, and any other
            // path opens as a file geodatabase.
            IWorkspaceFactory factory = path.EndsWith(".mdb") ? new AccessWorkspaceFactoryClass() : (IWorkspaceFactory)new FileGDBWorkspaceFactoryClass();
            return (IFeatureWorkspace)factory.OpenFromFile(path, 0);
        }

        /// <summary>Imports a VCT (into a new personal geodatabase unless told otherwise) and gives its path.</summary>
        public static string Import(string vct, int type = 0, string root = null, bool newName = false)
        {
            VCTConvertGeodatabaseHelper helper = new VCTConvertGeodatabaseHelper();
            // Without a root, each import lands in its own fresh folder.
            helper.RootPath = root ?? TestData.NewFolder();
            return helper.VCTConvertGeodatabse(vct, type, false, newName);
        }

        public static List<IFeature> Features(IFeatureWorkspace workspace, string name)
        {
            List<IFeature> result = new List<IFeature>();
            IFeatureCursor cursor = workspace.OpenFeatureClass(name).Search(null, false);
            IFeature feature;
            // The search is non-recycling, so each feature kept in the list is a separate object.
            while ((feature = cursor.NextFeature()) != null)
                result.Add(feature);
            return result;
        }

        public static List<IRow> Rows(IFeatureWorkspace workspace, string name)
        {
            List<IRow> result = new List<IRow>();
            ICursor cursor = workspace.OpenTable(name).Search(null, false);
            IRow row;
            while ((row = cursor.NextRow()) != null)
                result.Add(row);
            return result;
        }

        public static object Value(IRowBuffer row, string field)
        {
            return row.get_Value(row.Fields.FindField(field));
        }

        /// <summary>A shape decoded from the WKB that the stand-in writes.</summary>
        public static WKBGeometry Wkb(IGeometry shape)
        {
            // Converts the shape to a WKB byte array and decodes it with WKBConvertor, so tests
            // can read ring and point counts.
            return WKBConvertor.FromWKB((byte[])new GeometryEnvironmentClass().CreateWkbVariantFromGeometry(shape));
        }

        public static IGeometry FromWkb(byte[] wkb)
        {
            IGeometry geometry;
            int count;
            // The byte count returned by the conversion is not used.
            new GeometryEnvironmentClass().CreateGeometryFromWkbVariant(wkb, out geometry, out count);
            return geometry;
        }
    }
}
