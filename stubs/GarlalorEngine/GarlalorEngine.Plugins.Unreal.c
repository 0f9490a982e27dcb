/* Stand-in for Garlalor's native engine: keeps the Unreal plug-in folder and stands for the running Unreal project,
   whose pins it reads from <folder>ResyncData.txt (output, name, type, order index, default value; tab-separated). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_DATA 10000

static char folder[4096];
static int hasFolder;

void SetUnrealPluginDir(const uint16_t *path, int version)
{
	size_t n = 0;
	hasFolder = path != NULL;
	for (; path && *path && n < sizeof folder - 5; path++) {
		unsigned c = *path;
		if (c >= 0xD800 && c < 0xDC00 && path[1] >= 0xDC00 && path[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++path - 0xDC00);
		if (c == '\\') c = '/';
		if (c < 0x80) folder[n++] = c;
		else {
			int more = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
			folder[n++] = (0xF00 >> more) | (c >> (6 * more));
			while (more--) folder[n++] = 0x80 | ((c >> (6 * more)) & 0x3F);
		}
	}
	folder[n] = 0;
	fprintf(stderr, "Unreal plug-in folder: %s, version %d\n", hasFolder ? folder : "(none)", version);
}

/* A string is its length, then one float per UTF-16 unit; returns the new end, or -1 where data is full. */
static int PutString(float *data, int at, const char *text)
{
	const unsigned char *s = (const unsigned char *)text;
	int start = at++;
	while (*s && at < MAX_DATA - 1) {
		unsigned c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		for (; more && (*s & 0xC0) == 0x80; more--) c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000) {
			data[at++] = 0xD800 + ((c - 0x10000) >> 10);
			c = 0xDC00 + ((c - 0x10000) & 0x3FF);
		}
		data[at++] = c;
	}
	if (*s || at > MAX_DATA) return -1;
	data[start] = at - start - 1;
	return at;
}

void GetUnrealResyncData(unsigned module, float *data, int *length)
{
	char name[sizeof folder + 16], line[4096];
	FILE *file;
	*length = 0;
	if (!hasFolder) return;
	snprintf(name, sizeof name, "%sResyncData.txt", folder);
	if (!(file = fopen(name, "r"))) return;
	while (fgets(line, sizeof line, file)) {
		char *field[5] = { NULL }, *rest = line;
		int count = 0, at = *length;
		line[strcspn(line, "\r\n")] = 0;
		while (count < 5 && rest) {
			field[count++] = rest;
			if ((rest = strchr(rest, '\t'))) *rest++ = 0;
		}
		if (count < 4 || at + 5 > MAX_DATA) continue;
		data[at++] = atoi(field[0]) != 0;
		if ((at = PutString(data, at, field[1])) < 0 || at + 3 > MAX_DATA) break;
		data[at++] = atoi(field[2]);
		data[at++] = atoi(field[3]);
		if ((at = PutString(data, at, field[4] ? field[4] : "")) < 0) break;
		*length = at;
	}
	fclose(file);
}
