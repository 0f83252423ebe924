using System;
using System.Globalization;

namespace Jalsano.Framework
{
    /// <summary>
    /// Conversions of page and database values. A value that does not convert gives the type's
    /// default. Amounts are read with '.' as the decimal point, dates as typed on the page (dd/MM/yyyy).
    /// </summary>
    public static class Common
    {
        public static int ConvertToInt(object value)
        {
            int result;
            int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        public static double ConvertToDouble(object value)
        {
            double result;
            double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }

        public static string ConvertToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        public static DateTime ConvertToDateTime(object value)
        {
            DateTime result;
            DateTime.TryParseExact(ConvertToString(value).Trim(), "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            return result;
        }
    }
}
