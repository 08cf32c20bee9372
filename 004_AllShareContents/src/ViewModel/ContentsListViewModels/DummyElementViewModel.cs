/*
 * Placeholder list element with no media identity. Its ID, title and device UDN are empty strings,
 * its object type is DUMMY, and it never counts as a parent folder.
 */
using AllShareCore.Models;
using Common.Resources;
using Common.Util;

namespace AllShareContents.ViewModel.ContentsListViewModels
{
    public class DummyElementViewModel : ObjectElementViewModel
    {
        #region ObjectElementViewModel 상속

        public override string ObjectID          { get { return string.Empty; } }
        public override string Title             { get { return string.Empty; } }
        public override string DeviceUDN         { get { return string.Empty; } }
        public override MediaObjectType ObjectType { get { return MediaObjectType.DUMMY; } }
        public override bool IsParentFolder { get { return false; } }

        #endregion
    }
}
