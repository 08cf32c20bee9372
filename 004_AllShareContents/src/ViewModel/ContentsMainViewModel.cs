/*
 * Holds one shared view model for the contents module, built lazily under a lock. It creates the
 * list, library, top and bottom tool area and mini player popup child view models and exposes each
 * as a notifying property. Change notices from the shared contents model are passed on to the
 * bindings, together with a refresh of the shared-folder flag. On dispose it first unsubscribes
 * from the model, then disposes every child it created.
 */
using System;
using System.Collections.Generic;

using Common.Resources;
using Common.Util;

using AllShareCore;
using AllShareCore.Models;


namespace AllShareContents.ViewModel
{
	/// <summary>
	/// Name : ContentsMainViewModel
	/// Desc : 콘텐츠 모듈의 상태 정보와 전체적인 제어 흐름을 관리한다.
	///			서버 검색, 컨텐츠 데이터 수신, 로컬 컨텐츠 스캐닝 등의 기능 처리 및 처리 결과를 
	///			View로 반영하도록 데이터를 바인딩 한다.   
	///			Main의 ModuleselectionItem에 지정되며 ModuleViewCommand가 호출될 경우 View를 생성한다.
	/// </summary>
	public class ContentsMainViewModel : ViewModelBase
	{
		#region Singleton Instance
		static ContentsMainViewModel instance;

		public static ContentsMainViewModel Instance
		{
			get
			{
				// The lock on the type object makes the null check and the construction one step,
				// so two threads asking at once cannot build two instances.
				lock (typeof(ContentsMainViewModel))
				{
					if (instance == null)
					{
						instance = new ContentsMainViewModel();
					}
					return instance;
				}
			}
		}
		#endregion // Singleton instance



		/// <summary>
		/// Reads straight from the model singleton and has no setter, so the binding refreshes only
		/// when the model raises CurrentListChanged.
		/// </summary>
		public EContentsListType CurrnetListType
		{
			get
			{
				return ContentsMainModel.Instance.CurrnetListType;
			}
		}


		/// <summary>
		/// Has no change notice of its own; the bindings learn of a new value only through the
		/// relay in OnPropertyChanged(object, string).
		/// </summary>
		public bool IsSharedFolderExists
		{
			get
			{
				return ContentListVM.IsSharedFolderExists;
			}
		}

		public ContentsListViewModel ContentListVM
		{
			get
			{
				return _ContentListVM;
			}
			set
			{
				_ContentListVM = value;
				OnPropertyChanged("ContentListVM");
			}
		}

		public LibraryViewModel LibraryVM
		{
			get
			{
				return _LibraryVM;
			}
			set
			{
				_LibraryVM = value;
				OnPropertyChanged("LibraryVM");
			}
		}

		#region Localized Value(Top ToolArea)
		ContentsListViewModel _ContentListVM;
		LibraryViewModel _LibraryVM;
		TopToolAreaViewModel _topToolAreaVM;
		public TopToolAreaViewModel TopToolAreaVM
		{
			get
			{
				return _topToolAreaVM;
			}
			set
			{
				_topToolAreaVM = value;
				OnPropertyChanged("TopToolAreaVM");
			}
		}
		#endregion // Localized

		#region Localized Value(Bottom ToolArea)
		BottomToolAreaViewModel _bottomToolAreaVM;
		public BottomToolAreaViewModel BottomToolAreaVM
		{
			get { return _bottomToolAreaVM; }
			set
			{
				_bottomToolAreaVM = value;
				OnPropertyChanged("BottomToolAreaVM");
			}
		}

		#endregion // Bottom


		#region Localized Value(LocalPlayer Popup)
		AllShareContents.ViewModel.Popup.MiniPlayerPopupViewModel _localPlayerPopupVM;
		public AllShareContents.ViewModel.Popup.MiniPlayerPopupViewModel LocalPlayerPopupVM
		{
			get
			{
				return _localPlayerPopupVM;
			}
			set
			{
				_localPlayerPopupVM = value;
				OnPropertyChanged("LocalPlayerPopupVM");
			}
		}

		#endregion // LocalPlayer Popup

		public ContentsMainViewModel()
		{
			ContentListVM = new ContentsListViewModel();
			LibraryVM = new LibraryViewModel();
			TopToolAreaVM = new TopToolAreaViewModel();
			BottomToolAreaVM = new BottomToolAreaViewModel();
			LocalPlayerPopupVM = new AllShareContents.ViewModel.Popup.MiniPlayerPopupViewModel();
			// Subscribing the two-argument relay means each change the model reports is raised
			// again on this view model under the same property name.
			ContentsMainModel.Instance.CurrentListChanged += OnPropertyChanged;

		}


		protected override void OnDispose()
		{
			// Unsubscribing comes first so that a late model notice cannot reach children that are
			// already disposed.
			ContentsMainModel.Instance.CurrentListChanged -= OnPropertyChanged;
			ContentListVM.Dispose();
			LibraryVM.Dispose();
			TopToolAreaVM.Dispose();
			BottomToolAreaVM.Dispose();
			LocalPlayerPopupVM.Dispose();
		}


		/// <summary>
		/// The property named by the model is raised first, then IsSharedFolderExists, because that
		/// flag comes from the list child and has no notice of its own.
		/// </summary>
		public void OnPropertyChanged(object sender, string propertyName)
		{
			OnPropertyChanged(propertyName);
			OnPropertyChanged("IsSharedFolderExists");
		}
		

		#region history
		/// <summary>
		/// Keyed first by list type and then by a string key; nothing in this class adds entries.
		/// </summary>
		public Dictionary<EContentsListType, Dictionary<String, ContentsListView>> ContentsListHistory = new Dictionary<EContentsListType, Dictionary<string, ContentsListView>>();
		#endregion
	}
}
