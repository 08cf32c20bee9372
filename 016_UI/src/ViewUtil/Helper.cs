/*
 * Static WPF helpers for the application's views: walking the visual and logical trees to find
 * ancestors or descendants by type or name, a folder picker that remembers its last folder through
 * RegistryManager, rendering a control into a PNG stream, switching which main-window page is
 * visible, building tray context-menu entries, and checking or correcting window size and maximize
 * geometry across monitors. Most methods stand alone. Shared static state is limited to the single
 * help window held in _helpPopup and the context menu stored by SetMenuItemNoDevice, which the
 * no-device button's click handler closes before bringing the help window forward. MonitorHandling
 * rewrites a MINMAXINFO block passed by pointer, uses GetTaskBarPosition to infer the taskbar's
 * side, and keeps IsChangedScreen between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using UI.Dialogs;
using UI.Controls;
using Common.Resources;
using Common.Util;

/* All Media 에서 사용하는 헬퍼 함수 정의*/
namespace UI.ViewUtil
{
    public class Helper
    {

        /// <summary>
        /// Written by SetMenuItemNoDevice and read by ui_buttonNoDevice_Click to close the menu.
        /// Because it is static, the most recent SetMenuItemNoDevice call decides which menu the
        /// click handler closes.
        /// </summary>
        private static ContextMenu contextMenu = null;

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method, including evaluation of their
        /// arguments, are removed from builds where DEBUG is not defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ConsoleWriteDescription(string description)
        {
            Console.WriteLine("[devuser] Description : {0} ", description);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void ConsoleWriteLineNumber(string description)
        {
            // File name and line number come from a stack trace built with file information.
            // Without debug symbols these come back as null and 0.
            Console.WriteLine("Description : {0} , \r\n __FILE__ : {1} , __LINE_ : {2}",
            description,
             new System.Diagnostics.StackTrace(true).GetFrame(0).GetFileName(),
             new System.Diagnostics.StackTrace(true).GetFrame(0).GetFileLineNumber());
        }


        /// <summary>
        /// Returns the chosen folder, or an empty string when the dialog is cancelled. The
        /// remembered path changes only when the user confirms with OK.
        /// </summary>
        public static string OpenFolderDialog(string description)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = description;
            folderDialog.ShowNewFolderButton = true;
            folderDialog.RootFolder = Environment.SpecialFolder.Desktop;


            // The previous folder is restored only if it still exists on disk; otherwise the
            // dialog opens at the Desktop root set above.
            if (System.IO.Directory.Exists(RegistryManager.LastSelectedPath))
            {
                folderDialog.SelectedPath = RegistryManager.LastSelectedPath;
            }

            if (System.Windows.Forms.DialogResult.OK == folderDialog.ShowDialog())
            {
                // The choice is saved before returning, so the next call to this method opens at
                // the same folder.
                RegistryManager.LastSelectedPath = folderDialog.SelectedPath;
                return folderDialog.SelectedPath;
            }
            // Callers detect cancellation by checking for this empty string, not for null.
            return "";
        }

        private void SetSaveFolderPath(TextBox textBox)
        {
            
        }

        public static DependencyObject FindByParentType(DependencyObject child, Type type)
        {
            // The object's ToString text is compared with the Hyperlink type name. A Hyperlink is
            // a content element rather than a Visual, and VisualTreeHelper.GetParent accepts only
            // Visual or Visual3D objects, so this case returns null instead of walking the tree.
            if (child.ToString() == "System.Windows.Documents.Hyperlink")
            {
                return null;
            }
            else
            {
                return SearchForParentType(child, type);
            }
        }

        /// <summary>
        /// Recursively climbs the visual tree until it reaches a parent whose runtime type is
        /// exactly the requested type or whose immediate base type is. A class two levels below the
        /// requested type is not matched. The method returns null once the root has no parent.
        /// </summary>
        private static DependencyObject SearchForParentType(DependencyObject child, Type type)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
            {
                return null;
            }

            // Example: when searching for typeof(ContextMenu), a parent of type ContextMenu
            // matches, and so does a class deriving directly from ContextMenu. A Popup does not
            // match, so the search continues from it.
            if (!parent.GetType().Equals(type) && !parent.GetType().BaseType.Equals(type))
            {
                parent = SearchForParentType(parent, type);
            }

            return parent;
        }

        /// <summary>
        /// 하위 Objcet 찾기, 프로그램 내에서 object 안의 childItem찾기 위해서 쓰임.
        /// </summary>
        /// <typeparam name="childItem">찾기를 원하는 object</typeparam>
        /// <param name="obj">찾는 범위</param>
        /// <returns>childitem 타입으로 반환</returns>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // A null root gives null. The root itself is never tested; only its descendants are.
            if (obj == null)
            {
                return null;
            }

