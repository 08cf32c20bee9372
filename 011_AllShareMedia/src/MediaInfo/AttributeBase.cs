/*
 * Base for media file metadata whose values are set only from inside the assembly and start as
 * empty strings and zero. Title falls back to FileName until a non-empty title is stored. Both
 * date properties return their stored text cut just before its last period.
 */
using System;
using System.Drawing.Imaging;

namespace AllShare.Media.MediaInfo
{
    public abstract class AttributeBase
    {
        private string _Title = string.Empty;
        private string _CreateDate = string.Empty;
        private string _ModifyDate = string.Empty;

        public AttributeBase()
        {
            FilePath    = string.Empty;
            FileName    = string.Empty;
            Title       = string.Empty;
            Extention   = string.Empty;
            FileSize    = 0;
            Format      = string.Empty;
            CreateDate  = string.Empty;
            ModifyDate  = string.Empty;
        }

        public string FilePath { get; internal set; }

        public string FileName { get; internal set; }

        public string Title 
        { 
            get 
            {
                // IsNullOrEmpty makes both null and an empty title fall back to FileName.
                if (string.IsNullOrEmpty(_Title))
                {
                    return FileName;
                }
                else
                {
                    return _Title;
                }
            }

            // The raw value is stored unchanged, so assigning an empty string restores the
            // FileName fallback.
            internal set 
            {
                _Title = value;
            }
        }

        public string Extention { get; internal set; }

        public MediaType MediaType { get; internal set; }

        public long FileSize { get; internal set; }

        public string Format { get; internal set; }
        
        public string CreateDate 
        {
            get
            {
                // A stored value of "a.b.c" reads back as "a.b", and a value with no period is
                // returned whole. A null stored value would make LastIndexOf throw, so the setter
                // must not be given null.
                int index = _CreateDate.LastIndexOf('.');
                return index < 0 ? _CreateDate : _CreateDate.Substring(0, index);
            }
            internal set
            {
                _CreateDate = value;
            }
        }

        public string ModifyDate 
        { 
            get
            {
                int index = _ModifyDate.LastIndexOf('.');
                return index < 0 ? _ModifyDate : _ModifyDate.Substring(0, index);
            }
            internal set
            {
                _ModifyDate = value;
            } 
        }
    }
}
