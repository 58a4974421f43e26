using System;

namespace TALDAVEL.Framework.VCT.Extend
{
    public static class ExtendMethd
    {
        /// <summary>
        /// 转换为字符串（空值返回空字符串）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToTrim(this object value) {
            // Both null and database nulls become empty strings, so callers never see the text of
            // DBNull.
            if (value == null || value == DBNull.Value) {
                return string.Empty;
            }
            return value.ToString();
        }

        /// <summary>
        /// 对象转换为双精度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ToDouble(this object value)
        {
            // Unparseable text yields 0, the default of the TryParse result. Parsing follows the
            // current culture.
            if (value == null)
                return 0;
            double result;
            double.TryParse(value.ToString(), out result);
            return result;
        }

        /// <summary>
        /// 对象转换为双精度
        /// </summary>
        /// <param name="value"></param>
        /// <param name="w">小数点后位数</param>
        /// <returns></returns>
        public static double ToDouble(this object value, int w) {
            if (value == null)
                return 0;
            double result;
            double.TryParse(value.ToString(), out result);
            // Values are rounded away from zero, so with w = 2 1.235 becomes 1.24 and -1.235 becomes
            // -1.24.
            if (result != 0)
            {
                result = Math.Round(result, w, MidpointRounding.AwayFromZero);
            }
            return result;
        }

        /// <summary>
        /// 对象转换为精确小数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal ToDecimal(this object value)
        {
            // Unparseable text yields decimal.Zero.
            if (value == null)
                return decimal.Zero;
            decimal result;
            decimal.TryParse(value.ToString(), out result);
            return result;
        }

        /// <summary>
        /// 对象转换为精确小数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="w">小数点位数</param>
        /// <returns></returns>
        public static decimal ToDecimal(this object value,int w) {
            if (value == null)
                return decimal.Zero;                
            decimal result;
            decimal.TryParse(value.ToString(), out result);
            if (result != decimal.Zero) {
                result = Math.Round(result, w, MidpointRounding.AwayFromZero);
            }
            return result;
        }
    }
}