            // The search is depth-first and pre-order. Each child is tested, and when it does not
            // match its whole subtree is searched before its next sibling. Example: a Grid holding
            // a Border (which contains a TextBox) and then a second TextBox returns the TextBox
            // inside the Border. Templates are not applied here, so template parts that have not
            // been generated yet cannot be found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// 하위 Objcet 찾기, 프로그램 내에서 object 안의 childItem찾기 위해서 쓰임. 
        /// </summary>
        /// <typeparam name="childItem">찾기를 원하는 object</typeparam>
        /// <param name="obj">찾는 범위</param>
        /// <param name="name">찾는 object의 이름</param>
        /// <returns>childitem 타입으로 반환</returns>
        public static childItem FindVisualChild<childItem>(DependencyObject obj, String name) where childItem : DependencyObject
        {
            // Same walk as the overload above, except that a match must also have this exact Name,
            // compared with ordinal, case-sensitive string equality.
            if (obj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // A child with the right type but a different name is not returned, but its
                // subtree is still searched for a matching descendant.
                if (child != null && child is childItem && (child as FrameworkElement).Name == name)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child, name);

                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }


        //상위 부모객체가 사용자가 타입으로 정의한 array와 일치하는지 확인하는 함수
        public static bool VerifyParent(FrameworkElement element, Type[] types)
        {
            // Tries the types in array order and stops at the first that matches. An empty array
            // gives false.
            foreach (Type type in types)
            {
                bool Q = VerifyParent(element, type);
                if (Q == true)
                {
                    return Q;
                }
            }
            return false;
        }

