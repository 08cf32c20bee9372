/*
 * Reads or writes a public property on any object by name at run time, doing nothing when the
 * object is null or has no such property.
 */
using System;

namespace UI.ViewUtil
{
    /// <summary>
    /// ReflectionHelper
    /// </summary>
    public class ReflectionHelper
    {
        /// <summary>
        /// Returns null both when the property is missing and when its value is null, so callers
        /// can't tell the two apart.
        /// </summary>
        public static Object GetPropertyValue(Object sender, String strPropertyName)
        {
            if (sender == null)
            {
                return null;
            }

            System.Reflection.PropertyInfo info = sender.GetType().GetProperty(strPropertyName);
            if (info != null)
                return info.GetValue(sender, null);
            else
                return null;
        }

        /// <summary>
        /// A value of the wrong type for the property makes SetValue throw.
        /// </summary>
        public static void SetPropertyValue(Object sender, String strPropertyName, Object objValue)
        {
            if (sender == null)
            {
                return;
            }

            System.Reflection.PropertyInfo info = sender.GetType().GetProperty(strPropertyName);
            if (info != null)
                info.SetValue(sender, objValue, null);
        }
    }
}
