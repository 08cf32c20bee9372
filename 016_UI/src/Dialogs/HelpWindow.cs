using System.Windows;
using Common.Resources;
using UI.ViewUtil;

namespace UI.Dialogs
{
    /// <summary>
    /// The program's help window: HelpPopup under the help title, opened at a help topic.
    /// </summary>
    public class HelpWindow : Window
    {
        public HELPPOPUPTYPE HelpType { get; set; }

        public HelpWindow()
            : this(HELPPOPUPTYPE.BASIC)
        {
        }

        public HelpWindow(HELPPOPUPTYPE type)
        {
            HelpType = type;
            Title = Res.ASH_Common_AllShareHelp;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new HelpPopup();
        }
    }
}
