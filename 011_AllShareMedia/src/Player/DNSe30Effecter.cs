/*
 * Wraps a native DNSe audio library through P/Invoke and keeps two arrays that drive it: seven EQ
 * band gains and seven on/off flags, one flag per effect. DNSe_Init passes the sample rate to each
 * effect module, loads fixed defaults and switches every effect off. DNSe_Preset_SetParameters
 * rebuilds the flag array for a preset number, reloads the settings of the modules that preset
 * uses, and sends all the flags to the library in one call. TransForm passes an interleaved buffer
 * by pointer to the library's combined processing function.
 */
using System;
using Un4seen.Bass;
using System.Runtime.InteropServices;

namespace AllShare.Media.Player
{
    class DNSe30Effecter
    {
        /// <summary>
        /// Seven EQ band gains passed to DNSe_EQ_GetCoeff. A value of 12 in every band is the
        /// starting setting that DNSe_Init uses. Presets overwrite the array in place, so it keeps
        /// the last EQ preset's gains across calls.
        /// </summary>
        int[] _eqGain = new int[] { 12, 12, 12, 12, 12, 12, 12 };
        /// <summary>
        /// One on/off flag per effect, indexed by the _enumDNSeType values: 0 clarity, 1 EQ, 2
        /// headphone 3D, 3 speaker 3D, 4 bass, 5 reverb, 6 upscale. The whole array goes through
        /// DNSe_SetAlg, so a change to it takes effect only at that call.
        /// </summary>
        int[] _alg = new int[7];

        // effect type
        public enum _enumDNSeType : int
        {
            CLARITY = 0,
            EQ = 1,
            HP_3D = 2,
            SPK_3D = 3,
            BASS = 4,
            REVERB = 5,
            AUPSCALE = 6
        }

        public enum _enumDNSeStereo
        {
            MONO = 0,
            STEREO = 1
        }

        // sound effect
        public enum _enumDNSePreset
        {
            MODE_NORMAL = 0,
            MODE_STUDIO = 1,
            MODE_ROCK = 2,
            MODE_CLASSICAL = 3,
            MODE_JAZZ = 4,
            MODE_BALLAD = 5,
            MODE_CLUB = 6,
            MODE_RNB = 7,
            MODE_DANCE = 8,
            MODE_CAFE = 9,
            MODE_CONCERT = 10,
            MODE_CHURCH = 11
        }

        // Dll Load.
        [DllImport("DNSe.dll", EntryPoint = "DNSe_AudioUpscale_Init")]
        public static extern void DNSe_AudioUpscale_Init(int SamplingRate, int NumOfCh);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_AudioUpscale_Process")]
        public static extern void DNSe_AudioUpscale_Process(Byte[] left, Byte[] right, int size);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_AudioUpscale_SetMode")]
        public static extern int DNSe_AudioUpscale_SetMode(int PSR_level, int PSR_cutoff);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_3D_SetParam")]
        public static extern void DNSe_3D_SetParam(int eff, int rev, int hrdel);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_3D_SetFs")]
        public static extern void DNSe_3D_SetFs(int Fs);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_3D_Process")]
        public static extern void DNSe_3D_Process(Byte[] left, Byte[] right, int n);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Bass_Init")]
        public static extern void DNSe_Bass_Init();

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Bass_SetFs")]
        public static extern void DNSe_Bass_SetFs(int Fs);


        [DllImport("DNSe.dll", EntryPoint = "DNSe_Bass_SetFc")]
        public static extern void DNSe_Bass_SetFc(int Fc);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Bass_SetEffect")]
        public static extern void DNSe_Bass_SetEffect(int Effect);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Bass_Process")]
        public static extern void DNSe_Bass_Process(Byte[] left, Byte[] right, int n);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Clarity_SetEffect")]
        public static extern void DNSe_Clarity_SetEffect(int lev);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Clarity_SetFs")]
        public static extern void DNSe_Clarity_SetFs(int Fs);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Clarity_Process")]
        public static extern void DNSe_Clarity_Process(Byte[] in_left, Byte[] in_right, Int32 blocklength);

        [DllImport("DNSe.dll", EntryPoint = "FastXdBReducer")]
        public static extern void FastXdBReducer(Byte[] inout, Int32 db, Int32 n);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_EQ_ClearBuff")]
        public static extern void DNSe_EQ_ClearBuff();

        [DllImport("DNSe.dll", EntryPoint = "DNSe_EQ_GetCoeff")]
        public static extern void DNSe_EQ_GetCoeff(Int32[] Gain, Int32 Fs);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_EQ_Process")]
        public static extern void DNSe_EQ_Process(Byte[] x, Byte[] y, Int32 len);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_InitReverb")]
        public static extern void DNSe_InitReverb(Int32 fs);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_DoReverb")]
        public static extern void DNSe_DoReverb(Byte[] x, Byte[] y, Int32 n);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_SetLevel")]
        public static extern void DNSe_SetLevel(int level);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_SetRoomSize")]
        public static extern void DNSe_SetRoomSize(int preset);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Spk3D_Init")]
        public static extern void DNSe_Spk3D_Init();

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Spk3D_SetEffect")]
        public static extern void DNSe_Spk3D_SetEffect(Int32 paramind);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_Spk3D_Process")]
        public static extern void DNSe_Spk3D_Process(Byte[] left, Byte[] right, Int32 n);

