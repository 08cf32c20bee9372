using System;
using System.Collections.Generic;
using System.Windows;

namespace UI.Controls
{
    /// <summary>
    /// Drop 관련 정보를 담은 class
    /// </summary>
    public class DropTargetAdvisor
    {
        /// <summary>
        /// Drop할 Target UI
        /// </summary>
        public UIElement TargetUI { get; set; }

        /// <summary>
        /// Drop이 허용된 format List를 반환
        /// </summary>
        public List<string> FormatList
        {
            // Returns the stored list itself, so edits to it affect IsSupportDrop.
            // SupportedFormats does not change with them.
            get { return _formatList; }
        }

        /// <summary>
        /// Drop이 허용된 format List (ex)FormatList = {"AudioCD","MyDevice"}
        /// </summary>
        public string SupportedFormats
        {
            get { return _supportedFormats; }
            set 
            { 
                _supportedFormats = value;
                // Splits on commas only, without trimming, so "A, B" yields "A" and " B".
                _formatList = new List<string>(_supportedFormats.Split(new char[] { ',' }));
            }
        }

        /// <summary>
        /// 외부에서 Target에 대한 UI가 Update될 수 있는 UI를 제공할 경우
        /// Target에 대한 Insert Adorner는 사용되지 않는다.
        /// (ex)Playlist Editor에서 Playlist에 곡을 DnD시에 insert point를 표시하지 않는 경우
        /// </summary>
        public bool IsUseInsertAdorner
        {
            get { return _isUseInsertAdorner; }
            set { _isUseInsertAdorner = value; }
        }

        /// <summary>
        /// Droped된 후의 효과를 display하는 data template
        /// </summary>
        public DataTemplate DropAdorner { get; set; }

        /// <summary>
        /// Drop이 허용되었는지 여부를 체크한다.
        /// </summary>
        /// <param name="currentFormat">DnD시에 전달되는 format</param>
        /// <returns></returns>
        public bool IsSupportDrop(string currentFormat)
        {
            // SupportedFormats must be set first, because _formatList is null until then. Matching
            // is exact and case-sensitive.
            foreach (string iter in _formatList)
            {
                if (iter == currentFormat) return true;
            }
            return false;
        }

        private List<string> _formatList;
        private string _supportedFormats;
        private bool _isUseInsertAdorner;
    }
}	
