/*
 * Exposes ComponentResourceKey values for looking up named styles, each keyed by the CustomStyles
 * type and an id string. Each getter builds a new key on every call. This works because
 * ComponentResourceKey equality compares the type and the resource id, not the instance. So each
 * id string here must match exactly the key under which its style is defined in the theme
 * resources, or the lookup fails.
 */
using System.Windows;

namespace UI.Themes
{
    public class CustomStyles
    {
        public static ComponentResourceKey key_styleSliderVolume { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleSliderVolume"); } }
        public static ComponentResourceKey key_styleSliderThumbnailSize { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleSliderThumbnailSize"); } }
        public static ComponentResourceKey key_styleTabControlHasNoHeader { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleTabControlHasNoHeader"); } }
        public static ComponentResourceKey key_styleExpander { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleExpander"); } }
        public static ComponentResourceKey key_styleRadioButtonLibrary { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleRadioButtonLibrary"); } }
        public static ComponentResourceKey key_styleToggleButtonSound { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleToggleButtonSound"); } }
        public static ComponentResourceKey key_styleScrollViewerHorizontalList { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleScrollViewerHorizontalList"); } }
        public static ComponentResourceKey key_styleButtonTextLink { get { return new ComponentResourceKey(typeof(CustomStyles), "key_styleButtonTextLink"); } }
    }
}
