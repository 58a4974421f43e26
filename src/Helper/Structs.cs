/*
 * Declares structs laid out to match Well-Known Binary geometry records for use with the interop
 * marshaler, plus the byte order and geometry type enums they begin with. Every WKB-prefixed
 * struct opens with the same one-byte order and four-byte type header. Structs for multi-part
 * records follow that header with a count and an inline array that the marshaler sizes to one
 * element. The rest of a variable-length record therefore lies past the struct's marshaled size.
 */
using System.Runtime.InteropServices;

namespace TALDAVEL.Framework.VCT.Helper
{
    /// <summary>
    /// Sequential layout with one-byte packing keeps fields in declaration order, with no padding,
    /// so the struct follows the binary record: one byte order byte, a four-byte type, then the
    /// count and point data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBLineString
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint numPoints;
        /// <summary>
        /// SizeConst = 1 makes the marshaler copy exactly one Point2D inline after numPoints; when
        /// numPoints is above 1, the remaining points sit in the buffer beyond this struct and are
        /// not filled in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public Point2D[] points;
    }

    /// <summary>
    /// A ring carries no byte order or type header, only its count and points, matching how WKB
    /// writes rings inside a polygon. Unlike the other structs, it uses default packing rather than
    /// Pack = 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LinearRing
    {
        public uint numPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public Point2D[] points;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBMultiLineString
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint num_wkbLineStrings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public WKBLineString[] wkbLineStrings;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBMultiPoint
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint num_wkbPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public WKBPoint[] wkbPoints;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBMultiPolygon
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint num_wkbPolygons;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public WKBPolygon[] wkbPolygons;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBObject
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        /// <summary>
        /// Holds only the shared header, so its two fields can be read to learn byte order and type
        /// before a record is treated as a specific struct.
        /// </summary>
        private int[] Marshaling;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBPoint
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public Point2D point;
        private int[] Marshaling;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBPolygon
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint numRings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public LinearRing[] rings;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WKBGeometryCollection
    {
        public WKBByteOrder byteOrder;
        public WKBGeometryType wkbType;
        public uint num_wkbGeometries;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public WKBGeometry[] wkbGeometries;
    }

    /// <summary>
    /// Backed by byte to fill the single WKB order byte; in WKB, 0 (wkbXDR) means big-endian and 1
    /// (wkbNDR) little-endian.
    /// </summary>
    public enum WKBByteOrder : byte
    {
        wkbXDR,
        wkbNDR
    }

    /// <summary>
    /// Backed by uint to fill the four-byte type field. Implicit numbering gives wkbPoint 1 through
    /// wkbGeometryCollection 7, the WKB type codes, with wkbNone as 0.
    /// </summary>
    public enum WKBGeometryType : uint
    {
        wkbNone = 0,
        wkbPoint,
        wkbLineString,
        wkbPolygon,
        wkbMultiPoint,
        wkbMultiLineString,
        wkbMultiPolygon,
        wkbGeometryCollection
    }
}
