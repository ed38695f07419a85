/*
 * Gets and sets a public property by name through reflection.
 */
using System;
using System.Reflection;

namespace Dalnelio.WebFillerLite.Utilities
{
    public static class ReflectionHelper
    {
        public static object GetPropertyValue(object target, String property)
        {
            return target.GetType().GetProperty(property).GetValue(target, null);
        }

        public static void SetPropertyValue(object target, String property, object value)
        {
            PropertyInfo info = target.GetType().GetProperty(property);
            // Convert.ChangeType turns the value into the property's type, for example "5" into 5
            // for an int property.
            info.SetValue(target, Convert.ChangeType(value, info.PropertyType), null);
        }
    }
}
