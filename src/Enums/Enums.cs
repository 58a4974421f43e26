/*
 * Enumerations of map scales and of VCT column data types.
 */
namespace TALDAVEL.Framework.VCT.Enums
{
    /// <summary>
    /// 比例尺枚举
    /// </summary>
    public enum MapScaleEnum
    {
        /// <summary>
        /// Each value is the scale number itself, so (int)MapScaleEnum.G is 10000.
        /// </summary>
        I = 2000,
        H = 5000,
        G = 10000,
        F = 25000,
        E = 50000,
        D = 100000,
        C = 250000,
        B = 500000
    }

    /// <summary>
    /// Without explicit values CHAR is 0 through VARBIN at 11, so inserting or reordering members
    /// changes those numbers.
    /// </summary>
    public enum VctColumsTypeEnum
    {
        CHAR,
        VARCHAR,
        INT,
        INT2,
        INT4,
        INT8,
        FLOAT,
        DOUBLE,
        DATE,
        DATETIME,
        TIME,
        VARBIN
    }
}