        //상위 부모객체가 사용자가 타입으로 정의한 type과 일치하는지 확인하는 함수
        public static bool VerifyParent(FrameworkElement element, Type type)
        {
            // The element itself counts as a match. Only exact runtime types match, so subclasses
            // do not. The walk follows the logical Parent property, not the visual tree, and it
            // casts each parent to FrameworkElement, so every logical ancestor below the match
            // must be one.
            if (element.GetType() != type)
            {
                if (element.Parent != null)
                {
                    return VerifyParent((FrameworkElement)element.Parent, type);
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        //상위 부모객체 찾기 함수, array 타입으로 찾기
        public static FrameworkElement FindParent(FrameworkElement element, Type[] types)
        {
            // Array order sets the priority, not nearness. With types {A, B}, if a B sits directly
            // above the element and an A is further up, the A is returned, because A is searched
            // first across the whole ancestor chain.
            foreach (Type type in types)
            {
                FrameworkElement Q = FindParent(element, type);
                if (Q != null)
                {
                    return Q;
                }
            }
            return null;
        }

        //상위 부모객체 찾기 함수
        public static FrameworkElement FindParent(FrameworkElement element, Type type)
        {
            // Walks the visual tree upward, starting with the element itself and matching only the
            // exact runtime type. When no ancestor matches, the loop runs past the root and the
            // method returns null. Each visual parent is cast to FrameworkElement on the way up.
            FrameworkElement tmpElement = element;

            do
            {
                if (tmpElement.GetType() == type)
                {
                    break;
                }
                tmpElement = (FrameworkElement)VisualTreeHelper.GetParent(tmpElement);
            } while (tmpElement != null);

            return tmpElement;
        }



        //상위 부모객체 찾기 함수
        public static FrameworkElement FindParent(FrameworkElement element, string strName)
        {
            // Same upward visual walk as the type overload, but matches on Name. The element
            // itself is checked first, and the result is null when no ancestor carries that name.
            FrameworkElement tmpElement = element;

            do
            {
                if (tmpElement.Name == strName)
                {
                    break;
                }
                tmpElement = (FrameworkElement)VisualTreeHelper.GetParent(tmpElement);
            } while (tmpElement != null);

            return tmpElement;
        }

        //상위 최상위 Window 찾기
        public static Window GetTopParent(FrameworkElement element)
        {
            // The walk starts at element.Parent, so the element is never returned even when it is
            // itself a Window. It follows the logical tree and returns null when no Window
            // ancestor exists.
            DependencyObject obj = element.Parent;

            while (obj != null && !(obj is System.Windows.Window))
            {
                obj = LogicalTreeHelper.GetParent(obj);
            }

            return obj as System.Windows.Window;
        }

        //상위 부모객체 찾기 함수
        public static FrameworkElement FindParent(FrameworkElement element, Type type, string strName)
        {
            // The element and its visual ancestors must match both the exact type and the name. A
            // node that matches only one of them is skipped, and the walk continues upward.
            FrameworkElement tmpElement = element;

            do
            {
                if (tmpElement.GetType() == type && tmpElement.Name == strName)
                {
                    break;
                }
                tmpElement = (FrameworkElement)VisualTreeHelper.GetParent(tmpElement);
            } while (tmpElement != null);


            // After the loop, tmpElement is either null or a node that matched both conditions, so
            // this check returns the match or null.
            if (tmpElement != null && tmpElement.Name == strName)
            {
                return tmpElement;
            }
            return null;
        }

        //하위 자식객체 찾기 함수
        public static DependencyObject FindChild(DependencyObject element, Type type)
        {
            // Unlike FindVisualChild, this overload tests the starting element itself, so a search
            // rooted at a matching object returns that object.
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }


            DependencyObject childObject = null;

            // ApplyTemplate builds a control's template children if they do not exist yet. Without
            // this step, controls that have not been shown would report no visual children and the
            // search would miss template parts.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            // Children are searched depth-first in index order, and the first match found in any
            // subtree ends the loop.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                childObject = FindChild(child, type);
                if (childObject != null)
                {
                    break;
                }
            }

            return childObject;
        }

        //하위 자식객체 찾기 함수
        public static object FindChild(object element, string name)
        {
            // A node that is not a FrameworkElement ends the search in its branch, because it has
            // no Name. Its own descendants are therefore not searched.
            FrameworkElement elementNode = element as FrameworkElement;

            if (elementNode == null)
            {
                return null;
            }

            if (elementNode.Name == name)
            {
                return element;
            }

            object childObject = null;


            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            // As in the type overload, each child's subtree is searched fully before the next
            // child, and the first named match is returned as the original object.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(elementNode); i++)
            {
                object child = VisualTreeHelper.GetChild(elementNode, i);
                childObject = FindChild(child, name);
                if (childObject != null)
                {
                    break;
                }
            }

            return childObject;
        }

        /// <summary>
        /// Returns where the element's top-left corner lies in the MainWindow's coordinate space.
        /// The result is (0,0) for a null element, or when TransformToVisual throws, which it does
        /// when the two visuals share no common ancestor. A real top-left position also reads as
        /// (0,0), so callers cannot tell these cases apart.
        /// </summary>
        public static Point AbsolutePosition(FrameworkElement MainWindow, FrameworkElement element)
        {
            try
            {
                if (element != null)
                {
                    GeneralTransform transform = (GeneralTransform)element.TransformToVisual(MainWindow);
                    return transform.Transform(new Point(0, 0));
                }
                else
                {
                    return new Point(0, 0);
                }
            }
            catch (Exception)
            {
                return new Point(0, 0);
            }
        }

        public static MemoryStream CreateBitmapFromVisual(Visual target, double targetWidth, double targetHeight, double dpiX, double dpiY)
        {
            // A null target, or one that is not a FrameworkElement, yields null instead of a
            // stream.
            if (target == null) return null;

            FrameworkElement element = target as FrameworkElement;
            if (element == null) return null;

            // The render surface is widened by twice the left margin and rendered at 96 DPI, so
            // the whole element including its margins fits before cropping.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)(targetWidth + element.Margin.Left * 2), (int)targetHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(target);
            // Freezing makes the bitmap immutable and usable as the source of the CroppedBitmap
            // and the encoder frame.
            bmp.Freeze();

            // The crop keeps targetWidth by targetHeight pixels, and its left edge is the smaller
            // of 140 and the extra width. Example: with targetWidth 300 and Margin.Left 20, the
            // bitmap is 340 wide and the crop starts at x 40. With Margin.Left 100, the bitmap is
            // 500 wide and the crop starts at x 140.
            CroppedBitmap cb = new CroppedBitmap(bmp, new Int32Rect(Math.Min(140, bmp.PixelWidth - (int)targetWidth), 0, (int)targetWidth, (int)targetHeight));

            var stream = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(cb));
            // After Save, the stream's position is at its end, so a caller must rewind it before
            // reading the PNG bytes.
            encoder.Save(stream);

            return stream;
        }

