using System.Collections.Generic;
using System.Dynamic;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Turns an object (e.g. an anonymous type, which is internal to its assembly) into an
    /// ExpandoObject, so that a handler in another assembly can read its properties through dynamic.
    /// </summary>
    public static class DynamicExtensions
    {
        public static ExpandoObject ToDynamic(this object obj)
        {
            var expando = new ExpandoObject();
            IDictionary<string, object> members = expando;
            foreach (var property in obj.GetType().GetProperties())
            {
                members[property.Name] = property.GetValue(obj, null);
            }
            return expando;
        }
    }
}
