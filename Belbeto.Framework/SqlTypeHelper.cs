/*
 * Sorts database column type names into a few descriptive labels, comparing text without regard to
 * case. Each method first turns its argument into a string with Convert.ToString, so a SqlDbType
 * value and its name in any casing are treated alike. The constants add a few type names beyond
 * SqlDbType that the numeric and string checks also accept.
 */
using System;
using System.Data;

namespace Belbeto.Framework
{
    public class SqlTypeHelper
    {
          /// <summary>
          /// Type names outside SqlDbType that the numeric and string checks also accept.
          /// </summary>
          public const string NUMERIC = "Numeric";
        public const string NUMBER = "Number";
        public const string VARCHAR2 = "Varchar2";
        public const string NVARCHAR2 = "NVarchar2";
        public const string INTEGER = "Integer";
        public const string CLOB = "Clob";
        public const string NCLOB = "NClob";


        public static string GetSqlTypeName<T>(T type)
        {
            // Checks run in a fixed order and the first match wins: date, GUID, numeric, bit,
            // binary, then string. SqlDbType.Int and the text "number" both get the numeric label,
            // while "DateTime2" matches none and is returned unchanged.
            string sqlType = Convert.ToString(type);

            if (SqlTypeHelper.IsSqlTypeDateTime(sqlType))
            {
                return "日期型";
            }
            else if (String.Compare(sqlType, SqlDbType.UniqueIdentifier.ToString(), true) == 0)
            {
                return "GUID型";
            }
            else if (SqlTypeHelper.IsSqlTypeFigure(sqlType))
            {
                return "数值型";
            }
            else if (String.Compare(sqlType, SqlDbType.Bit.ToString(), true) == 0)
            {
                return "BOOL型";
            }
            else if (String.Compare(sqlType, SqlDbType.Binary.ToString(), true) == 0)
            {
                return "二进制型";
            }
            else if (SqlTypeHelper.IsSqlTypeString(sqlType))
            {
                return "字符型";
            }

            return sqlType;
        }

        public static bool IsSqlTypeDateTime<T>(T type)
        {
            string sqlType = Convert.ToString(type);

            // Only DateTime and Date match; other date-like names such as SmallDateTime fall
            // through to the later checks.
            if (String.Compare(sqlType, SqlDbType.DateTime.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.Date.ToString(), true) == 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsSqlTypeFigure<T>(T type)
        {
            string sqlType = Convert.ToString(type);

            if (String.Compare(sqlType, SqlDbType.BigInt.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.Int.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.SmallInt.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.TinyInt.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlTypeHelper.NUMERIC, true) == 0 ||
                String.Compare(sqlType, SqlTypeHelper.NUMBER, true) == 0||
                String.Compare(sqlType, SqlTypeHelper.INTEGER, true) == 0 ||
                String.Compare(sqlType, SqlDbType.Decimal.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.Float.ToString(), true) == 0 )
            {
                return true;
            }

            return false;
        }
        public static bool IsSqlTypeString<T>(T type)
        {
            string sqlType = Convert.ToString(type);
            if (String.Compare(sqlType, SqlDbType.NVarChar.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.VarChar.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.NChar.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.Char.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.Text.ToString(), true) == 0 ||
                String.Compare(sqlType, SqlDbType.NText.ToString(), true) == 0 ||
                 String.Compare(sqlType, SqlTypeHelper.VARCHAR2, true) == 0 ||
                String.Compare(sqlType, SqlTypeHelper.NVARCHAR2, true) == 0 ||
                 String.Compare(sqlType, SqlTypeHelper.CLOB, true) == 0 ||
                  String.Compare(sqlType, SqlTypeHelper.NCLOB, true) == 0 ||
                  String.Compare(sqlType, string.Empty, true) == 0 )
            {
                return true;
            }
            return false;
        }
    }
}
