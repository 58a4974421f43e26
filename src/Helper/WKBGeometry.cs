/*
 * Result holder for WKBConvertor. The property matching the decoded type is set and the others
 * keep their defaults; unrecognised types set only wkbObject.
 */
namespace TALDAVEL.Framework.VCT.Helper
{
    public class WKBGeometry
    {
        public WKBObject wkbObject;
        public WKBPoint Point { get; set; }
        public WKBLineString LineString { get; set; }
        public WKBPolygon Polygon { get; set; }
        public WKBMultiPoint MPoint { get; set; }
        public WKBMultiLineString MLineString { get; set; }
        public WKBMultiPolygon MPolygon { get; set; }
        public WKBGeometryCollection Collection { get; set; }
    }
}
