using AllShareCore.Models;

namespace AllShareCore.Util
{
    //ScanEvent타입
    public enum EScanEventType
    {
        /// <summary>
        /// Numbered from 1; the first three clear the database and then rescan everything. NONE is
        /// last, not zero, so a default value is not NONE.
        /// </summary>
        RefreshAll_ByFolderAdd = 1,     //DB초기화후 폴더추가에 의한 전체 갱신
        RefreshAll_ByFolderUpdate,      //DB초기화후 폴더수정에 의한 전체 갱신
        RefreshAll_ByFolderRemove,      //DB초기화 후 폴더제거에 의한 전체 갱신
        RefreshSelectedFolder,          //선택폴더 갱신
        NONE                            //진행중인 스캔기능 없음
    }
}
