/* Stand-in for Terminal Services (wtsapi32.dll) of a Windows host, built as libwtsapi32.so.
 * WTSQuerySessionInformationW answers from the session id alone: every session is WTSActive;
 * session 1 is the console (station "Console", protocol 0, no client address), any other is a
 * remote session ("RDP-Tcp#<id>", protocol 2, client address 127.0.0.1); the client name is this
 * machine's host name. Strings are UTF-16, as on Windows. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { WTSWinStationName = 6, WTSConnectState = 8, WTSClientName = 10, WTSClientAddress = 14, WTSClientProtocolType = 16 };
enum { WTSActive = 0 };
enum { CONSOLE_SESSION = 1, AF_INET_FAMILY = 2 };

typedef struct { uint32_t AddressFamily; uint8_t Address[20]; } WTS_CLIENT_ADDRESS;

static void *copy(const void *value, uint32_t size, uint32_t *bytes)
{
    void *buffer = malloc(size);
    memcpy(buffer, value, size);
    *bytes = size;
    return buffer;
}

static void *utf16(const char *text, uint32_t *bytes)
{
    size_t length = strlen(text) + 1;
    uint16_t *buffer = malloc(length * sizeof(uint16_t));
    for (size_t i = 0; i < length; i++)
        buffer[i] = (unsigned char)text[i];
    *bytes = (uint32_t)(length * sizeof(uint16_t));
    return buffer;
}

int WTSQuerySessionInformationW(void *server, uint32_t session, int infoClass, void **buffer, uint32_t *bytes)
{
    char text[256] = "";
    int32_t state = WTSActive;
    uint16_t protocol = session == CONSOLE_SESSION ? 0 : 2;
    WTS_CLIENT_ADDRESS address = { 0 };

    switch (infoClass) {
    case WTSConnectState:
        *buffer = copy(&state, sizeof state, bytes);
        return 1;
    case WTSWinStationName:
        if (session == CONSOLE_SESSION)
            strcpy(text, "Console");
        else
            snprintf(text, sizeof text, "RDP-Tcp#%u", session);
        *buffer = utf16(text, bytes);
        return 1;
    case WTSClientName:
        gethostname(text, sizeof text - 1);
        *buffer = utf16(text, bytes);
        return 1;
    case WTSClientProtocolType:
        *buffer = copy(&protocol, sizeof protocol, bytes);
        return 1;
    case WTSClientAddress:
        if (session != CONSOLE_SESSION) {
            /* For AF_INET the IPv4 address sits in Address[2..5]. */
            address.AddressFamily = AF_INET_FAMILY;
            address.Address[2] = 127;
            address.Address[5] = 1;
        }
        *buffer = copy(&address, sizeof address, bytes);
        return 1;
    default:
        *buffer = NULL;
        *bytes = 0;
        return 0;
    }
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}
