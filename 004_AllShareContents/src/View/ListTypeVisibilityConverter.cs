/*
 * Shows an element only for chosen list types. Its two bound values are the current contents list
 * type and the current playlist type. The parameter holds '#'-separated entries, each being either
 * a contents list type name or a pair written as playlist type '@' contents list type. The element
 * is visible as soon as any entry matches, ignoring case. A wrong value count or type, an empty
 * parameter, or an exception collapses it.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class ListTypeVisibilityConverter : IMultiValueConverter
    {
        ///
        /// parameter:  separate by #
        ///             1. contents type
        ///             2. EPlayListType@EContentsListType
        ///  
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 2)
                {
                    return Visibility.Collapsed;
                }

                // Order matters: [0] must be the contents list type and [1] the playlist type, so
                // swapped bindings always collapse.
                if (!(value[0] is EContentsListType) || !(value[1] is EPlayListType))
                {
                    return Visibility.Collapsed;
                }

                if (parameter == null || string.IsNullOrEmpty(parameter.ToString()))
                {
                    return Visibility.Collapsed;
                }

                string p = parameter.ToString();
                
                EContentsListType curunrentContentsType = (EContentsListType)value[0];
                EPlayListType currentPlayListType = (EPlayListType)value[1];

                // Each entry is judged on its own form: an entry with '@' is matched only as a
                // pair, and an entry without '@' is matched only by contents list type.
                if (p.Contains("#"))
                {
                    string[] commandType = p.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string type in commandType)
                    {
                        if (type.Contains("@"))
                        {
                            // A pair is matched by building the same text from the current values.
                            // With playlist type P and contents type C, the entry must read "P@C"
                            // in any case.
                            if (string.Format("{0}@{1}", currentPlayListType.ToString(), curunrentContentsType.ToString()).ToUpper() == type.ToUpper())
                            {
                                return Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (curunrentContentsType.ToString().ToUpper() == type.ToUpper())
                            {
                                return Visibility.Visible;
                            }
                        }
                    }
                }
                else
                {
                    // With no '#', a pair parameter is tried first. If it fails, the plain-name
                    // test below cannot match, because enum names contain no '@'.
                    if (p.Contains("@"))
                    {
                        if (string.Format("{0}@{1}", currentPlayListType.ToString(), curunrentContentsType.ToString()).ToUpper() == p.ToUpper())
                        {
                            return Visibility.Visible;
                        }
                    }

                    // A plain name matches the contents list type whatever the playlist type is.
                    if (curunrentContentsType.ToString().ToUpper() == p.ToUpper())
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;
            }
            catch
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