        /// <summary>
        /// The only processing function this class calls. It gets the audio buffer as a raw
        /// pointer, with a separate count, through TransForm.
        /// </summary>
        [DllImport("DNSe.dll", EntryPoint = "DNSe_Process_Interleaved")]
        public static extern void DNSe_Process_Interleaved(IntPtr pbuf, Int32 db, Int32 n);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_SetAlg")]
        public static extern void DNSe_SetAlg(Int32[] flag);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_GetAlg")]
        public static extern void DNSe_GetAlg(IntPtr flag);

        [DllImport("DNSe.dll", EntryPoint = "DNSe_SetInputMode")]
        public static extern void DNSe_SetInputMode(int flag);

        /// <summary>
        /// Sets sample rate fs on each module in turn and loads fixed defaults: clarity level 10,
        /// flat EQ gains of 12, and fixed 3D, speaker 3D, bass and reverb settings. The upscale
        /// module is set up for two channels. It ends with every flag off, so no effect applies
        /// until a preset is chosen.
        /// </summary>
        public void DNSe_Init(int fs)
        {
            DNSe_AudioUpscale_Init(fs, 2);

            DNSe_Clarity_SetFs(fs);
            DNSe_Clarity_SetEffect(10);

            DNSe_EQ_ClearBuff();
            // Computes EQ coefficients from the current _eqGain values, which are all 12 until a
            // preset changes them.
            DNSe_EQ_GetCoeff(_eqGain, fs);


            DNSe_3D_SetFs(fs);
            DNSe_3D_SetParam(9, 9, 16);

            DNSe_Spk3D_Init();
            DNSe_Spk3D_SetEffect(4);

            DNSe_Bass_Init();
            DNSe_Bass_SetFs(fs);
            DNSe_Bass_SetFc(15);
            DNSe_Bass_SetEffect(12);

            DNSe_InitReverb(fs);
            DNSe_SetRoomSize(10);
            DNSe_SetLevel(10);

            // Every effect starts disabled; the module settings loaded above stay in the library
            // for when a preset switches them on.
            DNSe_Alg_Off();

            DNSe_SetInputMode(1);
        }

        /// <summary>
        /// Zeroes all seven flags and sends the array at once, so the library has no effect enabled
        /// before a new combination is set.
        /// </summary>
        private void DNSe_Alg_Off()
        {
            _alg[0] = 0;
            _alg[1] = 0;
            _alg[2] = 0;
            _alg[3] = 0;
            _alg[4] = 0;
            _alg[5] = 0;
            _alg[6] = 0;
            DNSe_SetAlg(_alg);
        }

        /// <summary>
        /// Passes a fixed 6 as the second argument and half of pSize as the count; for example,
        /// pSize 4096 gives 2048.
        /// </summary>
        public void TransForm(IntPtr pBuf, int pSize)
        {
            DNSe_Process_Interleaved(pBuf, 6, pSize / 2);
        }

