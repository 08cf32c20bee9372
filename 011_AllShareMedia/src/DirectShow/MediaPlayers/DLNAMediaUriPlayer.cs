/*
 * Opens a media URI through a custom DirectShow stream-source filter and wires the graph by hand:
 * source output pins go to a video renderer (optionally through a transform filter) and, through
 * an ACM wrapper, to an audio renderer. OpenSource first probes a remote URI's size with an HTTP
 * HEAD request. It then calls BuildGraphFunCodecFilter in system-decoder mode and, on most
 * failures, frees the graph and retries once in internal-decoder mode. Opening and freeing are
 * coordinated by _isOpening, IsFreeResource and the auto-reset CanFreeResourceEvent, which
 * non-forced FreeResources waits on. Abort runs the filter's abort on a worker thread with a
 * ten-second limit. CreateDLNAMediaUriPlayer builds each player on its own background thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Net;
using Common.Util;

using AllShare.Media.Util;
using AllShare.Media.DirectShow.Constants;
using AllShare.Media.DirectShow.Controls;
using DsProperties = AllShare.Media.DirectShow.DsProperties.DsProperties;
using DsVideoRenderer9Windowless = AllShare.Media.DirectShow.Filters.DsVideoRenderer9Windowless;


namespace AllShare.Media.DirectShow.MediaPlayers
{
	/// <summary>
	/// Player for DLNA stream sources.
	/// </summary>
	/// <remarks>
	/// All methods must be called from the UI thread.
	/// </remarks>
	internal class DLNAMediaUriPlayer : MediaUriPlayer
	{
        #region Event IsBufferingChanged

		/// <summary>
		/// Handed to the stream filter as its duration callback when the graph is built; Abort
		/// detaches it from the filter.
		/// </summary>
		public event FunFileStreamFilterFunction.FUN_DURATION_CALLBACK2 OnBufferingValueChanged;
		/// <summary>
		/// Raised from OnMediaEvent for BufferingData events: true when lparam2 is 1, false
		/// otherwise.
		/// </summary>
		public event BufferingStateChanged OnIsBufferingChanged;


        #endregion


        #region DataMember

		private IBaseFilter m_videoRenderer;
		private IBaseFilter m_audioRenderer;
		private IBaseFilter m_SteamSourceFilter;
		private IFunFileStreamFilter m_SteamFilter;
		/// <summary>
		/// Running-object-table cookie from DsROT.AddGraphToRot; FreeResources passes it back to
		/// remove the entry.
		/// </summary>
		private int ROTCookie;
		/// <summary>
		/// While this is set, a second OpenSource returns early and FreeResources only aborts the
		/// graph instead of dismantling it.
		/// </summary>
		private bool _isOpening;
		/// <summary>
		/// Re-entry guard for FreeResources: a nested call returns at once while this is set.
		/// </summary>
		private bool IsFreeResource;

		//바이트 양식의 파일 사이즈 리턴하는 함수.
		protected long GetFileSize(string URL)
		{
			// Returns the Content-Length from a HEAD request, or 0 on any exception. A response
			// without a length gives -1 from HttpWebResponse.ContentLength, so it is not treated
			// as empty.
			long contentLength = 0;
			HttpWebRequest request = null;
			HttpWebResponse response = null;

			try
			{
				request = WebRequest.Create(URL) as HttpWebRequest;
				request.Credentials = CredentialCache.DefaultCredentials;
                // HttpWebRequest.Timeout is in milliseconds and is read from the registry setting.
                request.Timeout = (int)(RegistryManager.WebRequestTimeout);
				request.Method = "HEAD";

				if (request != null)
				{
					response = request.GetResponse() as HttpWebResponse;
					if (response != null)
					{
						contentLength = response.ContentLength;
					}
				}
			}
			catch (Exception ex)
			{
                THNRLogger.Log("[OpenSource] 파일 다운로드 실패 - " + ex.Message);
			}
			finally
			{
				// The request is aborted and the response closed on both the success and the
				// failure paths.
				if (request != null)
					request.Abort();

				if (response != null)
					response.Close();
			}

			return contentLength;
		}



		//모든 파일 재생에 대해서 아예 OpenSource 자체를 우리쪽에서 핸들링하도록 한다. - 소스 재사용 해라.
        /// <summary>
		/// Called by the base class to complete the opening of a resource
		/// previously set in the Source property.
		/// </summary>

		protected override void OpenSource()
		{

			// If no source is selected, just release the graph and return.
			string szSource = Source.OriginalString;

			// An empty source returns before anything is freed or opened, and no event is raised.
			if (string.IsNullOrEmpty(szSource))
			{
				return;
			}

			if (!Source.IsFile)
			{
				// Spaces are percent-encoded for both the HEAD probe and the URI handed to the
				// source filter.
				szSource = szSource.Replace(" ", "%20");

				//내용물 없으면 오류 처리한다.
				if (GetFileSize(szSource) == 0)
				{
					// A zero size from GetFileSize is reported as a media failure with a fixed
					// code, before any graph is built.
					InvokeMediaFailed(new MediaFailedEventArgs(null, null, 2147483652u));
					return;
				}
			}

			// Forced mode skips the wait on CanFreeResourceEvent, so any earlier graph is torn
			// down without blocking here.
			FreeResources(true);

			THNRLogger.Log("OpenSource" + szSource);

			//크래시 방어  ㅈㅈㅈ
			if (_isOpening)
			{
				// A second open while one is already running returns without raising any event.
				return;
			}

			_isOpening = true;

			bool success = false;
			uint retVal = 0;

			// innerLevel counts the remaining attempts. Starting at 1, the loop runs at most
			// twice: first with usingSystemCodec true, then false. Setting it to -1 ends the loop
			// after the current pass.
			int innerLevel = 1;
			bool usingSystemCodec = true;

			//lock 걸어서 Opensource End 될때까지 대기
			lock (this)
			{
				THNRLogger.Log("Start!!");

				try
				{
					innerLevel = 1;
					usingSystemCodec = true;
					do
					{
						int iRet = 0;	// Open이 성공하려나의 유무.
						iRet = BuildGraphFunCodecFilter(szSource, usingSystemCodec);

						if (iRet == 0)
						{
							// On success, the graph is finished through the base class. HasVideo
							// is cleared when IsGetVideoSize returns false for the renderer.
							checkFilters();

							//Setup the Filter Graph
							SetupFilterGraph((IFilterGraph)m_graph);
													
							// Native video size
							if (IsGetVideoSize(m_videoRenderer) == false)
							{
								HasVideo = false;
							}
							SetNativePixelSizes(m_videoRenderer);
						}
						
						// 내부코덱으로 재생 시도
						if (iRet != 0)
						{
							// retVal keeps the HRESULT of the latest failed attempt, reinterpreted
							// as unsigned, for the failure event raised after the loop.
							retVal = unchecked((uint)iRet);
							success = false;

							// This one code ends the loop with no retry and signals
							// CanFreeResourceEvent.
							if (iRet == -2147483647)
							{	//캔슬
								innerLevel = -1;
								SetCanFreeResourceEvent();
							}
							else
							{
								//내부 코덱으로 재생되었는가 한번도 시도해 보았는가 확인하기 위함
								_isOpening = false;

								usingSystemCodec = false;

								THNRLogger.Log("Try Using Internal FunCodec!!!");

								// _isOpening was lowered just above so this forced FreeResources
								// fully dismantles the graph rather than only aborting it. It is
								// raised again before the second attempt.
								FreeResources(true);
								_isOpening = true;
							}
						}
						else
						{
							innerLevel = -1;
							success = true;
						}

						// Trace: 1 becomes 0 and the loop runs again; 0 becomes -1 and it ends. A
						// success sets -1, which becomes -2.
						innerLevel--;

					} while (innerLevel >= 0);

				}
				catch (Exception ex)
				{
					//예외가 발생되어서 돌아온다.
					THNRLogger.Log(ex.Message + ex.StackTrace);

					// As in the retry, the flag is lowered so FreeResources dismantles the failed
					// graph, then raised until the failure event has gone out.
					_isOpening = false;

					FreeResources(true);

					_isOpening = true;

					SetCanFreeResourceEvent();	// FreeResources에서 수행되므로 연속으로 호출하기 때문에 약간 무리가 있음.

					THNRLogger.Log("[DNLAMediaUriPlayer] DLNAMediaUriPlayer.OpenSource() failed!");

					// The failure code is the COM HRESULT when there is one, otherwise a fixed
					// code chosen by exception type.
					if (ex is COMException)
					{
						InvokeMediaFailed(new MediaFailedEventArgs(ex.Message, ex, unchecked((uint)(ex as COMException).ErrorCode)));
					}
					else if (ex is InvalidComObjectException)
					{
						InvokeMediaFailed(new MediaFailedEventArgs(ex.Message, ex, 2147483649u));
					}
					else if (ex is NullReferenceException)
					{
						InvokeMediaFailed(new MediaFailedEventArgs(ex.Message, ex, uint.MaxValue));
					}
					else
					{
						InvokeMediaFailed(new MediaFailedEventArgs(ex.Message, ex));
					}

					_isOpening = false;

					return;
				}

				if (success)
				{
					THNRLogger.Log("DLNAMediaUriPlayer.OpenSource() Success...");
					//OpenSource가 성공
					InvokeMediaOpened();
				}
				else
				{
					// The message and HRESULT describe the last failed build attempt.
					COMException aCOMException = new COMException("Player Opensource Error", unchecked((int)retVal));

					InvokeMediaFailed(new MediaFailedEventArgs("FENLEVEL.Thunder.Widget.DLNA.Player.OpenSource() failed!",
						aCOMException,
						retVal));
				}
			}

			// Reached after success or after a reported build failure, but not after the exception
			// path, which returned earlier. Signaling here lets a waiting non-forced FreeResources
			// proceed.
			_isOpening = false;
			SetCanFreeResourceEvent();

		}


		/// <summary>
		/// Returns 0 on success or a failing HRESULT, and lets a missing CLSID throw into
		/// OpenSource's catch. The returned value is the last HRESULT seen, so a failed final
		/// audio-renderer connection also comes back nonzero.
		/// </summary>
		protected virtual int BuildGraphFunCodecFilter(string fileSource, bool usingSystemCodec)
		{
			int hr = 0;

			THNRLogger.Log("BuildGraphMyFreeCodec :" + fileSource);
			//Create the Graph

			m_graph = (IGraphBuilder)new FilterGraph();

			//선택된 비디오 렌더러가 있다면 넣도록 한다.
			if (usingSystemCodec == true)
			{
                // The system-decoder attempt uses the renderer type from the registry; the retry
                // always uses VideoMixingRenderer9.
                VideoRenderer = (VideoRendererType)RegistryManager.RendererType;
				m_videoRenderer = CreateVideoRenderer(VideoRenderer, m_graph);
			}
			else
			{
				//펀코덱으로 영상이 안되는 경우 백업 복구용 펀코덱 렌더러
				m_videoRenderer = CreateVideoRenderer(VideoRendererType.VideoMixingRenderer9, m_graph);
			}


			// The cookie from the ROT registration below is needed later to unregister the graph.
			ROTCookie = 0;

			//Source File Locator
			DsROT.AddGraphToRot(m_graph, out ROTCookie);


			Type comType = null;
			object comObj = null;

			comType = Type.GetTypeFromCLSID(FunCodecFilterGuid.FunAsyncFilter);
			if (comType == null)
				throw new NotSupportedException("DirectX (8.1 or higher) not installed?");
			comObj = Activator.CreateInstance(comType);
			m_SteamSourceFilter = (IBaseFilter)comObj; comObj = null;

			// The source filter is added under the URI as its filter name.
			m_graph.AddFilter(m_SteamSourceFilter, fileSource);

			m_SteamFilter = (IFunFileStreamFilter)m_SteamSourceFilter;

			string strTempPath = AllShareConfigurationData.PlayerTempPath;
			// Download path and decoder mode are set only when a temp path is configured.
			// SetUseExternalDecoder gets 1 on the system-decoder attempt and 0 on the retry.
			if (strTempPath.Length > 0 && m_SteamFilter != null)
			{
				m_SteamFilter.SetDownPath(strTempPath);
				if (usingSystemCodec == true)
				{
					m_SteamFilter.SetUseExternalDecoder(1);
				}
				else
				{
					m_SteamFilter.SetUseExternalDecoder(0);
				}
			}
			
			IFileSourceFilter pSourceFile = (IFileSourceFilter)m_SteamSourceFilter;

			// Any nonzero HRESULT from Load, including a positive success code, counts as failure.
			hr = pSourceFile.Load(fileSource, null);


			if (hr != 0)
			{
				m_SteamFilter.Terminate();
				return hr;
			}
			
			// hasAV acts as a bit set: 2 selects the video branch, 1 the audio branch, and 3 both.
			// A reported 0 or an exception falls back to 3.
			int hasAV = 3;	// V+A

			try
			{
				m_SteamFilter.GetExistAVInfo(out hasAV);

				// 오류 방어.
				if (hasAV == 0)
				{
					hasAV = 3;
				}
			}
			catch (Exception ex)
			{
				hasAV = 3;
			}



			IPin pinIn = null;
			IPin pinOut = null;
			
			if (hasAV == 2 || hasAV == 3)
			{



				// The source's first output pin connects straight to the video renderer, and
				// IGraphBuilder.Connect may insert any decoder it needs in between.
				if (usingSystemCodec == true)
				{
					pinIn = DsFindPin.ByDirection(m_videoRenderer, PinDirection.Input, 0);
					pinOut = DsFindPin.ByDirection(m_SteamSourceFilter, PinDirection.Output, 0);
					hr = m_graph.Connect(pinOut, pinIn);

					// Pins are released right after every Connect, whether it succeeded or not.
					if (pinIn != null)
					{
						Marshal.ReleaseComObject(pinIn);
						pinIn = null;
					}
					if (pinOut != null)
					{
						Marshal.ReleaseComObject(pinOut);
						pinOut = null;
					}

					if (hr != 0)
					{
						m_SteamFilter.Terminate();
						return hr;
					}

				}
				else
				{
					// On the internal path, a transform filter sits between source and renderer.
					// Source output pin 0 is tried first, then pin 1 if that does not connect.
					comType = Type.GetTypeFromCLSID(FunCodecFilterGuid.FunVideoTransFilter);
					if (comType == null)
						throw new NotSupportedException("DirectX (8.1 or higher) not installed?");
					comObj = Activator.CreateInstance(comType);
					IBaseFilter videoTransFilter = (IBaseFilter)comObj; comObj = null;

					m_graph.AddFilter(videoTransFilter, "Funbox Video Trans Filter");

					pinIn = DsFindPin.ByDirection(videoTransFilter, PinDirection.Input, 0);
					pinOut = DsFindPin.ByDirection(m_SteamSourceFilter, PinDirection.Output, 0);
					hr = m_graph.Connect(pinOut, pinIn);

					if (pinIn != null)
					{
						Marshal.ReleaseComObject(pinIn);
						pinIn = null;
					}
					if (pinOut != null)
					{
						Marshal.ReleaseComObject(pinOut);
						pinOut = null;
					}


					if (hr != 0)
					{
						pinIn = DsFindPin.ByDirection(videoTransFilter, PinDirection.Input, 0);
						pinOut = DsFindPin.ByDirection(m_SteamSourceFilter, PinDirection.Output, 1);
						hr = m_graph.Connect(pinOut, pinIn);

						if (pinIn != null)
						{
							Marshal.ReleaseComObject(pinIn);
							pinIn = null;
						}
						if (pinOut != null)
						{
							Marshal.ReleaseComObject(pinOut);
							pinOut = null;
						}

						if (hr != 0)
						{
							m_SteamFilter.Terminate();
							return hr;
						}
					}



					pinIn = DsFindPin.ByDirection(m_videoRenderer, PinDirection.Input, 0);
					pinOut = DsFindPin.ByDirection(videoTransFilter, PinDirection.Output, 0);
					hr = m_graph.Connect(pinOut, pinIn);


					if (pinIn != null)
					{
						Marshal.ReleaseComObject(pinIn);
						pinIn = null;
					}
					if (pinOut != null)
					{
						Marshal.ReleaseComObject(pinOut);
						pinOut = null;
					}
					
					
					if (hr != 0)
					{
						m_SteamFilter.Terminate();
						return hr;
					}
				}
				

			}


			// Audio goes through an ACM wrapper: source output pin 1 is tried first, then pin 0,
			// and the wrapper's output feeds the renderer. If no audio renderer can be added,
			// audio is skipped without failing the open.
			if (hasAV == 1 || hasAV == 3)
			{
				m_audioRenderer = AddAudioRenderer(AudioRendererName);

				if (m_audioRenderer != null)
				{
					comType = Type.GetTypeFromCLSID(FunCodecFilterGuid.ACMWrapper);
					if (comType == null)
						throw new NotSupportedException("DirectX (8.1 or higher) not installed?");
					comObj = Activator.CreateInstance(comType);
					IBaseFilter acmWrapper = (IBaseFilter)comObj; comObj = null;

					m_graph.AddFilter(acmWrapper, "ACM Wrapper");

					pinIn = DsFindPin.ByDirection(acmWrapper, PinDirection.Input, 0);
					pinOut = DsFindPin.ByDirection(m_SteamSourceFilter, PinDirection.Output, 1);
					hr = m_graph.Connect(pinOut, pinIn);

					if (pinIn != null)
					{
						Marshal.ReleaseComObject(pinIn);
						pinIn = null;
					}

					if (pinOut != null)
					{
						Marshal.ReleaseComObject(pinOut);
						pinOut = null;
					}

					if (hr != 0)
					{
						pinIn = DsFindPin.ByDirection(acmWrapper, PinDirection.Input, 0);
						pinOut = DsFindPin.ByDirection(m_SteamSourceFilter, PinDirection.Output, 0);
						hr = m_graph.Connect(pinOut, pinIn);

						if (pinIn != null)
						{
							Marshal.ReleaseComObject(pinIn);
							pinIn = null;
						}

						if (pinOut != null)
						{
							Marshal.ReleaseComObject(pinOut);
							pinOut = null;
						}

						if (hr != 0)
						{
							m_SteamFilter.Terminate();
							return hr;
						}
					}



					pinIn = DsFindPin.ByDirection(m_audioRenderer, PinDirection.Input, 0);
					pinOut = DsFindPin.ByDirection(acmWrapper, PinDirection.Output, 0);
					hr = m_graph.Connect(pinOut, pinIn);

					if (pinIn != null)
					{
						Marshal.ReleaseComObject(pinIn);
						pinIn = null;
					}

					if (pinOut != null)
					{
						Marshal.ReleaseComObject(pinOut);
						pinOut = null;
					}
					
					if (comObj != null)
					{
						Marshal.ReleaseComObject(comObj);
						comObj = null;
					}
				}

			}


			if (hasAV == 0)
			{
				m_SteamFilter.Terminate();
				return -1;
			}



			// Set Durationcallback 
			if (m_SteamFilter != null)
			{
				// The filter gets the handlers subscribed at this moment; because delegates are
				// immutable, handlers added later are not seen by it.
				m_SteamFilter.SetDurationCallback2(OnBufferingValueChanged, IntPtr.Zero);
			}

			THNRLogger.Log("DLNAMediaUriPlayer.BuildGraphFunCodecFilter() Success...");
			
			return hr;
		}


		/// <summary>
		/// Returns null instead of throwing when there is no graph or the named device cannot be
		/// added, so the audio branch is skipped.
		/// </summary>
		protected virtual IBaseFilter AddAudioRenderer(string audioDeviceName)
		{
			if (m_graph == null)
			{
				return null;
			}

			IBaseFilter filter = null;

			try
			{
				filter = AddFilterByName(m_graph, FilterCategory.AudioRendererCategory, audioDeviceName);
			}
			catch (Exception ex)
			{
				return null;
			}

			return filter;
		}





		/// <summary>
		/// All methods must be called from the UI thread.
		/// </summary>
		protected override void FreeResources()
		{
			FreeResources(false);
		}


		/// <summary> 
		/// GRAPH SWITCH의 경우 in의 수식어
		/// </summary>
		/// <param name="nForced">강제 언로드 플래그</param>
		protected void FreeResources(bool nForced)
		{
			if (IsFreeResource)
			{
				return;
			}
			IsFreeResource = true;

			// VerifyAccess throws unless this runs on the player's dispatcher thread.
			VerifyAccess();

			THNRLogger.Log("FreeResources() Start!!");

			// 본체 OpenSource가 완료될때까지 대기한다.
			if (!nForced)
			{
				// Non-forced callers block until CanFreeResourceEvent is signaled. Being
				// auto-reset, it lets one waiter through per Set.
				THNRLogger.Log("CanFreeResourceEvent.waitone Start!!");
				CanFreeResourceEvent.WaitOne();
				THNRLogger.Log("CanFreeResourceEvent.waitone End!!");
			}



			base.FreeResources();

			if (m_graph != null)
			{
				try
				{
					//MediaControl Stop()으로 하지 않으면 문제가 발생하므로
					//아래와 같이 수행한다.
					m_graph.Abort();

					if (_isOpening == true)
					{
						// While an open is in progress, only the abort is done; the graph and its
						// ROT entry are kept, and the re-entry flag and free event are restored.
						if (!nForced)
						{
							SetCanFreeResourceEvent();
						}
						IsFreeResource = false;
						return;
					}
					else
					{
						// Tear-down order: remove the filters, remove the ROT entry, release the
						// graph, then clear every filter field.
						MediaPlayerBase.RemoveAllFilters(m_graph);

						DsROT.RemoveGraphFromRot(ref ROTCookie);

						Marshal.ReleaseComObject(m_graph);

						m_graph = null;

						m_videoRenderer = null;
						m_audioRenderer = null;

						m_SteamFilter = null;
						m_SteamSourceFilter = null;

						// 정상적으로 풀어줬다면 MediaClosed 이벤트를 Invoke한다.
						if (!nForced)
						{
							// Only a non-forced free raises MediaClosed, so the forced frees
							// inside OpenSource stay silent.
							InvokeMediaClosed(new EventArgs());
						}
					}
				}
				catch (Exception ex)
				{
					THNRLogger.Log(ex.ToString());
				}
			}

			if (!nForced)
			{
				// A non-forced caller gives the event back for the next waiter; a forced caller
				// never took it. This also runs after a caught exception.
				SetCanFreeResourceEvent();
			}


			IsFreeResource = false;

			THNRLogger.Log("FreeResources() End!!");
		}


		#endregion

		#region EventMethod


		/// <summary>
		/// Set by the Abort worker when it finishes, whether or not the abort succeeded.
		/// </summary>
		private AutoResetEvent AbortThreadEvent = new AutoResetEvent(false);
		/// <summary>
		/// Starts signaled, so the first non-forced FreeResources does not block.
		/// </summary>
		private AutoResetEvent CanFreeResourceEvent = new AutoResetEvent(true);


		/// <summary>
		/// CanFreeResourceEvent.Set()을 줘도됨, FreeResources가 연속으로 호출되는 문제가 있음.
		/// </summary>
		private void SetCanFreeResourceEvent()
		{
			CanFreeResourceEvent.Set();
		}


		/// <summary>
		/// Runs the stream filter's Abort on a new MTA thread and waits up to 10 seconds, aborting
		/// the thread on timeout. Returns true only if the filter's Abort returned 0 before the
		/// wait ended, and false when there is no stream filter.
		/// </summary>
		public override bool Abort()
		{
			Thread thread;
		    bool bSuccess = false;
            THNRLogger.Log("Start!!");

			if (m_SteamFilter != null)
			{
			    ThreadStart tar = () =>
			        {
			            try
			            {
			                Thread.Sleep(1);
			                try
			                {
			                    if (m_SteamFilter != null && m_SteamFilter.Abort() == 0)
			                    {
			                        // After a successful abort, the duration callback is detached
			                        // from the filter.
			                        m_SteamFilter.SetDurationCallback2(null, IntPtr.Zero);
			                        bSuccess = true;
			                    }
			                }
			                catch (Exception ex)
			                {
			                    THNRLogger.Log(ex.Message);
			                }

			            }
                        finally
			            {
			                // Set in finally, so the waiting thread is released even if the worker
			                // throws.
			                AbortThreadEvent.Set();
			            }

			        };

				thread = new Thread(tar);
				thread.SetApartmentState(ApartmentState.MTA);
				thread.Start();

				THNRLogger.Log("AbortThreadEvent.waitone Start!!");

				if (AbortThreadEvent.WaitOne(10000))
				{
					// 정상으로 종료됨
				}
				else
				{
					thread.Abort();
				}

				THNRLogger.Log("AbortThreadEvent.waitone End!!");
			}

			THNRLogger.Log("End!!");
		    return bSuccess;
		}


		/// <summary>
		/// Calls Terminate on the stream filter if one exists; Close runs this before freeing the
		/// graph.
		/// </summary>
		public void TerminateStream()
		{
			if (m_SteamFilter != null)
			{
				m_SteamFilter.Terminate();
			}
		}

		/// <summary>
		/// Order matters: polling stops, playback stops, the stream is terminated, and only then is
		/// the graph freed. The free waits for any open in progress.
		/// </summary>
		public override void Close()
		{
			//MediaControl stop으로 호출하면 book가 멈춰버린다.
			VerifyAccess();

			StopGraphPollTimer();

			StopInternal();
			TerminateStream();

			THNRLogger.Log("TerminateStream end!!");

			FreeResources();
			THNRLogger.Log("FreeResources end!!");
		}

		/// <summary>
		/// 비동기 MT 처리를 위해 창을 만들고 만들어진 창에 대한 DispatcherObject 를 넘겨받아
		/// MT 간에 스레드를 변환 가능토록 한다. - DispatcherObject.Dispatch.InvokeAsynchronous( () => ...
		///  PlayerFactory.CreateMediaUriPlayer( out hg)...  DispatchObject.Dispatch.Invoke...
		/// 
		/// 최초에 한번만 호출하며 이걸 호출한 쪽에서 여러개의 핸들을 가지고 있는다.  
		/// </summary>
		/// <returns></returns>
		public static DLNAMediaUriPlayer CreateDLNAMediaUriPlayer()
		{
			// The player is constructed on a new background MTA thread that then runs a dispatcher
			// loop, so its Dispatcher belongs to that thread. e is set through that dispatcher
			// right after construction, so the caller never reads player before it is assigned.
			DLNAMediaUriPlayer player = null;
			var e = new ManualResetEvent(false);

			//i. 창 생성
			Thread t = new Thread(new ThreadStart(
				() =>
				{
					// 창 생성이 끝낸 후 리턴된 DispatcherObject 를 값넘김으로 넘겨준다.
					player = new DLNAMediaUriPlayer();
					player.Dispatcher.Invoke(new Action(() => { e.Set(); }));
					Dispatcher.Run();
				}))
			{
				// Each graph thread gets a unique name, and as a background thread it does not
				// keep the process alive.
				Name = "DLNAMediaUriPlayer Graph " + Guid.NewGuid(),
				IsBackground = true
			};
			t.SetApartmentState(ApartmentState.MTA);
			t.Start();

			// WaitHandle.WaitAll(new WaitHandle[]{e}) 을 한 후에 player 를 가져가도록.. 안하면 null이 리턴되었다..
			e.WaitOne();
			return player;
		}



        /// <summary>
        /// StErrStopped becomes a media failure with code 6, and BufferingData raises
        /// OnIsBufferingChanged from lparam2. Every other event goes to the base handler.
        /// </summary>
        protected override void OnMediaEvent(EventCode code, IntPtr lparam1, IntPtr lparam2)
        {
            switch (code)
            {
                case EventCode.StErrStopped:
                    InvokeMediaFailed(new MediaFailedEventArgs("Streaming error....", new Exception(), 6));
                    break;

                case EventCode.BufferingData:
                    {
                        int nIsBuffering = (int)lparam2;
                        bool bIsBuffering = nIsBuffering == 1 ? true : false;
                        if (OnIsBufferingChanged != null)
                        {
                            OnIsBufferingChanged(bIsBuffering);
                        }
                    }
                    break;

                default:
                    base.OnMediaEvent(code, lparam1, lparam2);
                    break;
            }
        }
		#endregion
	}


}
