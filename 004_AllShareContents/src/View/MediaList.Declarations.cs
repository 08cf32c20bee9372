/*
 * Declares shared members of the MediaList control: three dependency properties that let XAML and
 * bindings set its mode flags, a class laid out for the Win32 common file dialog, and two delegate
 * types for callbacks.
 */
using AllShare;
using AllShare.Media;
using AllShareContents.ViewModel;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareSetting;
using UI.Controls;
using IOPath = System.IO.Path;
using IOFile = System.IO.File;
using IODirectory = System.IO.Directory;

namespace AllShareContents.View
{
  /// <summary>
  /// MeidaList.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class MediaList : UserControl
  {
    #region Variables
    /// <summary>
    /// Defaults to true when not set; IsUseAddToPlay below defaults to false.
    /// </summary>
    public static readonly DependencyProperty IsContentsManagerProperty =
        DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(MediaList), new PropertyMetadata(true));

    public static readonly DependencyProperty IsUseAddToPlayProperty =
        DependencyProperty.Register("IsUseAddToPlay", typeof(bool), typeof(MediaList), new PropertyMetadata(false));

    /// <summary>
    /// No default is given, so it starts at false; each change of value calls
    /// OnIsPlayListCollectionChanged, while setting the current value again raises no callback.
    /// </summary>
    public static readonly DependencyProperty IsPlayListCollectionChangedProperty =
        DependencyProperty.Register("IsPlayListCollectionChanged", typeof(bool), typeof(MediaList),
            new FrameworkPropertyMetadata(OnIsPlayListCollectionChanged));

    /// <summary>
    /// Sequential layout and Unicode strings make it marshal like the Win32 OPENFILENAMEW
    /// structure, so field order must not change and structSize must hold the marshaled size before
    /// the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class IOpenFileName
    {
      public int structSize;
      public IntPtr dlgOwner = IntPtr.Zero;
      public IntPtr instance = IntPtr.Zero;
      public string filter;
      public string customFilter;
      public int maxCustFilter;
      public int filterIndex;
      /// <summary>
      /// Points to a caller-allocated character buffer that receives the chosen path; maxFile gives
      /// its length in characters.
      /// </summary>
      public IntPtr file;
      public int maxFile;
      public string fileTitle;
      public int maxFileTitle;
      public string initialDir;
      public string title;
      public int flags;
      public short fileOffset;
      public short fileExtension;
      public string defExt;
      public IntPtr custData = IntPtr.Zero;
      public IntPtr hook = IntPtr.Zero;
      public string templateName;
      public IntPtr reservedPtr = IntPtr.Zero;
      public int reservedInt;
      public int flagsEx;
    }

    internal delegate void AddContentsDele();

    public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    #endregion
  }
}
