/*
 * Stand-in for the TM server (its native library TMServer), the server that drives the phone
 * system and that these machines lack. TMServerAccess reaches it as it would the real one.
 *
 * - CTI_GetLicenseCount and CTI_GetTMServiceStatus answer from the environment variables
 *   TMSERVER_LICENSE_COUNT and TMSERVER_SERVICE_STATUS (0 when not set).
 * - tmstub_deliver(text) delivers the notifications in text, one a line, to the callback that
 *   CTI_RegisterCallback took: the identifier, then the fields of its data block as textblock.h
 *   reads them, e.g. for a call state: 0x30002 2=5 3=17 @16=201
 * - CTI_GetAllUserCallStates and CTI_GetPBXLoginLines send again, for each device (the text at
 *   byte 16), the latest call-state and login notification that it has delivered.
 */
#include "textblock.h"

#define LINE_CALL_STATE 0x30002u
#define TAPILOGIN_EVENT 0x12019u
#define OFFSET_SZDEVICE 16
#define MAX_DEVICES 256

typedef void (*notification_proc)(uint32_t identifier, void *data);

/* the latest call-state and login blocks delivered for one device */
struct device_record
{
	char device[BLOCK_SIZE];
	int has_state;
	int has_login;
	unsigned char state[BLOCK_SIZE];
	unsigned char login[BLOCK_SIZE];
};

static notification_proc g_callback;
static struct device_record g_devices[MAX_DEVICES];
static int g_device_count;

/* A number from the environment variable name, 0 when it is not set. */
static long env_number(const char *name)
{
	const char *value = getenv(name);
	return value != NULL ? strtol(value, NULL, 0) : 0;
}

void CTI_RegisterCallback(notification_proc callback)
{
	g_callback = callback;
}

int CTI_GetLicenseCount(void)
{
	return (int) env_number("TMSERVER_LICENSE_COUNT");
}

uint32_t CTI_GetTMServiceStatus(void)
{
	return (uint32_t) env_number("TMSERVER_SERVICE_STATUS");
}

/* The record of the device named in block, made when it is new; NULL when the table is full. */
static struct device_record *device_of(const unsigned char *block)
{
	const char *device = (const char *) block + OFFSET_SZDEVICE;
	int i;

	for (i = 0; i < g_device_count; i++)
		if (strcmp(g_devices[i].device, device) == 0)
			return &g_devices[i];
	if (g_device_count == MAX_DEVICES)
		return NULL;
	strcpy(g_devices[g_device_count].device, device);
	return &g_devices[g_device_count++];
}

/* Hands a copy of block to the callback, so that no handler changes what is kept. */
static void send(uint32_t identifier, const unsigned char *block)
{
	unsigned char data[BLOCK_SIZE];

	memcpy(data, block, BLOCK_SIZE);
	if (g_callback != NULL)
		g_callback(identifier, data);
}

static void deliver_line(const char *line)
{
	char token[LINE_SIZE];
	const char *rest = next_token(line, token, sizeof token);
	uint32_t identifier = (uint32_t) strtoul(token, NULL, 0);
	unsigned char block[BLOCK_SIZE];
	struct device_record *record;

	parse_block(rest, block);
	if ((identifier == LINE_CALL_STATE || identifier == TAPILOGIN_EVENT) && (record = device_of(block)) != NULL)
	{
		if (identifier == LINE_CALL_STATE)
		{
			memcpy(record->state, block, BLOCK_SIZE);
			record->has_state = 1;
		}
		else
		{
			memcpy(record->login, block, BLOCK_SIZE);
			record->has_login = 1;
		}
	}
	send(identifier, block);
}

void tmstub_deliver(const char *text)
{
	for_each_line(text, deliver_line);
}

void CTI_GetAllUserCallStates(void)
{
	int i;

	for (i = 0; i < g_device_count; i++)
		if (g_devices[i].has_state)
			send(LINE_CALL_STATE, g_devices[i].state);
}

void CTI_GetPBXLoginLines(void)
{
	int i;

	for (i = 0; i < g_device_count; i++)
		if (g_devices[i].has_login)
			send(TAPILOGIN_EVENT, g_devices[i].login);
}
