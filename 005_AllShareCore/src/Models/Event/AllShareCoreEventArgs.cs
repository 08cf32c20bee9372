using System.Collections.Generic;
using AllShareCore.Models;
using UI;
using AllShare.Media;

namespace AllShareCore.Models.Event
{
    // Player가 선택시 전환되어 보여져야 하는 타입과 해당 타입들이 가지게 되는 대상 미디어 타입
    public delegate void OnPlayerModeChanged(object sender, UI.ViewUtil.PAGETYPE pageType, MediaType mediaType);

    // DMS추가 인지 제거 인지 판단하는 타입
    public enum UpdateType { Added = 1, Removed };

    //myDMS관련 이벤트 (추가&삭제)
    public delegate void OnMyDMSUpdated(object sender, UpdateType updateType);

    // DMR Player화면 프로퍼티 변경 이벤트
    public delegate void OnPlayerPropertyChanged(object sender, string PropertyName);

    //재생목록에 아이템이 추가되었을때 발생하는 이벤트
    public delegate void OnPlayItemAdded(object sender, PlayListItemModel playItem);

    // 재생목록에 삭제하려는 아이템이 추가되었을때 발생하는 이벤트
    public delegate void OnPlayItemRemoved(object sender, PlayListItemModel playItem);

    // 재생 목록 데이터를 갱신하는 이벤트
    public delegate void OnRefreshPlayList(object sender, MediaElementListModel playList);

    // 전송 목록에 삭제하려는 아이템이 추가되었을때 발생하는 이벤트
    public delegate void OnTransferElementRemoved(object sender, TransferElementModel transferItem);

    // 전송 목록에 아이템이 완료되었을 때 발생하는 이벤트
    public delegate void OnTransferElementUpdated(object sender, TransferElementModel transferItem);

    // 전송 목록에 아이템이 추가되었을 때 발생하는 이벤트
    public delegate void OnTransferElementAdded(object sender, TransferElementModel transferItem);

    // 전송 목록 데이터를 갱신하는 이벤트
    public delegate void OnRefreshTransferList(object sender, TransferElementListModel transferList);

    // 미디어 항목 리스트 데이터를 갱신하는 이벤트
    public delegate void OnRefreshContentsList(object sender, MediaElementListModel contentsList, bool triggerUI);

    /// <summary>
    /// Passes only the selected part of the contents list.
    /// </summary>
    public delegate void OnRefreshSelectedContentsList(object sender, MediaElementListModel contentsList);

    public delegate void OnMediaElementAdded(object sender, MediaElementModel playItem);

    public delegate void OnMediaElementRemoved(object sender, MediaElementModel playItem);

    /// <summary>
    /// The parameter name playItem is reused here for any media element, not only play list items.
    /// </summary>
    public delegate void OnMediaElementUpdated(object sender, MediaElementModel playItem);

    // 재생목록이 추가되었을 때 발생하는 이벤트
    public delegate void OnMediaListAdded(object sender, MediaElementListModel playList);

    // 선택되었던 DMS가 해제되었을 때 발생하는 이벤트
    public delegate void OnSelectedDMSChanged(object sender, DMSElementModel dmsDevice);

    // 사용자가 선택한 하나의 Player를 알려주는 이벤트
    public delegate void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer);

    // 여러개의 프로퍼티를 알려주는 이벤트
    public delegate void OnPropertyChanged(object sender, string PropertyName);

    //등록된 DMS추가를 알리는 이벤트
    public delegate void DMSAdded(object sender, DMSElementModel dmsDevice);

    //등록된 DMS삭제를 알리는 이벤트
    public delegate void DMSRemoved(object sender, DMSElementModel dmsDevice);

    //등록된 DMS업데이트를 알리는 이벤트
    public delegate void DMSUpdated(object sender, DMSElementModel dmsDevice);

    //DMR프린 모두 취소
    public delegate void AllRemoteDevicesRemoved(object sender);
    
    //Player List 추가
    public delegate void OnPlayerAdded(object sender, PlayerElementModel addedPlayer);

    //Player List 삭제
    public delegate void OnPlayerRemoved(object sender, PlayerElementModel removedPlayer);

    //Player List Refresh
    public delegate void OnPlayerListRefreshed(object sender);

    //Player Update
    public delegate void OnPlayerUpdated(object sender, PlayerElementModel removedPlayer);

    /// <summary>
    /// Both of these report only a property name; the receiver has to read the new value from the
    /// sender.
    /// </summary>
    public delegate void OnCurrentListChanged(object sender, string PropertyName);
    public delegate void OnCurrentContentsModeChanged(object sender, string PropertyName);

    // MediaElementListModel contents
    public delegate void OnMediaElementListSelectionChanged(object sender);

    //Remote Access 요청
    public delegate void OnRemoteAccessRequested(string IP, string UserAgent, string title);

    // 대표 Compuer Name 변경에 대한 윈도우 타이틀 변경방식 변경
    public delegate void OnServerNameChanged(object sender, string newName);

    // Setting Event(폴더 변경)
    public delegate void OnSettingFolderAdded(object sender, string addedFolder);
    /// <summary>
    /// Folder paths are passed as plain strings.
    /// </summary>
    public delegate void OnSettingFolderRemoved(object sender, string RemovedFolder);
    public delegate void OnSettingFolderUpdated(object sender, string updatedFolder);

    //Remote Device Event
    public delegate void RemoteDeviceAdded(object sender, AllShareCore.Models.Setting.RemoteDeviceModel remoteDevice);
    public delegate void RemoteDeviceRemoved(object sender, AllShareCore.Models.Setting.RemoteDeviceModel remoteDevice);
    public delegate void RemoteDeviceUpdated(object sender, AllShareCore.Models.Setting.RemoteDeviceModel remoteDevice);
    
    //메인 라이브러리 DMS Event
    public delegate void OnMainLibraryDMSAdded(object sender, MainLibraryDMSElement dmsDevice);
    public delegate void OnMainLibraryDMSRemoved(object sender, MainLibraryDMSElement dmsDevice);
}
