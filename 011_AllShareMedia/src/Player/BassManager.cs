/*
 * Plays one audio file at a time through BASS, feeding MP3HD files from a native decoder through
 * user file callbacks. The constructor registers BassNet, sets up the DNSe effect and calls
 * InitializeBass, which builds the callback delegates and loads the format plugins. SetSource
 * classifies the file with Open and creates the single shared _stream, which Play, Pause, Stop and
 * the seek and volume methods then act on. While playing, a 500 ms timer reports progress as a
 * fraction, and an end sync raises EndPositionEvent. Dispose frees the stream, the plugins and
 * BASS.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using Un4seen.Bass;

namespace AllShare.Media.Player
{
    class BassManager : IDisposable
    {
        
        /// <summary>
        /// Subscribers of EndPositionEvent. EndPosition invokes them from the BASS end sync, and
        /// SetPositionByRate(1.0) invokes them directly, so handlers may run on a BASS thread or on
        /// the caller's thread.
        /// </summary>
        private EndPositionHandler cd;
        public event EndPositionHandler EndPositionEvent
        {
            add { cd = cd + value; }
            remove { cd = cd - value; }
        }

        public delegate void PostionChangedHandler(double position);
        /// <summary>
        /// Subscribers of PositionChanged; timer_Elapsed passes them GetPosition(), the elapsed
        /// fraction from 0 to 1.
        /// </summary>
        private PostionChangedHandler ce;
        public event PostionChangedHandler PositionChanged
        {
            add { ce = ce + value; }
            remove { ce = ce - value; }
        }                
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the caller's. Play
        /// starts it, and Pause and Stop stop it, but only when the BASS call succeeds.
        /// </summary>
        public Timer timer = new Timer();

        public BassManager()
        {
            // Any exception is swallowed, so a failed step leaves the object partly set up.
            // LastError becomes BASS_OK only when no step threw, and the code returned by
            // InitializeBass is ignored.
            try
            {
                string registryStr = "YOUR_BASS_REGISTRATION_KEY";
                BassNet.Registration("YOUR_BASS_REGISTRATION_EMAIL", registryStr);

                // DNSe 초기화
                _DNSe30Effecter = new DNSe30Effecter();
                // _frequancy already holds 44100 here because field initialisers run before the
                // constructor body. The same rate is later passed to BASS_Init.
                _DNSe30Effecter.DNSe_Init(_frequancy);
                _DNSe30Effecter.DNSe_Preset_SetParameters(0, false, false, _frequancy);

                // Bass Init
                InitializeBass();
                // The timer is only configured here; it does not run until Play succeeds.
                timer.Interval = TIMER_INTERVAL;
                timer.Elapsed += timer_Elapsed;
                LastError = BASSError.BASS_OK;
            }
            catch (TypeInitializationException)
            {
            }
            catch (Exception )
            {
            }

        }
        #region interopservice import
        [DllImport("bass.dll", CharSet = CharSet.Unicode)]
        private static extern void BASS_SetConfig(uint type, uint key);
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Frees the stream, each plugin and BASS itself, then disposes the timer. Exceptions are
        /// swallowed, and one thrown part-way skips the remaining steps.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Bass.BASS_StreamFree(_stream);
                Bass.BASS_PluginFree(_bassPlugInFLAC);
                Bass.BASS_PluginFree(_bassPlugInWMA);
                Bass.BASS_PluginFree(_bassPlugInCD);
                Bass.BASS_PluginFree(_bassPlugInAAC);                
                Bass.BASS_Free();
                if (timer != null)
                {
                    timer.Dispose();
                }
            }
            catch
            {
            }
            
        }

        #endregion

        /// <summary>
        /// Example: 30 s into a 120 s track reports 0.25.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (ce != null)
            {
                ce(GetPosition());
            }
        }

        #region MP3HD Callback
        /// <summary>
        /// BASS calls this when the user-file stream is freed. It closes the native MP3HD decoder,
        /// unless no decoder handle is open.
        /// </summary>
        private void MP3HDUserClose(IntPtr user)
        {   
            // close_mp3HD의 호출부
            if (_mp3HDDecoder.MP3HD_DECODER_HANDLE == IntPtr.Zero)
            {
                return;
            }

            close_mp3HD(_mp3HDDecoder);
        }
        /// <summary>
        /// Gives BASS the stream size as the byte count Open stored in _mp3HDLength, or 0 when no
        /// decoder handle is open.
        /// </summary>
        private long MP3HDUserLength(IntPtr user)
        {
            if (_mp3HDDecoder.MP3HD_DECODER_HANDLE == IntPtr.Zero)
            {
                return 0;
            }

            return _mp3HDLength;
        }        
        /// <summary>
        /// Fills BASS's buffer with at most length bytes and returns how many bytes were written.
        /// The first call after opening, or after a seek to 0, returns the WAV header the decoder
        /// builds; later calls decode samples. Any exception returns 0.
        /// </summary>
        private int MP3HDUserRead(IntPtr buffer, int length, IntPtr user)
        {
            if (_mp3HDDecoder.MP3HD_DECODER_HANDLE == IntPtr.Zero)
            {
                return 0;
            }

            try
            {
                uint delivered = 0;
                int BYTES_PER_SAMPLE = 4;
                byte[] bytes = new byte[length];
                if (_mp3HDCurrentOffset == 0) // WAV header read가 먼저, 데이터 읽기는 나중에..
                {
                    // The header comes back in 32-bit ints, so the request is split into 4-byte
                    // units. delivered is a byte count here, so delivered / 4 ints are copied, all
                    // four bytes of each.
                    int samples = length / BYTES_PER_SAMPLE;
                    int[] samplesBuffer = new int[samples];
                    if (getWavHeader(samplesBuffer, out delivered, this._mp3HDDecoder) != 0)
                    {
                        return 0;
                    }

                    for (int i = 0; i < (long)delivered / BYTES_PER_SAMPLE; i++)
                    {
                        byte[] bytesSample = BitConverter.GetBytes(samplesBuffer[i]);
                        for (int j = 0; j < BYTES_PER_SAMPLE; j++)
                        {
                            bytes[i * BYTES_PER_SAMPLE + j] = bytesSample[j];
                        }
                    }
                    length = (int)delivered;
                }
                else
                {
                    // Each decoded sample sits in an int, but only bitDepth / 8 bytes per sample
                    // are sent. On a little-endian machine BitConverter puts the low-order bytes
                    // first, so those are the bytes kept.
                    BYTES_PER_SAMPLE = ((int)getBitDepth(this._mp3HDDecoder) / 8);

                    // Example: length 4096 at 24-bit depth gives 3 bytes per sample and 4096 / 3 =
                    // 1365 samples requested. If all 1365 are delivered, 1365 * 3 = 4095 bytes are
                    // written.
                    int samples = length / BYTES_PER_SAMPLE;
                    int[] samplesBuffer = new int[samples];
                    // Here delivered counts samples, not bytes, hence the multiplication when the
                    // length is worked out below.
                    decode_mp3HD(samplesBuffer, (uint)samples, out delivered, this._mp3HDDecoder);
                    for (int i = 0; i < (int)delivered; ++i)
                    {
                        byte[] bytesSample = BitConverter.GetBytes(samplesBuffer[i]);
                        for (int j = 0; j < BYTES_PER_SAMPLE; ++j)
                        {
                            bytes[i * BYTES_PER_SAMPLE + j] = bytesSample[j];
                        }
                    }
                    length = (int)((long)delivered * BYTES_PER_SAMPLE);
                }

                // Any nonzero value selects the decode branch, so this counter only has to leave 0
                // after the first read.
                _mp3HDCurrentOffset++;
                // Only the bytes produced are copied, which can be fewer than BASS asked for.
                Marshal.Copy(bytes, 0, buffer, length);
                return length;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Converts a BASS byte offset to a decoder sample index per channel. For example, offset
        /// 48000 with 24-bit depth (3 bytes) and 2 channels gives 48000/3=16000, then /2=8000.
        /// Storing the offset also means a seek to 0 makes the next read
        /// return the header again.
        /// </summary>
        private bool MP3HDUserSeek(long offset, IntPtr user)
        {
        	
            if (_mp3HDDecoder.MP3HD_DECODER_HANDLE == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                uint dst = (uint)((offset / (getBitDepth(this._mp3HDDecoder) / 8)) /
                    getNumChannels(this._mp3HDDecoder));
                seek_to_sample_mp3HD(dst, _mp3HDDecoder);
                this._mp3HDCurrentOffset = offset;
                return true;
            }
            catch
            {
            }

            return false;
        }
        #endregion

        #region Mark Any Callback
        private void MarkAnyUserClose(IntPtr user)
        {

        }
        private long MarkAnyUserLength(IntPtr user)
        {
            return 0;
        }
        private int MarkAnyUserRead(IntPtr buffer, int length, IntPtr user)
        {
            return 0;
        }
        private bool MarkAnyUserSeek(long offset, IntPtr user)
        {
            return true;
        }
        #endregion

        #region Audio Decoder Callback
        private void AudioDecoderUserClose(IntPtr user)
        {

        }
        private long AudioDecoderUserLength(IntPtr user)
        {
            return 0;
        }
        private int AudioDecoderUserRead(IntPtr buffer, int length, IntPtr user)
        {
            return 0;
        }
        private bool AudioDecoderUserSeek(long offset, IntPtr user)
        {
            return true;
        }
        #endregion

        #region define
        /// <summary>
        /// Open returns one of these as an int. MarkAny, AudioDecoder and MP3HD make SetSource use
        /// the matching BASS_FILEPROCS, while Other lets BASS open the file from its path.
        /// </summary>
        public enum _enumMediaType
        {
            AudioDecoder,
            MarkAny,
            MP3HD,
            Other,
        }
        /// <summary>
        /// Stored as an int in _playState. Stop uses it to skip a redundant stop, and
        /// GetCurrentPosition returns 0 while it is Stop.
        /// </summary>
        public enum _enumPlayState
        {
            Play,
            Pause,
            Stop,
        }

        // Handler and Thread
        public delegate void EndPositionHandler();        
        private DSPPROC _DNSe30Proc;
        /// <summary>
        /// The sync and file-proc delegates stay in fields because BASS holds only native pointers
        /// to them. If they were garbage-collected while a stream is alive, BASS would call into
        /// freed thunks.
        /// </summary>
        private SYNCPROC _sync;
        
        private BASS_FILEPROCS _fileProcAudioDecoder;
        private BASS_FILEPROCS _fileProcMarkAny;
        private BASS_FILEPROCS _fileProcMP3HDDecoder;

        private DNSe30Effecter _DNSe30Effecter;

        // MP3HD
        private MP3HD_Handle _mp3HDDecoder;
        /// <summary>
        /// Byte size of the decoded MP3HD stream, set in Open and reported to BASS by
        /// MP3HDUserLength.
        /// </summary>
        private long _mp3HDLength;
        /// <summary>
        /// While this is 0, the next MP3HDUserRead returns the WAV header. Each read increments it,
        /// and MP3HDUserSeek overwrites it with the byte offset.
        /// </summary>
        private long _mp3HDCurrentOffset;
        #endregion

        #region MP3HD_Decoder
        /// <summary>
        /// Sequential layout keeps the fields in the native handle's order. The struct is passed by
        /// value to each decoder call, so only open_mp3HD, through its out parameter, changes the
        /// copy held here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MP3HD_Handle
        {
            public IntPtr MP3HD_DECODER_HANDLE;
            public string fileName;
            public IntPtr fileStream;
            public IntPtr in_buffer;
            public uint in_buffer_fill;
            public IntPtr out_buffer;
            public uint out_buffer_fill;
        };
        /// <summary>
        /// Ansi marshalling passes the file name as a narrow string. Open treats a 0 return from
        /// this call as success, and MP3HDUserRead does the same for getWavHeader.
        /// </summary>
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Ansi)]
        private static extern uint open_mp3HD(out MP3HD_Handle handle, string fileName);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint close_mp3HD(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint decode_mp3HD(int[] buffer, uint buffer_size, out uint delivered, MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint get_position_mp3HD(out uint position, MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint seek_to_percent_mp3HD(uint position, MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint seek_to_sample_mp3HD(uint position, MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getNumChannels(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getSampleRate(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getFrameLength(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getIsMP3HD(MP3HD_Handle handle);        
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern string error_message_mp3HD(uint code);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getDecodeSamplesPerChannel(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getTotalBitrate(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern ushort getBitDepth(MP3HD_Handle handle);
        [DllImport("MP3HDDecoder.dll", CharSet = CharSet.Unicode)]
        private static extern uint getWavHeader(int[] buffer, out uint size, MP3HD_Handle handle);
        #endregion

        /// <summary>
        /// Holds the BASS error from the last failed SetSource; the constructor sets it to BASS_OK.
        /// </summary>
        public BASSError LastError { get; set; }        
        public int _playState = (int)_enumPlayState.Stop;
        private readonly int _frequancy = 44100;
        private const int BITS_PER_SAMPLE = 32;
        /// <summary>
        /// 4 bytes. The local BYTES_PER_SAMPLE in MP3HDUserRead hides this constant.
        /// </summary>
        private const int BYTES_PER_SAMPLE = BITS_PER_SAMPLE / 8;
        private const int TIMER_INTERVAL = 500;

        /// <summary>
        /// Plugin handles from BASS_PluginLoad. They are 0 until loaded, and stay 0 if loading
        /// fails.
        /// </summary>
        private int _bassPlugInFLAC = 0;
        private int _bassPlugInWMA = 0;
        private int _bassPlugInCD = 0;
        private int _bassPlugInAAC = 0;
        
        /// <summary>
        /// Current BASS stream handle, 0 when none has been created or the last creation failed;
        /// every control method acts on it.
        /// </summary>
        private int _stream;
        private string _strFilePath;

#region Bass Initialize

        /// <summary>
        /// Builds the delegates, then initialises the default output device (-1) at 44100 Hz, with
        /// no window. Plugins are loaded only if that succeeds. The int returned is
        /// BASS_ErrorGetCode, which reflects the last BASS call made. On success that call comes
        /// after the plugin loads and config, not BASS_Init itself.
        /// </summary>
        public int InitializeBass()
        {
            _playState = (int)_enumPlayState.Stop;

            // BASS 초기화
            _sync = new SYNCPROC(EndPosition);
            _DNSe30Proc = new DSPPROC(DNSe30Effect);

            _fileProcMarkAny = new BASS_FILEPROCS(MarkAnyUserClose,
                                      MarkAnyUserLength,
                                      MarkAnyUserRead,
                                      MarkAnyUserSeek);
            _fileProcAudioDecoder = new BASS_FILEPROCS(AudioDecoderUserClose,
                                            AudioDecoderUserLength,
                                            AudioDecoderUserRead,
                                            AudioDecoderUserSeek);
            _fileProcMP3HDDecoder = new BASS_FILEPROCS(MP3HDUserClose,
                                            MP3HDUserLength,
                                            MP3HDUserRead,
                                            MP3HDUserSeek);

            bool bResult = Un4seen.Bass.Bass.BASS_Init(-1, _frequancy, 0, IntPtr.Zero, Guid.Empty);
            if (bResult)
            {
                _bassPlugInFLAC = Un4seen.Bass.Bass.BASS_PluginLoad("bassflac.dll");
                _bassPlugInWMA = Un4seen.Bass.Bass.BASS_PluginLoad("basswma.dll");
                _bassPlugInCD = Un4seen.Bass.Bass.BASS_PluginLoad("basscd.dll");
                _bassPlugInAAC = Un4seen.Bass.Bass.BASS_PluginLoad("bass_aac.dll");
                BASS_SetConfig(0x10110, 2316070429u);
                return (int)Un4seen.Bass.Bass.BASS_ErrorGetCode();
            }

            return (int)Un4seen.Bass.Bass.BASS_ErrorGetCode();
        }

        /// <summary>
        /// Matches the DSPPROC signature so it can be wrapped in _DNSe30Proc; it hands the buffer
        /// and its byte length to TransForm.
        /// </summary>
        private void DNSe30Effect(int handle, int channel, IntPtr buffer, int length, IntPtr user)
        {
            _DNSe30Effecter.TransForm(buffer, length);
        }

#endregion

#region Control

        /// <summary>
        /// _playState becomes Play even if BASS_ChannelPlay fails. Passing restart false resumes
        /// from the current position instead of the start.
        /// </summary>
        public bool Play()
        {
            _playState = (int)_enumPlayState.Play;

            bool bResult = Un4seen.Bass.Bass.BASS_ChannelPlay(_stream, false);

            if (bResult == true)
            {
                timer.Start();
            }

            return bResult;
        }

        public bool Pause()
        {
            _playState = (int)_enumPlayState.Pause;

            bool bResult = Un4seen.Bass.Bass.BASS_ChannelPause(_stream);

            if (bResult == true)
            {
                timer.Stop();
            }
            return bResult;            
        }

        /// <summary>
        /// Returns true without calling BASS when already stopped. Otherwise it marks Stop before
        /// the BASS call, so a failed stop still leaves the state as Stop.
        /// </summary>
        public bool Stop()
        {
            if (_playState == (int)_enumPlayState.Stop)
            {
                return true;
            }

            _playState = (int)_enumPlayState.Stop;

            bool bResult = Un4seen.Bass.Bass.BASS_ChannelStop(_stream);

            if (bResult == true)
            {
                timer.Stop();
            }
            return bResult;            
        }

        /// <summary>
        /// Stops first if needed, then frees the stream. With _stream at 0 it succeeds without
        /// calling BASS.
        /// </summary>
        public bool Eject()
        {
            if (_playState != (int)_enumPlayState.Stop)
            {
                Stop();
            }

            if (_stream == 0)
            {
                return true;
            }

            bool bResult = Un4seen.Bass.Bass.BASS_StreamFree(_stream);
            return bResult;
        }
#endregion

#region Sound Control

        public bool SetPositionByRate(double position)
        {
            long nTotalLength = Un4seen.Bass.Bass.BASS_ChannelGetLength(_stream);
            bool bResult = true;
            // A value of 0 rewinds to byte 0. Exactly 1.0 does not seek; it raises
            // EndPositionEvent directly, as if playback had ended.
            if (position == 0)
            {
                bResult = Un4seen.Bass.Bass.BASS_ChannelSetPosition(_stream, 0);                
            }
            else if (position == 1.0)
            {
                bResult = true;
                if (cd != null)
                {
                    cd();
                }
            }
                
            else
            {
                // Other fractions seek to that share of the byte length, with the cast truncating.
                // Example: 0.25 of 1,000,000 bytes gives byte 250000.
                bResult = Un4seen.Bass.Bass.BASS_ChannelSetPosition(_stream, (long)(nTotalLength * position));
            }

            return bResult;
        }
        
        /// <summary>
        /// second is clamped to the range 0 to duration - 1, using the whole seconds of
        /// GetDuration. Example: a 180.7 s track gives 180, so requests of 180 or 200 both seek to
        /// 179. Returns false up front when BASS reports no length.
        /// </summary>
        public bool SetPositionByTime(long second)
        {
            long nTotalLength = Un4seen.Bass.Bass.BASS_ChannelGetLength(_stream);

            if (nTotalLength < 0)
            {
                return false;
            }

            second = second <= 0 ? 0 : second;
            second = second >= (long)GetDuration() ? (long)GetDuration() - 1 : second;

            // This double overload of BASS_ChannelSetPosition takes seconds, not bytes.
            bool bResult = Un4seen.Bass.Bass.BASS_ChannelSetPosition(_stream, (double)second);
            return bResult;
        }

        /// <summary>
        /// Elapsed fraction from 0 to 1, worked out in seconds. Returns 0 when the total is not
        /// positive, which covers a missing stream or a BASS length error.
        /// </summary>
        public double GetPosition()
        {
            long nPostion = Un4seen.Bass.Bass.BASS_ChannelGetPosition(_stream);
            long nLength = Un4seen.Bass.Bass.BASS_ChannelGetLength(_stream);
            double total = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(_stream, nLength); // the total time length
            if (total <= 0)
            {
                return 0.0f;
            }
            double current = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(_stream, nPostion); // the elapsed time length
            return current / total;
        }

        /// <summary>
        /// Elapsed seconds, or 0 while the state is Stop even if BASS still has a position.
        /// </summary>
        public double GetCurrentPosition()
        {
            if (_playState == (int)_enumPlayState.Stop)
                return 0;

            long nPosition = Un4seen.Bass.Bass.BASS_ChannelGetPosition(_stream);

            return Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(_stream, nPosition);
        }


        /// <summary>
        /// volume goes straight to BASS_ATTRIB_VOL, where 0 is silent and 1 is full volume. Fails
        /// when no stream exists.
        /// </summary>
        public bool SetVolume(double volume)
        {
            if (_stream == 0)
                return false;

            bool bResult = Un4seen.Bass.Bass.BASS_ChannelSetAttribute(_stream, BASSAttribute.BASS_ATTRIB_VOL, (float)volume);
            return bResult;
        }

#endregion

#region SetSource

        /// <summary>
        /// Classifies a path by its lower-cased extension and returns an _enumMediaType as int; a
        /// path with no extension ends up as Other. Only .mp3 does extra work. It opens the MP3HD
        /// decoder, records the length and resets the offset for the read callbacks, and keeps the
        /// handle only when getIsMP3HD returns 1.
        /// </summary>
        private int Open(string filePath)
        {
            int nResult;
            string szExtension = Path.GetExtension(filePath).ToLower();

            if (szExtension.Equals(".aac") || szExtension.Equals(".m4a") || szExtension.Equals(".amr") || szExtension.Equals(".qcp") || szExtension.Equals(".3ga"))
            {
                nResult = (int)_enumMediaType.AudioDecoder;
            }
            else if (szExtension.Equals(".mmf") || szExtension.Equals(".ma2") || szExtension.Equals(".ma3") || szExtension.Equals(".ma5"))
            {
                nResult = (int)_enumMediaType.Other;
            }
            else if (szExtension.Equals(".mp3"))
            {
                uint bIsMP3HD = 0;
                uint ret = open_mp3HD(out _mp3HDDecoder, filePath);
                if (ret == 0)
                {
                    bIsMP3HD = getIsMP3HD(_mp3HDDecoder);
                    getBitDepth(_mp3HDDecoder);                    
                    getNumChannels(_mp3HDDecoder);                    
                    getFrameLength(_mp3HDDecoder);
                    getSampleRate(_mp3HDDecoder);
                    // Byte length = (bit depth / 8) * channels * frame length. Example: 24-bit
                    // stereo with frame length 100000 gives 3 * 2 * 100000 = 600000 bytes.
                    _mp3HDLength = getBitDepth(_mp3HDDecoder) / 8 * getNumChannels(_mp3HDDecoder) * getFrameLength(_mp3HDDecoder);
                    _mp3HDCurrentOffset = 0;
                }

                // bIsMP3HD stays 0 when open_mp3HD fails, so such files also fall back to Other
                // and to BASS's own MP3 decoding.
                if (bIsMP3HD == 1)
                {
                    nResult = (int)_enumMediaType.MP3HD;
                }
                else
                {
                    nResult = (int)_enumMediaType.Other;
                    if (Path.GetExtension(filePath).ToLower().Equals(".mp3"))
                    {
                        close_mp3HD(_mp3HDDecoder);
                    }
                }
            }
            else
            {
                // wav, flac, wma, ogg
                nResult = (int)_enumMediaType.Other;
            }

            return nResult;
        }

        /// <summary>
        /// The previous stream is freed whenever one has been created. On failure, LastError
        /// holds the BASS error and false is returned.
        /// </summary>
        public bool SetSource(string strFilePath)
        {
            _strFilePath = strFilePath;
            if (_stream != 0)
            {
                Un4seen.Bass.Bass.BASS_StreamFree(_stream);
            }

            // Open must run before the stream is created. For MP3HD it fills the decoder handle,
            // length and offset that the file callbacks read.
            int openResult = Open(strFilePath);

            if (openResult == (int)_enumMediaType.MarkAny)
            {
                _stream = Bass.BASS_StreamCreateFileUser(BASSStreamSystem.STREAMFILE_NOBUFFER,
                  BASSFlag.BASS_DEFAULT, _fileProcMarkAny, IntPtr.Zero);
            }
            else if (openResult == (int)_enumMediaType.AudioDecoder)
            {
                _stream = Bass.BASS_StreamCreateFileUser(BASSStreamSystem.STREAMFILE_NOBUFFER,
                    BASSFlag.BASS_DEFAULT, _fileProcAudioDecoder, IntPtr.Zero);
            }
            else if (openResult == (int)_enumMediaType.MP3HD)
            {
                BASS_INFO bInfo = Bass.BASS_GetInfo();

                // STREAMFILE_NOBUFFER makes BASS call the read and seek procs directly as it needs
                // data, without buffering the file itself.
                _stream = Bass.BASS_StreamCreateFileUser(BASSStreamSystem.STREAMFILE_NOBUFFER,
					BASSFlag.BASS_DEFAULT, _fileProcMP3HDDecoder, IntPtr.Zero);
            }
            else
            {
                // Other files, including .mp3 files that are not MP3HD, are opened by BASS from
                // the path with its built-in decoders and the loaded plugins.
                _stream = Bass.BASS_StreamCreateFile(strFilePath, 0, 0, BASSFlag.BASS_DEFAULT);  //Stream handle
            }
            
            if (_stream == 0)
            {
                LastError = Un4seen.Bass.Bass.BASS_ErrorGetCode();
                return false;
            }
            
            // BASS_SYNC_END with MIXTIME calls EndPosition as soon as the mixer reaches the end,
            // on a BASS thread, rather than when the end is heard. One sync is set per stream.
            Bass.BASS_ChannelSetSync(_stream, 
                BASSSync.BASS_SYNC_END | BASSSync.BASS_SYNC_MIXTIME,
                0, 
                _sync, 
                IntPtr.Zero);

            return true;
        }
#endregion
        /// <summary>
        /// Track length in seconds, or 0 when BASS reports no positive length; SetPositionByTime
        /// clamps against it.
        /// </summary>
        public double GetDuration()
        {
            double duration = 0;
            long len = 0;

            len = Un4seen.Bass.Bass.BASS_ChannelGetLength(_stream);
            if (len <= 0)
                return duration;

            duration = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(_stream, len);

            return duration;
        }

        /// <summary>
        /// SYNCPROC target registered in SetSource; forwards the end of the stream to
        /// EndPositionEvent subscribers.
        /// </summary>
        private void EndPosition(int handle, int channel, int data, IntPtr user)
        {
        	if (cd != null)
        	{
        		cd();
        	}
        	
        }

    }
}