        /// <summary>
        /// MainView에서 Change Page
        /// </summary>        
        public static void ChangedVisibleControlFromMainView(PAGETYPE pageType)
        {
            // The three pages are looked up by x:Name in the application's main window. If any of
            // them is missing, the method returns without changing visibility.
            UIElement ui_player = Application.Current.MainWindow.FindName("uc_player") as UIElement;
            UIElement ui_playerMainView = Application.Current.MainWindow.FindName("uc_playerMainView") as UIElement;
            UIElement ui_contentsMainView = Application.Current.MainWindow.FindName("uc_contentsMainView") as UIElement;
            if (ui_player == null || ui_playerMainView == null || ui_contentsMainView == null)
                return;

            RadioButton ui_ctrl_rb_contentsManager = Application.Current.MainWindow.FindName("ui_RadioButtonContentsManager") as RadioButton;
            RadioButton ui_ctrl_rb_playerMainView = Application.Current.MainWindow.FindName("ui_RadioButtonPlayerMainView") as RadioButton;

            // Hidden, not Collapsed, is used, so the pages that are not shown keep their layout
            // space. The PLAYER page checks no radio button. The radio buttons are optional, and a
            // PAGETYPE value not listed here changes nothing.
            if (pageType == PAGETYPE.PLAYER)
            {
                ui_player.Visibility = Visibility.Visible;
                ui_playerMainView.Visibility = Visibility.Hidden;
                ui_contentsMainView.Visibility = Visibility.Hidden;
            }
            else if (pageType == PAGETYPE.PLAYER_MAIN_VIEW)
            {
                ui_player.Visibility = Visibility.Hidden;
                ui_playerMainView.Visibility = Visibility.Visible;
                ui_contentsMainView.Visibility = Visibility.Hidden;

                if (ui_ctrl_rb_playerMainView != null)
                    ui_ctrl_rb_playerMainView.IsChecked = true;
            }
            else if (pageType == PAGETYPE.CONTENTSMANAGER)
            {
                ui_player.Visibility = Visibility.Hidden;
                ui_playerMainView.Visibility = Visibility.Hidden;
                ui_contentsMainView.Visibility = Visibility.Visible;

                if (ui_ctrl_rb_contentsManager != null)
                    ui_ctrl_rb_contentsManager.IsChecked = true;
            } 
        }

        /// <summary>
        /// Holds the one help window. It is set when a window is created and cleared by
        /// _helpPopup_Closed, so at most one help window is open through these methods.
        /// </summary>
        static HelpWindow _helpPopup = null;
        public static void ViewHelpPopup()
        {            
            // The first call creates and shows the window. Later calls only bring the existing one
            // to the front instead of opening a second one.
            if (_helpPopup == null)
            {
                _helpPopup = new HelpWindow();
                _helpPopup.Closed += new EventHandler(_helpPopup_Closed);
                _helpPopup.Show();
            }
            else
            {
                _helpPopup.Activate();
            }
        }

        public static void ViewHelpPopup(HELPPOPUPTYPE type)
        {            
            if (_helpPopup == null)
            {
                _helpPopup = new HelpWindow(type);
                _helpPopup.Closed += new EventHandler(_helpPopup_Closed);
                _helpPopup.Show();
            }
            else
            {
                // An open window is retargeted to the requested help type before it is activated,
                // so the caller's topic is shown either way.
                _helpPopup.HelpType = type;
                _helpPopup.Activate();
            }           
        }


        private static void _helpPopup_Closed(object sender, EventArgs e)
        {            
             // Removing with a new delegate works because delegates compare equal by target and
             // method. Clearing the field lets the next ViewHelpPopup call create a fresh window.
             _helpPopup.Closed -= new EventHandler(_helpPopup_Closed);
             _helpPopup = null;
        }


