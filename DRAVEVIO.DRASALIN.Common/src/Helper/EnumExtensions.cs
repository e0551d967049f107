using System;
using System.ComponentModel;
using System.Reflection;

namespace DRAVEVIO.DRASALIN.Common.Helper
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Description] text, else its name; null for null.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
                return null;
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// The enum value with the number index, or defaultValue when no member has that number.
        /// </summary>
        public static T GetEnum<T>(this int index, T defaultValue = default(T)) where T : struct, Enum
        {
            return Enum.IsDefined(typeof(T), index) ? (T)Enum.ToObject(typeof(T), index) : defaultValue;
        }

        public static int GetIndex<T>(this T value) where T : struct, Enum
        {
            return Convert.ToInt32(value);
        }
    }
}
