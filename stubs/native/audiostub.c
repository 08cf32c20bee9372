/* Stand-in for the native audio DLLs behind AllShareMedia's BassManager: bass.dll (BASS_SetConfig),
   DNSe.dll (the sound-effect engine: it keeps the effect flags it is given and leaves the samples as
   they are) and MP3HDDecoder.dll (no MP3HD decoder here: open_mp3HD reports every file as not
   opened, so BASS plays it as a plain MP3). Built by build.sh, mapped by stubs/dllmap.config. */
#include <stdint.h>
#include <string.h>

void BASS_SetConfig(uint32_t option, uint32_t value) { }

static int32_t dnse_alg[7];
void DNSe_SetAlg(const int32_t *flags) { memcpy(dnse_alg, flags, sizeof dnse_alg); }
void DNSe_GetAlg(int32_t *flags) { memcpy(flags, dnse_alg, sizeof dnse_alg); }
int DNSe_AudioUpscale_SetMode(int level, int cutoff) { return 0; }
void DNSe_AudioUpscale_Init(void) { }
void DNSe_AudioUpscale_Process(void) { }
void DNSe_3D_SetParam(void) { }
void DNSe_3D_SetFs(void) { }
void DNSe_3D_Process(void) { }
void DNSe_Bass_Init(void) { }
void DNSe_Bass_SetFs(void) { }
void DNSe_Bass_SetFc(void) { }
void DNSe_Bass_SetEffect(void) { }
void DNSe_Bass_Process(void) { }
void DNSe_Clarity_SetEffect(void) { }
void DNSe_Clarity_SetFs(void) { }
void DNSe_Clarity_Process(void) { }
void FastXdBReducer(void) { }
void DNSe_EQ_ClearBuff(void) { }
void DNSe_EQ_GetCoeff(void) { }
void DNSe_EQ_Process(void) { }
void DNSe_InitReverb(void) { }
void DNSe_DoReverb(void) { }
void DNSe_SetLevel(void) { }
void DNSe_SetRoomSize(void) { }
void DNSe_Spk3D_Init(void) { }
void DNSe_Spk3D_SetEffect(void) { }
void DNSe_Spk3D_Process(void) { }
void DNSe_Process_Interleaved(void) { }
void DNSe_SetInputMode(void) { }

uint32_t open_mp3HD(void *handle, const char *file) { return 1; }
uint32_t close_mp3HD(void) { return 0; }
uint32_t decode_mp3HD(void) { return 1; }
uint32_t get_position_mp3HD(uint32_t *position) { *position = 0; return 1; }
uint32_t seek_to_percent_mp3HD(void) { return 1; }
uint32_t seek_to_sample_mp3HD(void) { return 1; }
uint32_t getNumChannels(void) { return 2; }
uint32_t getSampleRate(void) { return 44100; }
uint32_t getFrameLength(void) { return 0; }
uint32_t getIsMP3HD(void) { return 0; }
uint32_t getDecodeSamplesPerChannel(void) { return 0; }
uint32_t getTotalBitrate(void) { return 0; }
uint16_t getBitDepth(void) { return 16; }
uint32_t getWavHeader(void) { return 1; }
