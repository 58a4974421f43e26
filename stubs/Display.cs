// Stand-in for the ArcObjects Display and Carto assemblies (COM, Windows only): text elements,
// text symbols, colours and the annotation interfaces hold what is set on them.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public interface IColor { }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    public enum esriTextHorizontalAlignment
    {
        esriTHALeft = 0,
        esriTHACenter = 1,
        esriTHARight = 2,
        esriTHAFull = 3
    }

    public enum esriTextVerticalAlignment
    {
        esriTVATop = 0,
        esriTVACenter = 1,
        esriTVABaseline = 2,
        esriTVABottom = 3
    }

    public interface ITextSymbol
    {
        IColor Color { get; set; }
        stdole.IFontDisp Font { get; set; }
        double Angle { get; set; }
        double Size { get; set; }
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
    }

    public class TextSymbolClass : ITextSymbol
    {
        public IColor Color { get; set; }
        public stdole.IFontDisp Font { get; set; }
        public double Angle { get; set; }
        public double Size { get; set; }
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        public esriTextVerticalAlignment VerticalAlignment { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    using ESRI.ArcGIS.Display;

    public interface IElement
    {
        IGeometry Geometry { get; set; }
    }

    public interface ITextElement
    {
        string Text { get; set; }
        bool ScaleText { get; set; }
        ITextSymbol Symbol { get; set; }
    }

    public class TextElementClass : ITextElement, IElement
    {
        public string Text { get; set; }
        public bool ScaleText { get; set; }
        public ITextSymbol Symbol { get; set; }
        public IGeometry Geometry { get; set; }
    }

    public enum esriAnnotationStatus
    {
        esriAnnoStatusPlaced = 0,
        esriAnnoStatusUnplaced = 1
    }

    public interface IAnnotationFeature
    {
        IElement Annotation { get; set; }
    }

    public interface IAnnotationFeature2
    {
        IElement Annotation { get; set; }
        esriAnnotationStatus Status { get; set; }
    }

    public interface IGraphicsLayerScale
    {
        double ReferenceScale { get; set; }
        esriUnits Units { get; set; }
    }

    public class GraphicsLayerScaleClass : IGraphicsLayerScale
    {
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; }
    }

    public interface IFeatureWorkspaceAnno
    {
        IFeatureClass CreateAnnotationClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ShapeFieldName, string ConfigKeyword, IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCreate, bool updateOnShapeChange, bool requireSymbolID);
    }
}
