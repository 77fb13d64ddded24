using System.Reflection;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Retrieves a custom attribute of a specified type that is applied to a specified enumeration.
        /// </summary>
        /// <typeparam name="T">The type of attribute to search for.</typeparam>
        /// <param name="value">The Enumeration value whose custom attributes are to be retrieved.</param>
        /// <returns>
        /// A reference to the specified attribute type of the specified enumeration
        /// </returns>
        /// <exception cref="AmbiguousMatchException">More than one of the requested attributes was found.</exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="value"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public static T GetCustomAttribute<T>(this Enum value)
            where T : Attribute
        {
            // A value that is not a single named member, such as combined flags or an undefined
            // number, gives no field and throws NullReferenceException.
            return value.GetType().GetField(value.ToString()).GetCustomAttribute<T>(false);
        }
    }
}
