/*
 * Stand-in for the client engine (its native library TMClientEngine), the client program that
 * holds the settings and the connection to the TM server and that these machines lack.
 * TMClientAccess reaches it as it would the real one.
 *
 * - TMC_SetValue keeps each value that is set through it; TMC_GetValue gives it back in a new
 *   malloc'd ANSI buffer that the caller frees. A value that was never set, such as those only
 *   the engine knows (start options, INI file name, ...), comes from the environment variable
 *   TMCLIENT_<NAME IN CAPITALS>, and is empty when that is not set either.
 * - tmcstub_deliver(text) delivers the messages in text, one a line, to the callback that
 *   TMC_RegisterCallback took: message, wParam and lParam, e.g. 1056 0 515. Where fields as
 *   textblock.h reads them stand in place of lParam, lParam is the address of a network message
 *   laid out from them, e.g. 1045 0 0=0x1001 1=1
 */
#include <stdio.h>
#include "textblock.h"

#define MAX_VALUES 256

typedef void (*message_proc)(uint32_t message, uint64_t wParam, int64_t lParam);

static message_proc g_callback;
static char *g_names[MAX_VALUES];
static char *g_values[MAX_VALUES];
static int g_value_count;

void TMC_RegisterCallback(message_proc callback)
{
	g_callback = callback;
}

static int index_of(const char *name)
{
	int i;

	for (i = 0; i < g_value_count; i++)
		if (strcmp(g_names[i], name) == 0)
			return i;
	return -1;
}

void TMC_SetValue(const char *name, const char *value)
{
	int i = index_of(name);

	if (i < 0)
	{
		if (g_value_count == MAX_VALUES)
			return;
		i = g_value_count++;
		g_names[i] = strdup(name);
		g_values[i] = NULL;
	}
	free(g_values[i]);
	g_values[i] = strdup(value != NULL ? value : "");
}

char *TMC_GetValue(const char *name)
{
	int i = index_of(name);
	char variable[LINE_SIZE];
	const char *value;
	size_t n;

	if (i >= 0)
		return strdup(g_values[i]);
	snprintf(variable, sizeof variable, "TMCLIENT_%s", name);
	for (n = 0; variable[n] != '\0'; n++)
		variable[n] = (char) toupper((unsigned char) variable[n]);
	value = getenv(variable);
	return strdup(value != NULL ? value : "");
}

static void deliver_line(const char *line)
{
	char token[LINE_SIZE];
	const char *rest = next_token(line, token, sizeof token);
	uint32_t message = (uint32_t) strtoul(token, NULL, 0);
	uint64_t wParam = 0;
	int64_t lParam = 0;
	unsigned char block[BLOCK_SIZE];

	if ((rest = next_token(rest, token, sizeof token)) != NULL)
	{
		wParam = strtoull(token, NULL, 0);
		if (strchr(rest, '=') != NULL)
		{
			parse_block(rest, block);
			lParam = (int64_t) (intptr_t) block;
		}
		else if (next_token(rest, token, sizeof token) != NULL)
			lParam = strtoll(token, NULL, 0);
	}
	if (g_callback != NULL)
		g_callback(message, wParam, lParam);
}

void tmcstub_deliver(const char *text)
{
	for_each_line(text, deliver_line);
}
