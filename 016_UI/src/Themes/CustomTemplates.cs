/*
 * Supplies the ComponentResourceKey for the RefreshDeviceList theme resource. Each read builds a
 * new key, and these keys compare equal by type and id.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace UI.Themes
{
    public class CustomTemplates
    {
        public static ComponentResourceKey RefreshDeviceList
        {
            get
            {
                return new ComponentResourceKey(typeof(CustomTemplates), "RefreshDeviceList");
            }
        }
    }
}
