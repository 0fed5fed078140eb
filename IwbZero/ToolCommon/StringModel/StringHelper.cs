/*
 * Static string helpers for padding, emptiness checks, lenient number, date and enum parsing, and
 * prefix and suffix handling.
 */
using System;
using System.Globalization;

namespace IwbZero.ToolCommon.StringModel
{
    public static class StringHelper
    {
        /// <summary>
        /// 左侧补齐到指定长度，如 LeftPad(8, 3, "0") 为 "008"；已超长的保持原样
        /// </summary>
        public static string LeftPad(object value, int totalLength, string pad)
        {
            var str = value?.ToString() ?? "";
            // The whole pad is prepended each round, so a multi-character pad can overshoot:
            // LeftPad(8, 4, "ab") gives "abab8". An empty pad returns the value unchanged, which
            // also keeps the loop from running forever.
            while (!string.IsNullOrEmpty(pad) && str.Length < totalLength)
            {
                str = pad + str;
            }
            return str;
        }

        /// <summary>
        /// null 或空串。接收 object，使同时引用 System.Web.WebPages（IsEmpty(this string)）的文件不产生歧义
        /// </summary>
        public static bool IsEmpty(this object value)
        {
            // Whitespace is not empty: " " gives false.
            return value == null || value.ToString().Length == 0;
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 转整数，无法转换时为 0
        /// </summary>
        public static int ValI(string value)
        {
            if (int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            // Non-integer text falls back to ValD and is truncated toward zero: "12.7" gives 12,
            // and "1,234" gives 1234. A decimal outside the int range makes the cast throw
            // OverflowException.
            return (int)ValD(value);
        }

        /// <summary>
        /// 转小数，无法转换时为 0
        /// </summary>
        public static decimal ValD(string value)
        {
            // Uses the invariant culture, so the dot is the decimal separator and commas group
            // thousands.
            return decimal.TryParse(value?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : 0M;
        }

        /// <summary>
        /// 转日期，无法转换时为 DateTime.MinValue
        /// </summary>
        public static DateTime StrToDt(string value)
        {
            // Uses the current culture's date formats, so the same text can parse differently on
            // machines with other settings.
            return DateTime.TryParse(value?.Trim(), out var result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// 保证以 prefix 开头
        /// </summary>
        public static string Sw(this string value, string prefix)
        {
            value = value ?? "";
            // Uses an ordinal comparison; a null value becomes just the prefix.
            return value.StartsWith(prefix, StringComparison.Ordinal) ? value : prefix + value;
        }

        /// <summary>
        /// 保证以 suffix 结尾
        /// </summary>
        public static string Ew(this string value, string suffix)
        {
            value = value ?? "";
            return value.EndsWith(suffix, StringComparison.Ordinal) ? value : value + suffix;
        }

        /// <summary>
        /// 去空格并转大写
        /// </summary>
        public static string UAndT(this string value)
        {
            return (value ?? "").Trim().ToUpperInvariant();
        }

        /// <summary>
        /// 按名称（不区分大小写）取枚举值，无此名称时为默认值
        /// </summary>
        public static TEnum GetEnumByName<TEnum>(this string name) where TEnum : struct, Enum
        {
            // Enum.TryParse also accepts numeric text, so "3" yields the value 3 even when no
            // member has it. A failed parse gives the zero value.
            return Enum.TryParse(name?.Trim(), true, out TEnum result) ? result : default(TEnum);
        }
    }
}
