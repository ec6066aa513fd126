/*
 * Stand-in for the four kernel32 calls that MercuryINIReadWriteClass makes through DllImport
 * ("kernel32"), which do not exist outside Windows: WritePrivateProfileString,
 * GetPrivateProfileString, GetLastError and FormatMessage. Built as libkernel32.so, which Mono
 * finds beside the library. It reads and writes real INI files: [section] lines followed by
 * key=value lines; section and key names compare without case. Backslashes in file names are
 * taken as directory separators. Each call also leaves its error in errno, where Mono reads the
 * last error of a DllImport declared with SetLastError = true.
 */
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static int last_error = 0;

static char *unix_path(const char *path)
{
	char *copy = strdup(path);
	for (char *p = copy; *p; p++)
		if (*p == '\\')
			*p = '/';
	return copy;
}

/* Reads the whole file; returns an empty string for a missing file, NULL on another error. */
static char *read_file(const char *path)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return errno == ENOENT ? strdup("") : NULL;
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *text = malloc(size + 1);
	size_t n = fread(text, 1, size, f);
	text[n] = '\0';
	fclose(f);
	return text;
}

/* Copies the line at *cursor into a trimmed, NUL-terminated buffer and advances the cursor. */
static const char *next_line(const char **cursor, char *line, size_t size)
{
	const char *start = *cursor;
	if (!*start)
		return NULL;
	const char *end = strchr(start, '\n');
	size_t length = end ? (size_t)(end - start) : strlen(start);
	*cursor = end ? end + 1 : start + length;
	while (length > 0 && isspace((unsigned char)start[length - 1]))
		length--;
	while (length > 0 && isspace((unsigned char)*start)) {
		start++;
		length--;
	}
	if (length >= size)
		length = size - 1;
	memcpy(line, start, length);
	line[length] = '\0';
	return start;
}

/* Does line open the given section? */
static int is_section(const char *line, const char *section)
{
	size_t n = strlen(section);
	return line[0] == '[' && strncasecmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

/* If line sets key, returns its value. */
static const char *key_value(const char *line, const char *key)
{
	const char *eq = strchr(line, '=');
	if (!eq || line[0] == '[' || line[0] == ';')
		return NULL;
	size_t n = eq - line;
	while (n > 0 && isspace((unsigned char)line[n - 1]))
		n--;
	if (n != strlen(key) || strncasecmp(line, key, n) != 0)
		return NULL;
	eq++;
	while (isspace((unsigned char)*eq))
		eq++;
	return eq;
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buffer, int size, const char *file)
{
	char *path = unix_path(file);
	char *text = read_file(path);
	free(path);
	const char *value = def ? def : "";
	char line[4096];
	char found[4096];
	int in_section = 0;
	const char *cursor = text ? text : "";
	while (next_line(&cursor, line, sizeof line)) {
		if (line[0] == '[')
			in_section = is_section(line, app);
		else if (in_section && key_value(line, key)) {
			strcpy(found, key_value(line, key));
			value = found;
			break;
		}
	}
	int n = 0;
	if (size > 0) {
		n = (int)strlen(value);
		if (n > size - 1)
			n = size - 1;
		memcpy(buffer, value, n);
		buffer[n] = '\0';
	}
	free(text);
	errno = last_error = 0;
	return n;
}

int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
	char *path = unix_path(file);
	char *text = read_file(path);
	if (!text) {
		last_error = errno;
		free(path);
		errno = last_error;
		return 0;
	}
	size_t capacity = strlen(text) + strlen(app) + (key ? strlen(key) : 0) + (value ? strlen(value) : 0) + 16;
	char *out = malloc(capacity);
	out[0] = '\0';
	char line[4096];
	int in_section = 0, section_seen = 0, written = 0;
	const char *cursor = text, *start;
	while ((start = next_line(&cursor, line, sizeof line)) != NULL) {
		if (line[0] == '[') {
			if (in_section && !written && key && value) {
				sprintf(out + strlen(out), "%s=%s\n", key, value);
				written = 1;
			}
			in_section = is_section(line, app);
			section_seen |= in_section;
		}
		if (in_section && (!key || key_value(line, key))) {
			/* A null key removes the whole section; a null value removes the key. */
			if (key && value && !written) {
				sprintf(out + strlen(out), "%s=%s\n", key, value);
				written = 1;
			}
			if (!key || line[0] != '[')
				continue;
		}
		strcat(out, line);
		strcat(out, "\n");
	}
	if (!written && key && value) {
		if (!section_seen)
			sprintf(out + strlen(out), "[%s]\n", app);
		sprintf(out + strlen(out), "%s=%s\n", key, value);
	}
	FILE *f = fopen(path, "wb");
	int ok = f && fputs(out, f) >= 0;
	last_error = ok ? 0 : errno;
	if (f)
		fclose(f);
	free(out);
	free(text);
	free(path);
	errno = last_error;
	return ok;
}

int GetLastError(void)
{
	return last_error;
}

void FormatMessage(int flags, int source, int message_id, int language_id, char *buffer, int size, int arguments)
{
	if (size > 0)
		snprintf(buffer, size, "%s", strerror(message_id));
}
