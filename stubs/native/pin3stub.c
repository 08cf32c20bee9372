/* Stand-in for the native DLNA renderer stack libpin3_dll.dll (006 AllShareDLNADmrStack, DmrAPIWrapper):
   the dmr_* exports the wrapper calls. It keeps the registered callbacks, the transport state and the
   metadata it was told; dmr_stub_fire hands a command to the registered callback the
   way the stack does when a controller sends an action, and dmr_stub_tstate reads the reported state.
   Built by build.sh, mapped by stubs/dllmap.config. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t (*dmr_callback)(void *param);

enum { D_CB_END = 45 };
static dmr_callback callbacks[D_CB_END];
static int tstate = -1;
static char current_meta[1024];
static const uint16_t udn[] = { 'u','u','i','d',':','0','0','0','0','0','0','0','0','-','0','0','0','0','-',
    '0','0','0','0','-','0','0','0','0','-','0','0','0','0','0','0','0','0','0','0','0','1', 0 };

static char *dup_str(const char *s) { char *r = malloc(strlen(s) + 1); strcpy(r, s); return r; }

int dmr_init(void *rs, const char *proto, const uint16_t *model, const uint16_t *number, const uint16_t *u,
             const uint16_t *device) { tstate = 6; return 0; }
int dmr_init_log(const char *file) { return 0; }
int dmr_terminate(void) { memset(callbacks, 0, sizeof callbacks); return 0; }
int dmr_set_protocol(const char *proto) { return 0; }
int dmr_start(void) { return 0; }
int dmr_stop(void) { return 0; }

int dmr_register_callback(int type, dmr_callback func)
{
    if (type < 0 || type >= D_CB_END) return 1001;
    callbacks[type] = func;
    return 0;
}

int dmr_update_rcs_value(void *rp) { return 0; }
int dmr_update_avts_tstate(uint32_t inst, int ts) { tstate = ts; return 0; }
int dmr_update_avts_rstatus(uint32_t inst, int rs) { return 0; }

void dmr_update_avts_mediainfo(uint32_t inst, int32_t pos, int32_t dur, const char *uri, const char *meta, uint32_t track)
{
    strncpy(current_meta, meta ? meta : "", sizeof current_meta - 1);
}

void dmr_update_avts_position(uint32_t inst, int32_t pos) { }
void dmr_change_friendlyname(const uint16_t *name) { }
void dmr_update_dvs_frame(int32_t aw, int32_t ah, int32_t dw, int32_t dh, uint32_t bpp, const uint8_t *data) { }
int dmr_update_dvs_dvstate(uint32_t inst, int ds) { return 0; }
void dmr_update_dvs_pagenumber(uint32_t inst, int32_t cur, int32_t total) { }
void dmr_update_dvs_downloadingprogress(uint32_t inst, int32_t value) { }

/* Mono frees a returned string, so each one is a fresh copy. */
char *dmr_get_ver_str(void) { return dup_str("stand-in"); }
char *dmr_get_build_date(void) { return dup_str(__DATE__); }
char *dmr_get_meta_title(uint32_t inst) { return dup_str(current_meta); }
void dmr_create_device_udn(const uint16_t **out) { *out = udn; }

/* What a controller's action does in the stack: the callback registered for cmd gets the parameter. */
int32_t dmr_stub_fire(int cmd, void *param)
{
    if (cmd < 0 || cmd >= D_CB_END || !callbacks[cmd]) return -1;
    return callbacks[cmd](param);
}

int dmr_stub_tstate(void) { return tstate; }
