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
    unsigned char *reply = NULL;
    if (response && response_length > 0)
        response[0] = 0;
    for (i = 0; i < g_module_count && g_modules[i].module != module; i++)
        ;
    if (i == g_module_count || !action)
        return -1;

    g_modules[i].callback(action, data ? data : (const unsigned char *)"", &reply);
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
