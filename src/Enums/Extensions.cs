using System;
using System.ComponentModel;
using System.Reflection;

namespace AcarsLib.Enums.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The [Description] text of an enum value; null where the value has none.
        /// </summary>
        public static string Description(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }
    }
}
