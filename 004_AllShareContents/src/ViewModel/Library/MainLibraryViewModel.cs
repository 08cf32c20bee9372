/*
 * Shows whether the main library is still being categorized and offers commands that load the
 * video, photo or audio main library through ContentsMainModel. IsMainLibraryBuilding is read live
 * from ManagedDMSListM. Its categorizing-started and categorizing-finished events both go to one
 * handler that tells bindings to re-read the flag. Those subscriptions are made in the constructor
 * and must be undone by OnDispose.
 */
#region

using System.Windows.Input;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

#endregion

namespace AllShareContents.ViewModel.Library
{
    public class MainLibraryViewModel : ViewModelBase
    {
        #region Property
        
        #region IsMainLibraryBuilding

        /// <summary>
        /// Not stored here; each read asks the model, and bindings learn of changes only through
        /// OnContentsCategorizingStateChanged.
        /// </summary>
        public bool IsMainLibraryBuilding
        {
            get
            {
                return ContentsMainModel.Instance.ManagedDMSListM.IsOnContentsCategorizing;
            }
        } // IsMainLibraryBuilding End. 
        
        #endregion

        #endregion

        #region Constructor

        public MainLibraryViewModel()
        {
            // Start and finish share one handler, because the view only needs to re-read a single
            // flag in either case.
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingStarted += OnContentsCategorizingStateChanged;
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingFinished += OnContentsCategorizingStateChanged;
        }  /* End MainLibraryViewModel() */  

        #endregion /* End Constructor */

        #region Method

        #region Event Method (외부 이벤트 받는 메소드) 

        protected override void OnDispose()
        {
            // These must mirror the constructor subscriptions, since the singleton model would
            // otherwise keep calling into a disposed instance.
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingStarted -= OnContentsCategorizingStateChanged;
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingFinished -= OnContentsCategorizingStateChanged;
        }

        #endregion /* End Event Method */ 

        #region Command Method  
        
        #region COMMAND_LoadVideoLibrary

        private RelayCommand cmd_LoadVideoLibrary;

        public ICommand CMD_LoadVideoLibrary
        {
            get
            {
                // Created on first access and cached; the command ignores its parameter.
                if (cmd_LoadVideoLibrary == null)
                    cmd_LoadVideoLibrary = new RelayCommand((param) => COMMAND_LoadVideoLibrary());

                return cmd_LoadVideoLibrary;
            }
        } // CMD_LoadVideoLibrary End. 

        public void COMMAND_LoadVideoLibrary()
        {
            // All three load commands call the same model method and differ only in the
            // EContentsListType they pass.
            ContentsMainModel.Instance.CMD_LoadMainLiraryContents(EContentsListType.MainVideo);
        }
        #endregion

        #region COMMAND_LoadPhotoLibrary

        private RelayCommand cmd_LoadPhotoLibrary;

        public ICommand CMD_LoadPhotoLibrary
        {
            get
            {
                if (cmd_LoadPhotoLibrary == null)
                    cmd_LoadPhotoLibrary = new RelayCommand((param) => COMMAND_LoadPhotoLibrary());

                return cmd_LoadPhotoLibrary;
            }
        } // CMD_LoadPhotoLibrary End. 

        public void COMMAND_LoadPhotoLibrary()
        {
            ContentsMainModel.Instance.CMD_LoadMainLiraryContents(EContentsListType.MainPhoto);
        }
        #endregion

        #region COMMAND_LoadAudioLibrary

        private RelayCommand cmd_LoadAudioLibrary;

        public ICommand CMD_LoadAudioLibrary
        {
            get
            {
                if (cmd_LoadAudioLibrary == null)
                    cmd_LoadAudioLibrary = new RelayCommand((param) => COMMAND_LoadAudioLibrary());

                return cmd_LoadAudioLibrary;
            }
        } // CMD_LoadAudioLibrary End. 

        public void COMMAND_LoadAudioLibrary()
        {
            ContentsMainModel.Instance.CMD_LoadMainLiraryContents(EContentsListType.MainAudio);
        }        
        #endregion

        /// <summary>
        /// Ignores the sender and the incoming name and always raises IsMainLibraryBuilding,
        /// whichever event fired.
        /// </summary>
        public void OnContentsCategorizingStateChanged(object sender, string propertyName)
        {
            OnPropertyChanged("IsMainLibraryBuilding");
        }

        #endregion // Command Method

        #endregion /* End Method */

    } // MainLibraryViewModel End.
} /* End namespace AllShareContents.ViewModel.Library */
