/*
 * Declares StepKinds, five ordered step identifiers in AllShare.View. Having no explicit values,
 * Step1 through Step5 take the values 0 to 4 in declaration order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Shell;

using Common;
using Common.Resources;

using AllShare;
using AllShare.Media;
using AllShare.Media.Player;
using AllShare.XML;

using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Util;
using AllShareCore.Models.Event;

using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using AllShareSetting;

namespace AllShare.View
{
    // 스텝의 종류
    public enum StepKinds
    {
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
    }
}
