// Stand-in for the ArcObjects spatial reference classes (COM, Windows only): a spatial reference
// keeps the projection text it was made from, with its precision, resolution and tolerances.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public interface ISpatialReference { }

    public interface IProjectedCoordinateSystem : ISpatialReference { }

    public interface ISpatialReferenceFactory
    {
        void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
    }

    public interface IControlPrecision2
    {
        bool IsHighPrecision { get; set; }
    }

    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
        void SetDefaultXYResolution();
    }

    public interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
        double ZTolerance { get; set; }
        double MTolerance { get; set; }
    }

    public interface IESRISpatialReferenceGEN2
    {
        void ExportToESRISpatialReference2(out string str, out int cBytes);
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        public void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead)
        {
            // The text is kept as given, unparsed, so malformed text raises no error here, whereas
            // ArcObjects parses it and fails on bad input.
            spatialReference = new ProjectedCoordinateSystemClass { Text = spatialReferenceInfo };
            bytesRead = spatialReferenceInfo.Length;
        }

        /// <summary>No projection database here: the system keeps its code and has no text.</summary>
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType)
        {
            return new ProjectedCoordinateSystemClass { FactoryCode = pcsType, Text = string.Empty };
        }
    }

    internal class ProjectedCoordinateSystemClass : IProjectedCoordinateSystem, IControlPrecision2, ISpatialReferenceResolution, ISpatialReferenceTolerance, IESRISpatialReferenceGEN2
    {
        public string Text { get; set; }
        public int FactoryCode { get; set; }
        public bool IsHighPrecision { get; set; }
        public double XYResolution { get; set; }
        public double XYTolerance { get; set; }
        public double ZTolerance { get; set; }
        public double MTolerance { get; set; }

        /// <summary>
        /// Does nothing here; in ArcObjects it sets the XY domain from the system's horizon.
        /// </summary>
        public void ConstructFromHorizon() { }

        public void SetDefaultXYResolution() { XYResolution = IsHighPrecision ? 0.0001 : 0.001; }

        public void ExportToESRISpatialReference2(out string str, out int cBytes)
        {
            str = Text;
            cBytes = Text.Length;
        }
    }
}
