/*
 * Turns an enum value into the text of its [Description] attribute by reflection, falling back to
 * the value's name; for example ChatType.room gives "room".
 */
using System.ComponentModel;
using System.Reflection;

namespace GroupOffice.Define
{
    public static class DefineString
    {
        /// <summary>
        /// enum 값의 [Description] 문자열 (없으면 이름)
        /// </summary>
        public static string GetDescription<T>(T value)
        {
            // A value with no named field, such as an out-of-range number, gives null here and
            // falls back to ToString.
            FieldInfo field = typeof(T).GetField(value.ToString());
            DescriptionAttribute[] attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