        /// <summary>
        /// Starts from all effects off, sets the clarity and upscale flags from the two booleans,
        /// then adds the preset's effects by mode. The flags reach the library only at the final
        /// DNSe_SetAlg. Modes 1 to 8 load EQ gains at fs plus 3D and bass settings, modes 9 to 11
        /// load a reverb room size and level, and mode 0 or any other number adds nothing. The mode
        /// numbers follow _enumDNSePreset.
        /// </summary>
        public void DNSe_Preset_SetParameters(int mode, bool isClarity, bool isUpscale, int fs)
        {
            DNSe_Alg_Off();

            if (isClarity == true)
            {
                _alg[0] = 1;
                // The clarity level is reloaded to 10 each time clarity is enabled.
                DNSe_Clarity_SetEffect(10);
            }
            else
            {
                _alg[0] = 0;
            }

            // upscale ON/OFF
            if (isUpscale == true)
            {
                _alg[6] = 1;
            }
            else
            {
                _alg[6] = 0;
            }

            // EQ is enabled in every mode from 1 to 8. The 3D and bass flags are on only in modes
            // 1 to 4 and 8.
            switch (mode)
            {
                case 1:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 12;
                    _eqGain[1] = 14;
                    _eqGain[2] = 12;
                    _eqGain[3] = 14;
                    _eqGain[4] = 12;
                    _eqGain[5] = 12;
                    _eqGain[6] = 14;
                    // Coefficients are computed from the whole gain array and fs, so each EQ mode
                    // fills all seven gains before this call.
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 1;
                    // 3D
                    DNSe_3D_SetParam(6, 1, 16);
                    _alg[4] = 1;
                    // BASS
                    DNSe_Bass_SetFc(0);
                    DNSe_Bass_SetEffect(4);
                    break;
                case 2:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 15;
                    _eqGain[1] = 14;
                    _eqGain[2] = 7;
                    _eqGain[3] = 5;
                    _eqGain[4] = 15;
                    _eqGain[5] = 17;
                    _eqGain[6] = 15;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 1;
                    // 3D
                    DNSe_3D_SetParam(6, 1, 16);
                    _alg[4] = 1;
                    // BASS
                    DNSe_Bass_SetFc(2);
                    DNSe_Bass_SetEffect(8);
                    break;
                case 3:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 11;
                    _eqGain[1] = 11;
                    _eqGain[2] = 11;
                    _eqGain[3] = 13;
                    _eqGain[4] = 15;
                    _eqGain[5] = 15;
                    _eqGain[6] = 16;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 1;
                    // 3D
                    DNSe_3D_SetParam(8, 1, 16);
                    _alg[4] = 1;
                    // BASS
                    DNSe_Bass_SetFc(0);
                    DNSe_Bass_SetEffect(4);
                    break;
                case 4:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 12;
                    _eqGain[1] = 10;
                    _eqGain[2] = 16;
                    _eqGain[3] = 12;
                    _eqGain[4] = 14;
                    _eqGain[5] = 12;
                    _eqGain[6] = 10;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 1;
                    // 3D
                    DNSe_3D_SetParam(8, 1, 16);
                    _alg[4] = 1;
                    // BASS			
                    DNSe_Bass_SetFc(0);
                    DNSe_Bass_SetEffect(4);
                    break;
                case 5:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 12;
                    _eqGain[1] = 10;
                    _eqGain[2] = 16;
                    _eqGain[3] = 12;
                    _eqGain[4] = 14;
                    _eqGain[5] = 12;
                    _eqGain[6] = 10;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    // In modes 5 to 7 the 3D and bass parameters are still loaded into the
                    // library, but their flags stay off, so they are not applied by this preset.
                    _alg[2] = 0;
                    // 3D
                    DNSe_3D_SetParam(8, 1, 16);
                    _alg[4] = 0;
                    // BASS
                    DNSe_Bass_SetFc(4);
                    DNSe_Bass_SetEffect(10);
                    break;
                case 6:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 19;
                    _eqGain[1] = 17;
                    _eqGain[2] = 9;
                    _eqGain[3] = 7;
                    _eqGain[4] = 15;
                    _eqGain[5] = 19;
                    _eqGain[6] = 18;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 0;
                    // 3D
                    DNSe_3D_SetParam(8, 1, 16);
                    _alg[4] = 0;
                    // BASS		
                    DNSe_Bass_SetFc(4);
                    DNSe_Bass_SetEffect(10);

                    break;
                case 7:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 13;
                    _eqGain[1] = 19;
                    _eqGain[2] = 15;
                    _eqGain[3] = 13;
                    _eqGain[4] = 13;
                    _eqGain[5] = 15;
                    _eqGain[6] = 11;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 0;
                    // 3D
                    DNSe_3D_SetParam(8, 1, 16);
                    _alg[4] = 0;
                    // BASS			
                    DNSe_Bass_SetFc(4);
                    DNSe_Bass_SetEffect(10);

                    break;
                case 8:
                    _alg[1] = 1;
                    // EQ
                    _eqGain[0] = 13;
                    _eqGain[1] = 16;
                    _eqGain[2] = 7;
                    _eqGain[3] = 5;
                    _eqGain[4] = 14;
                    _eqGain[5] = 13;
                    _eqGain[6] = 9;
                    DNSe_EQ_GetCoeff(_eqGain, fs);
                    _alg[2] = 1;
                    // 3D
                    DNSe_3D_SetParam(8, 2, 16);
                    _alg[4] = 1;
                    // BASS		
                    DNSe_Bass_SetFc(0);
                    DNSe_Bass_SetEffect(10);

                    break;
                // The reverb presets leave EQ, 3D and bass off, and _eqGain keeps the gains from
                // the last EQ mode.
                case 9:
                    _alg[5] = 1;
                    DNSe_SetRoomSize(1);
                    DNSe_SetLevel(7);
                    break;
                case 10:
                    _alg[5] = 1;
                    DNSe_SetRoomSize(5);
                    DNSe_SetLevel(7);
                    break;
                case 11:
                    _alg[5] = 1;
                    DNSe_SetRoomSize(10);
                    DNSe_SetLevel(9);
                    break;
                case 0:
                    break;
            }
            // Applies the complete flag set, replacing the all-zero set sent by DNSe_Alg_Off at
            // the start.
            DNSe_SetAlg(_alg);
        }
    }
}
