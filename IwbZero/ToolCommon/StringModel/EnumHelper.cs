/*
 * Converts an enum value to its underlying number as an int.
 */
using System;

namespace IwbZero.ToolCommon.StringModel
{
    public static class EnumHelper
    {
        public static int ToInt(Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
