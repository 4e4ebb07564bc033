/*
 * Part of the native stand-ins in this folder (tmserver.c, tmclient.c): reads the text that a
 * stand-in is given to deliver, one notification or message a line, and lays out its data block.
 *
 * After the leading numbers of a line, each field of the block is one token:
 *   slot=value     a 32-bit value (decimal, 0x hex or negative) in that 32-bit slot
 *   @offset=text   null-terminated ANSI text at that byte offset; "double quotes" keep spaces
 * Blank lines and lines that start with # are skipped.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define BLOCK_SIZE 512
#define LINE_SIZE 1024

/* Copies the next token of line into out, quotes dropped; returns the rest, or NULL at the end. */
static const char *next_token(const char *line, char *out, size_t size)
{
	size_t n = 0;
	int quoted = 0;

	while (isspace((unsigned char) *line))
		line++;
	if (*line == '\0')
		return NULL;
	for (; *line != '\0' && (quoted || !isspace((unsigned char) *line)); line++)
	{
		if (*line == '"')
			quoted = !quoted;
		else if (n + 1 < size)
			out[n++] = *line;
	}
	out[n] = '\0';
	return line;
}

/* Puts one slot=value or @offset=text token into the block; other tokens are passed over. */
static void put_field(unsigned char *block, const char *token)
{
	const char *value = strchr(token, '=');
	long position;

	if (value == NULL)
		return;
	value++;
	if (token[0] == '@')
	{
		position = strtol(token + 1, NULL, 0);
		if (position >= 0 && position < BLOCK_SIZE - 1)
		{
			size_t length = strlen(value);
			if (length > (size_t) (BLOCK_SIZE - 1 - position))
				length = BLOCK_SIZE - 1 - position;
			memcpy(block + position, value, length);
			block[position + length] = '\0';
		}
	}
	else
	{
		position = strtol(token, NULL, 0);
		if (position >= 0 && position < BLOCK_SIZE / 4)
		{
			int32_t slot = (int32_t) strtoll(value, NULL, 0);
			memcpy(block + position * 4, &slot, sizeof slot);
		}
	}
}

/* Fills a zeroed block from the tokens of rest. */
static void parse_block(const char *rest, unsigned char *block)
{
	char token[LINE_SIZE];

	memset(block, 0, BLOCK_SIZE);
	while ((rest = next_token(rest, token, sizeof token)) != NULL)
		put_field(block, token);
}

/* Hands each line of text that is neither blank nor a comment to proc. */
static void for_each_line(const char *text, void (*proc)(const char *line))
{
	char line[LINE_SIZE];

	while (text != NULL && *text != '\0')
	{
		size_t length = strcspn(text, "\n");
		size_t copied = length < LINE_SIZE - 1 ? length : LINE_SIZE - 1;
		const char *first;

		memcpy(line, text, copied);
		line[copied] = '\0';
		text += length + (text[length] == '\n');
		for (first = line; isspace((unsigned char) *first); first++)
			;
		if (*first != '\0' && *first != '#')
			proc(line);
	}
}