        // Tray - No DMS Found
        public static void SetMenuItemNoDevice(object menu, object menuItemTextStyle, object menuItemStyle)
        {
            // Builds a single menu entry whose header template has a Button as its root. The
            // Button shows the no-device text and carries the given style.
            DataTemplate dataTemplate = new DataTemplate();
            MenuItem menuItem = new MenuItem();

            FrameworkElementFactory factoryDockPanel = new FrameworkElementFactory(typeof(Button));

            factoryDockPanel.SetValue(ContentControl.ContentProperty, Res.ASH_Popup_NoDeviceList);
            factoryDockPanel.SetValue(FrameworkElement.StyleProperty, menuItemTextStyle);

            factoryDockPanel.AddHandler(Button.ClickEvent, new RoutedEventHandler(ui_buttonNoDevice_Click));

            String langCulture = RegistryManager.LanguageCulture.ToString().ToUpper();
            // When the language culture is Korean, the button gets a right margin of 10.
            if (!string.IsNullOrEmpty(langCulture) && langCulture.Equals("KO-KR"))
            {
                factoryDockPanel.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 10, 0));
            }


            dataTemplate.VisualTree = factoryDockPanel;

            menuItem.HeaderTemplate = dataTemplate;
            menuItem.Style = menuItemStyle as Style;

            // On a MenuItem, the existing children are cleared first, so the no-device entry
            // replaces any earlier device entries. The menu that hosts this item is also
            // remembered for the click handler.
            if (menu is MenuItem)
            {
                contextMenu = FindByParentType(menu as DependencyObject, typeof(ContextMenu)) as ContextMenu;
                MenuItem menuItemCast = (MenuItem)menu;
                menuItemCast.Items.Clear();
                menuItemCast.Items.Add(menuItem);
            }
            else if (menu is ContextMenu)
            {
                // On a ContextMenu, the entry is appended without clearing. For any other menu
                // type, nothing is added and contextMenu keeps its previous value.
                contextMenu = (ContextMenu)menu;                
                contextMenu.Items.Add(menuItem);

            }

          


        }

        private static void ui_buttonNoDevice_Click(object sender, RoutedEventArgs e)
        {            
            // Opens, or refocuses, the help window on the FAQ topic, then closes the menu that
            // holds the button.
            ViewHelpPopup(HELPPOPUPTYPE.FAQ);

            if (contextMenu != null)
            {
                // The Closed handler is attached before IsOpen is set to false. When the menu
                // finishes closing, menu_Closed activates the help window so it stays in front.
                contextMenu.Closed += new RoutedEventHandler(menu_Closed);
                contextMenu.IsOpen = false;
            }

        }

        static void menu_Closed(object sender, RoutedEventArgs e)
        {
            // Activation happens only if the help window is still open.
            if (_helpPopup != null)
            {
                _helpPopup.Activate();
            }
        }


        // Tray Icon Devices List 
        public static void SetMenuItemDevice(object menu, MenuItem menuItem, int deviceListCount, int itemCount, object deviceItem, ImageSource deviceIcon, string deviceName, object menuItemStyle)
        {
            // The header template is a DockPanel holding an 18-by-18 icon with a 7-unit right
            // margin, followed by the device name. The name is trimmed with an ellipsis, and the
            // full name is available as its tooltip.
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory factoryDockPanel = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory factoryImage = new FrameworkElementFactory(typeof(Image));
            factoryImage.SetValue(Image.SourceProperty, deviceIcon);
            factoryImage.SetValue(FrameworkElement.WidthProperty, 18.0);
            factoryImage.SetValue(FrameworkElement.HeightProperty, 18.0);
            factoryImage.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 7, 0));
            FrameworkElementFactory factoryTextblock = new FrameworkElementFactory(typeof(TextBlock));
            factoryTextblock.SetValue(TextBlock.TextProperty, deviceName);
            factoryTextblock.SetValue(FrameworkElement.ToolTipProperty, deviceName);
            factoryTextblock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factoryDockPanel.AppendChild(factoryImage);
            factoryDockPanel.AppendChild(factoryTextblock);
            dataTemplate.VisualTree = factoryDockPanel;
            menuItem.HeaderTemplate = dataTemplate;
            // The device object becomes the item's DataContext, so bindings in the applied style
            // resolve against that device.
            menuItem.DataContext = deviceItem;
            menuItem.Style = menuItemStyle as Style;

            if (menu is MenuItem)
            {
                MenuItem menuItemCast = (MenuItem)menu;
                menuItemCast.Items.Add(menuItem);
            }
            else if (menu is ContextMenu)
            {
                ContextMenu menuItemCast = (ContextMenu)menu;
                menuItemCast.Items.Add(menuItem);
            }

            // A separator follows the item only while deviceListCount exceeds itemCount. Example:
            // with 3 devices, calls with itemCount 1 and 2 add a separator, and itemCount 3 does
            // not. Counting from 1 therefore leaves no separator after the last entry.
            if (deviceListCount > itemCount)
            {
                if (menu is MenuItem)
                {
                    MenuItem menuItemCast = (MenuItem)menu;
                    menuItemCast.Items.Add(new System.Windows.Controls.Separator());
                }
                else if (menu is ContextMenu)
                {
                    ContextMenu menuItemCast = (ContextMenu)menu;
                    menuItemCast.Items.Add(new System.Windows.Controls.Separator());
                }
            }

        }

        public static void CheckWindowSize(Window window)
        {
            try
            {
                bool changeSize = false;
                // A scale of 0 is treated as 1. Dividing by zero would give infinity, and
                // Convert.ToInt32 would then throw.
                double dpiScale = DPIFunctions.GetScale(window);
                if (dpiScale == 0)
                    dpiScale = 1;

                int x = Convert.ToInt32(window.Left / dpiScale);
                int y = Convert.ToInt32(window.Top / dpiScale);
                int width = Convert.ToInt32(window.ActualWidth / dpiScale);
                int height = Convert.ToInt32(window.ActualHeight / dpiScale);
                int minWidth = Convert.ToInt32(window.MinWidth / dpiScale);
                int minHeight = Convert.ToInt32(window.MinHeight / dpiScale);

                // The window is only ever enlarged to its minimum size, never shrunk. When the
                // width grows, x is adjusted against the working area of the screen that holds the
                // window.
                if (width < minWidth)
                {
                    width = minWidth;
                    IntPtr handleMainWindow = new System.Windows.Interop.WindowInteropHelper(window).Handle;
                    System.Windows.Forms.Screen mainScreen = System.Windows.Forms.Screen.FromHandle(handleMainWindow);
                    if (x > 0)
                    {
                        // Example at scale 1: with a working area from 0 to 1920, x 1800 and
                        // minWidth 400, x becomes 1920 - 400 = 1520, so the widened window ends at
                        // the right edge.
                        if (x + minWidth > mainScreen.WorkingArea.Location.X + mainScreen.WorkingArea.Width)
                        {
                            x = mainScreen.WorkingArea.Location.X + mainScreen.WorkingArea.Width - Convert.ToInt32(minWidth);
                            if (x > 0)
                                x = (int)(x / dpiScale);
                        }
                    }
                    else if (x < 0)
                    {
                        // Example: for a working area whose Location.X is -1920 and whose Right is
                        // 0, with minWidth 400 and x -1500, x becomes -1920 - (-1920 + 400 + 0) =
                        // -400.
                        if (x != mainScreen.WorkingArea.Location.X)
                        {
                            x = mainScreen.WorkingArea.Location.X - (mainScreen.WorkingArea.Location.X + Convert.ToInt32(minWidth) + Math.Abs(Convert.ToInt32(mainScreen.WorkingArea.Right)));
                            if (x > 0)
                                x = (int)(x / dpiScale);
                        }
                    }
                    changeSize = true;
                }

                if (height < minHeight)
                {
                    height = minHeight;
                    changeSize = true;
                }

                if (changeSize)
                {
                    // Flags 0 means SetWindowPos applies both the position and the size. Any
                    // exception in this method is swallowed, and the window is then left as it
                    // was.
                    Win32Wrap.SetWindowPos(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(window)).Handle, Win32Wrap.HWND_TOP, x, y, width, height, 0);
                    changeSize = false;
                }
            }
            catch
            {
            }
        }

        public static ScreenRotationDirect GetScreenRotateDirect(Window window)
        {
            ScreenRotationDirect rotateDirect = ScreenRotationDirect.Rotate0;

            System.Windows.Forms.Screen mainScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);
            // Only two values are ever returned. A working area taller than it is wide gives
            // Rotate90. A square or landscape area gives Rotate0.
            if (mainScreen.WorkingArea.Width < mainScreen.WorkingArea.Height)
            {
                rotateDirect = ScreenRotationDirect.Rotate90;
            }

            return rotateDirect;
        }

        public static bool CheckWindowRenderSize(Window window)
        {
            // Maximized and minimized windows always give false; only a window in Normal state is
            // measured.
            if (window.WindowState != WindowState.Normal) return false;

            bool changeSize = false;

            double dpiScale = DPIFunctions.GetScale(window);
            if (dpiScale == 0)
                dpiScale = 1;

            System.Windows.Forms.Screen mainScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);

            double width = window.ActualWidth;
            if (window.ActualWidth != Double.NaN)
            {
                width = window.ActualWidth;
            }
            else if (window.ActualWidth == Double.NaN && window.Width != Double.NaN)
            {
                width = window.Width;
            }
            else
            {
                width = window.MinWidth;
            }

            double height = window.ActualHeight;
            if (window.ActualHeight != Double.NaN)
            {
                height = window.ActualHeight;
            }
            else if (window.ActualHeight == Double.NaN && window.Height != Double.NaN)
            {
                height = window.Height;
            }
            else
            {
                height = window.MinHeight;
            }

            // The window's size divided by the scale is compared with the working area in pixels,
            // and either dimension can set the result. Example: ActualWidth 2000 at scale 1.25
            // gives 1600, which fits a 1920-wide area.
            if (mainScreen.WorkingArea.Width < width / dpiScale)
            {
                changeSize = true;
            }

            if (mainScreen.WorkingArea.Height < height / dpiScale)
            {
                changeSize = true;
            }

            return changeSize;
        }

        public class MonitorHandling
        {
            /// <summary>
            /// Carried across calls of SetMonitorPosition. On the full-screen, maximized path, it
            /// makes every second call return early without writing the structure back.
            /// </summary>
            public static bool IsChangedScreen = false;
            /// <summary>
            /// Two ints in sequential layout, matching the Win32 POINT structure so it can be
            /// marshaled.
            /// </summary>
            public struct Win32POINT
            {
                public Win32POINT(int x, int y) { this.X = x; this.Y = y; }
                public int X;
                public int Y;
            }
            /// <summary>
            /// Field order matches the Win32 MINMAXINFO layout (reserved, max size, max position,
            /// min track size, max track size). Marshal.PtrToStructure maps it by position, so
            /// reordering these fields would scramble the values read and written.
            /// </summary>
            public struct MINMAXINFO
            {
                public Win32POINT Reserved;
                public Win32POINT MaxSize;
                public Win32POINT MaxPosition;
                public Win32POINT MinTrackSize;
                public Win32POINT MaxTrackSize;
            }

            public enum TASKBAR_POSITION
            {
                TASKBAR_PRIMARY_TOP,
                TASKBAR_PRIMARY_LEFT,
                TASKBAR_PRIMARY_RIGHT,
                TASKBAR_PRIMARY_BOTTOM,
                TASKBAR_SECOND_TOP,
                TASKBAR_SECOND_LEFT,
                TASKBAR_SECOND_RIGHT,
                TASKBAR_SECOND_BOTTOM,
                TASKBAR_NONE

            }

            public struct TaskbarInfo
            {
                public TASKBAR_POSITION taskbarPosition;
                public Size taskbarSize;
                public System.Windows.Forms.Screen taskBarScreen;
            }

            public static TaskbarInfo GetTaskBarPosition()
            {
                System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
                TaskbarInfo taskbarInfo = new TaskbarInfo();
                // Defaults used when no screen's working area differs from its bounds: no position
                // and a zero size.
                taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_NONE;
                taskbarInfo.taskbarSize = new Size(0, 0);
                // For the primary screen, the first matching test ends the loop. For a secondary
                // screen, the loop continues, so a later secondary overwrites earlier results. The
                // result therefore depends on the order of AllScreens, and taskBarScreen is the
                // last screen examined.
                foreach (System.Windows.Forms.Screen item in screens)
                {
                    if (item.Primary == true)
                    {
                        taskbarInfo.taskBarScreen = item;
                        // Example: a primary working area starting at X 60 reports the left side
                        // with size (60, working-area bottom). A working area starting at Y 40
                        // reports the top side with size (width, 40).
                        if (item.WorkingArea.X > 0)
                        {
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.WorkingArea.Left, item.WorkingArea.Bottom);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_LEFT;
                            break;
                        }
                        else if (item.Bounds.Width > item.WorkingArea.Width)
                        {
                            int width = System.Math.Abs(item.Bounds.Width - item.WorkingArea.Width);
                            taskbarInfo.taskbarSize = new System.Windows.Size(width, item.WorkingArea.Bottom);
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.WorkingArea.Left, item.WorkingArea.Bottom);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_RIGHT;
                            break;
                        }
                        else if (item.WorkingArea.Y > 0)
                        {
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.WorkingArea.Width, item.WorkingArea.Top);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_TOP;
                            break;
                        }
                        else if (item.Bounds.Height > item.WorkingArea.Height)
                        {
                            // Example: 1920x1080 bounds with a 1920x1040 working area at Y 0
                            // reports the bottom side with size (1920, 40).
                            int height = System.Math.Abs(item.Bounds.Height - item.WorkingArea.Height);
                            taskbarInfo.taskbarSize = new Size(item.WorkingArea.Width, height);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_BOTTOM;
                            break;
                        }
                        else
                            continue;
                    }
                    else
                    {
                        taskbarInfo.taskBarScreen = item;
                        System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
                        // A secondary screen whose working area begins to the right of the
                        // primary's working width is classified as SECOND_LEFT before any of the
                        // other tests run.
                        if (primaryScreen.WorkingArea.Width < item.WorkingArea.X)
                        {
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.Bounds.Width - item.WorkingArea.Width, item.WorkingArea.Bottom);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_LEFT;

                            continue;
                        }
                        else if (item.Bounds.Width > item.WorkingArea.Width)
                        {
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.Bounds.Width - item.WorkingArea.Width, item.WorkingArea.Bottom);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_RIGHT;
                            continue;
                        }
                        else if (((primaryScreen.Bounds.Height - item.Bounds.Height) <= item.WorkingArea.Top))
                        {
                            taskbarInfo.taskbarSize = new System.Windows.Size(item.WorkingArea.Width, item.Bounds.Height - item.WorkingArea.Height);
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_TOP;
                            continue;
                        }

                        else if (item.Bounds.Height > item.WorkingArea.Height)
                        {
                            // In this case, the size is left as it was from any earlier assignment
                            // in the loop.
                            taskbarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM;
                            continue;
                        }
                    }
                }
                 
                return taskbarInfo;

            }
            public static void SetMonitorPosition(IntPtr hwnd, IntPtr lParam,Window currentWindow)
            {
                // Reads the MINMAXINFO that lParam points to, adjusts it, and writes it back at
                // the end. The full-screen flag is read from the application's main window, not
                // from currentWindow.
                MINMAXINFO mmi = (MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(hwnd);

                if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty) == false)
                {
                    // Outside full screen, a maximized window fills the current screen's working
                    // area. MaxPosition is the working area's offset from the screen's own bounds.
                    // Example: with a 40-pixel taskbar at the top, MaxPosition is (0, 40) and
                    // MaxSize is the working-area size.
                    mmi.MaxPosition.X = System.Math.Abs(currentScreen.WorkingArea.Left - currentScreen.Bounds.Left);
                    mmi.MaxPosition.Y = System.Math.Abs(currentScreen.WorkingArea.Top - currentScreen.Bounds.Top);
                    mmi.MaxSize.X = currentScreen.WorkingArea.Width;
                    mmi.MaxSize.Y = currentScreen.WorkingArea.Height;
                    if (primaryScreen != currentScreen)
                    {
                        // On a secondary screen wider than the primary, MaxSize becomes the
                        // primary's full bounds. The maximum tracking width or height is then
                        // reduced by the taskbar size that GetTaskBarPosition reports for that
                        // side.
                        if (currentScreen.WorkingArea.Width > primaryScreen.WorkingArea.Width)
                        {
                            TaskbarInfo info = GetTaskBarPosition();
                            mmi.MaxSize.X = primaryScreen.Bounds.Width;
                            mmi.MaxSize.Y = primaryScreen.Bounds.Height;
                            if (info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_LEFT || info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_RIGHT)
                            {
                                mmi.MaxTrackSize.X = System.Math.Abs(currentScreen.Bounds.Width - (int)info.taskbarSize.Width);

                            }
                            else if (info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_TOP || info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM)
                            {
                                mmi.MaxTrackSize.Y = System.Math.Abs(currentScreen.Bounds.Height - (int)info.taskbarSize.Height);
                            }
                        }
                    }
                }
                else
                {
                    if (currentWindow.WindowState == WindowState.Maximized)
                    {
                        // The flag alternates. One call writes adjusted values and sets it; the
                        // next clears it and returns before StructureToPtr, leaving lParam's
                        // structure unchanged.
                        if (IsChangedScreen)
                        {
                            IsChangedScreen = false;
                            return;
                        }
                        IsChangedScreen = true;
                        // For a screen that starts at or right of the origin, the maximized window
                        // is placed at (0, 0) and sized from the taskbar screen's bounds. When the
                        // taskbar is on the side of a secondary screen, or at its top or bottom,
                        // the primary's working area is used instead.
                        if (currentScreen.WorkingArea.Left >= 0)
                        {
                            mmi.MaxPosition.X = 0;
                            mmi.MaxPosition.Y = 0;
                            TaskbarInfo info = GetTaskBarPosition();
                            mmi.MaxSize.X = info.taskBarScreen.Bounds.Width;
                            mmi.MaxSize.Y = info.taskBarScreen.Bounds.Height;
                            mmi.MaxTrackSize.X = currentScreen.Bounds.Width;
                            if (info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_LEFT || info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_RIGHT)
                            {
                                mmi.MaxSize.X = primaryScreen.WorkingArea.Width;
                                mmi.MaxTrackSize.X = primaryScreen.WorkingArea.Width;
                                mmi.MaxSize.Y = primaryScreen.WorkingArea.Height;
                                mmi.MaxTrackSize.Y = primaryScreen.WorkingArea.Height;
                                mmi.MinTrackSize.X = 0;
                                mmi.MinTrackSize.Y = 0;
                            }
                            else if (info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_TOP || info.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM)
                            {
                                mmi.MaxSize.X = primaryScreen.WorkingArea.Width;
                                mmi.MaxTrackSize.X = primaryScreen.WorkingArea.Width;
                                mmi.MaxSize.Y = primaryScreen.WorkingArea.Height;
                                mmi.MaxTrackSize.Y = primaryScreen.WorkingArea.Height;
                            }
                        }
                        else
                        {
                            // For a screen with a negative left edge, only X is reset here. The
                            // width becomes the primary's full width, because MaxPosition.X is 0
                            // at this point.
                            mmi.MaxPosition.X = 0;
                            mmi.MaxSize.X = System.Math.Abs(primaryScreen.Bounds.Width - mmi.MaxPosition.X);

                        }
                        mmi.MaxPosition.Y = 0;
                        mmi.MaxSize.Y = System.Math.Abs(primaryScreen.Bounds.Height);
                    }
                }

                // Passing true for fDeleteOld has nothing to release here, because the structure
                // holds only ints.
                System.Runtime.InteropServices.Marshal.StructureToPtr(mmi, lParam, true);
            }
        }
    }

   
}
