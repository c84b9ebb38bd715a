/*
 * Stand-in for the maker's SEAgent.dll, the client side of the IPC with its Windows service,
 * which can't be had. Built with gcc into a shared library named SEAgent.dll and copied beside
 * the tests, where Mono's DllImport("SEAgent.dll") finds it.
 *
 * Its work: se_syn_register records a module number with its callbacks; se_syn_send to a module
 * that registered calls that module's callback in the same process and copies its reply into the
 * response buffer; a send to a module nobody registered fails with a non-zero code.
 */
#include <stdlib.h>
#include <string.h>

typedef void (*se_sync_callback)(const unsigned char *action, const unsigned char *data, unsigned char **response);
typedef void (*se_delete_response)(void *response);

#define SE_MAX_MODULES 64

static struct
{
    int module;
    se_sync_callback callback;
    se_delete_response delete_response;
} g_modules[SE_MAX_MODULES];
static int g_module_count = 0;

/*
 * The client reads the strings it is called back with as a UTF-16 string (Marshal.PtrToStringAuto,
 * wide on Windows) and takes that string's bytes up to the first zero. Mono reads them as UTF-8,
 * so the bytes are handed over as the UTF-8 form of the UTF-16 string they make on Windows.
 */
static unsigned char *as_wide_read(const unsigned char *text)
{
    size_t length = text ? strlen((const char *)text) : 0;
    unsigned char *out = calloc(length / 2 + 1, 4);
    size_t i, o = 0;
    for (i = 0; i < length; i += 2)
    {
        unsigned int unit = text[i] | (i + 1 < length ? text[i + 1] << 8 : 0);
        if (unit >= 0xD800 && unit < 0xDC00 && i + 3 < length)
        {
            unsigned int low = text[i + 2] | text[i + 3] << 8;
            if (low >= 0xDC00 && low < 0xE000)
            {
                unit = 0x10000 + ((unit - 0xD800) << 10) + (low - 0xDC00);
                i += 2;
            }
        }
        if (unit < 0x80)
            out[o++] = unit;
        else if (unit < 0x800)
        {
            out[o++] = 0xC0 | unit >> 6;
            out[o++] = 0x80 | (unit & 0x3F);
        }
        else if (unit < 0x10000)
        {
            out[o++] = 0xE0 | unit >> 12;
            out[o++] = 0x80 | (unit >> 6 & 0x3F);
            out[o++] = 0x80 | (unit & 0x3F);
        }
        else
        {
            out[o++] = 0xF0 | unit >> 18;
            out[o++] = 0x80 | (unit >> 12 & 0x3F);
            out[o++] = 0x80 | (unit >> 6 & 0x3F);
            out[o++] = 0x80 | (unit & 0x3F);
        }
    }
    return out;
}

int se_syn_register(int module, se_sync_callback callback, se_delete_response delete_response)
{
    int i;
    for (i = 0; i < g_module_count && g_modules[i].module != module; i++)
        ;
    if (i == SE_MAX_MODULES)
        return -1;
    if (i == g_module_count)
        g_module_count++;
    g_modules[i].module = module;
    g_modules[i].callback = callback;
    g_modules[i].delete_response = delete_response;
    return 0;
}

int se_syn_send(int module, const unsigned char *action, const unsigned char *data, char *response, int response_length)
{
    int i;
    unsigned char *reply = NULL, *wide_action, *wide_data;
    if (response && response_length > 0)
        response[0] = 0;
    for (i = 0; i < g_module_count && g_modules[i].module != module; i++)
        ;
    if (i == g_module_count || !action)
        return -1;

    wide_action = as_wide_read(action);
    wide_data = as_wide_read(data);
    g_modules[i].callback(wide_action, wide_data, &reply);
    free(wide_action);
    free(wide_data);
    if (reply)
    {
        if (response && response_length > 0)
        {
            strncpy(response, (const char *)reply, response_length - 1);
            response[response_length - 1] = 0;
        }
        if (g_modules[i].delete_response)
            g_modules[i].delete_response(reply);
    }
    return 0;
}

int se_msg_close(void)
{
    g_module_count = 0;
    return 0;
}

void *se_buffer_new(int length)
{
    return calloc(length > 0 ? length : 1, 1);
}

void se_buffer_delete(void *buffer)
{
    free(buffer);
}
