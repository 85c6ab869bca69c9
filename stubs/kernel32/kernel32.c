/*
 * Stand-in for the two Windows kernel32 profile calls that GaltaFen's IniHelper imports,
 * GetPrivateProfileString and WritePrivateProfileString, so that it runs under Mono on Linux.
 * The build compiles it into libkernel32.so beside GaltaFen.dll.
 *
 * The INI file is read whole and written back whole on every change, with CRLF line ends.
 * A '\' in the file path is taken as '/'. Section and key names match exactly (case-sensitive);
 * lines before the first section and lines without '=' are kept but never matched.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

typedef struct
{
    char **items;
    int count;
} Lines;

static FILE *open_file(const char *path, const char *mode)
{
    char *unixPath = strdup(path);
    for (char *c = unixPath; *c; c++)
    {
        if (*c == '\\')
            *c = '/';
    }
    FILE *f = fopen(unixPath, mode);
    free(unixPath);
    return f;
}

static void insert_line(Lines *lines, int index, char *text)
{
    lines->items = realloc(lines->items, (lines->count + 1) * sizeof(char *));
    memmove(lines->items + index + 1, lines->items + index, (lines->count - index) * sizeof(char *));
    lines->items[index] = text;
    lines->count++;
}

static void remove_lines(Lines *lines, int from, int to)
{
    for (int i = from; i < to; i++)
        free(lines->items[i]);
    memmove(lines->items + from, lines->items + to, (lines->count - to) * sizeof(char *));
    lines->count -= to - from;
}

/* A missing file reads as no lines. */
static void read_lines(const char *path, Lines *lines)
{
    lines->items = NULL;
    lines->count = 0;
    FILE *f = open_file(path, "rb");
    if (!f)
        return;
    char *line = NULL;
    size_t cap = 0;
    ssize_t n;
    while ((n = getline(&line, &cap, f)) >= 0)
    {
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r'))
            line[--n] = 0;
        insert_line(lines, lines->count, strdup(line));
    }
    free(line);
    fclose(f);
}

static int write_lines(const char *path, const Lines *lines)
{
    FILE *f = open_file(path, "wb");
    if (!f)
        return 0;
    for (int i = 0; i < lines->count; i++)
        fprintf(f, "%s\r\n", lines->items[i]);
    return fclose(f) == 0;
}

static void free_lines(Lines *lines)
{
    remove_lines(lines, 0, lines->count);
    free(lines->items);
}

/* Trims s in place of its surrounding white space; *len receives the trimmed length. */
static const char *trim(const char *s, size_t *len)
{
    while (isspace((unsigned char)*s))
        s++;
    size_t n = strlen(s);
    while (n > 0 && isspace((unsigned char)s[n - 1]))
        n--;
    *len = n;
    return s;
}

/* The name of a "[name]" line, or NULL for any other line. */
static const char *section_of(const char *line, size_t *len)
{
    const char *s = trim(line, len);
    if (*len < 2 || s[0] != '[' || s[*len - 1] != ']')
        return NULL;
    *len -= 2;
    return s + 1;
}

/* The key of a "key=value" line, or NULL for any other line; *value points past the '='. */
static const char *key_of(const char *line, size_t *len, const char **value)
{
    size_t sectionLen;
    const char *eq = strchr(line, '=');
    if (!eq || section_of(line, &sectionLen))
        return NULL;
    const char *key = line;
    while (key < eq && isspace((unsigned char)*key))
        key++;
    *len = eq - key;
    while (*len > 0 && isspace((unsigned char)key[*len - 1]))
        (*len)--;
    *value = eq + 1;
    return key;
}

static int same(const char *name, size_t len, const char *wanted)
{
    return len == strlen(wanted) && strncmp(name, wanted, len) == 0;
}

/* Index of the section's header line, or -1; *end receives the index of the next header. */
static int find_section(const Lines *lines, const char *section, int *end)
{
    size_t len;
    int start = -1;
    for (int i = 0; i < lines->count; i++)
    {
        const char *name = section_of(lines->items[i], &len);
        if (!name)
            continue;
        if (start >= 0)
        {
            *end = i;
            return start;
        }
        if (same(name, len, section))
            start = i;
    }
    *end = lines->count;
    return start;
}

static int find_key(const Lines *lines, int start, int end, const char *key, const char **value)
{
    size_t len;
    for (int i = start + 1; i < end; i++)
    {
        const char *name = key_of(lines->items[i], &len, value);
        if (name && same(name, len, key))
            return i;
    }
    return -1;
}

/* Adds name and its \0 at pos when it fits with room for the list's closing \0; -1 when not. */
static int add_name(char *buffer, int size, int pos, const char *name, size_t len)
{
    if (pos + (int)len + 2 > size)
        return -1;
    memcpy(buffer + pos, name, len);
    buffer[pos + len] = 0;
    return pos + (int)len + 1;
}

/*
 * With a section and key: the key's value, or def when it is missing, cut to size - 1 bytes.
 * With a null key: the section's key names; with a null section: the section names. A list holds
 * each name followed by \0 and ends with one more \0; names that do not fit are left out.
 * Returns the count of bytes written, without the closing \0.
 */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *path)
{
    if (size <= 0)
        return 0;
    Lines lines;
    read_lines(path, &lines);
    int pos = 0;
    size_t len;
    if (!section || !key)
    {
        int start = 0, end = lines.count;
        if (section)
            start = find_section(&lines, section, &end);
        for (int i = start < 0 ? end : start; i < end; i++)
        {
            const char *value;
            const char *name = section ? key_of(lines.items[i], &len, &value)
                                       : section_of(lines.items[i], &len);
            if (!name)
                continue;
            int next = add_name(buffer, size, pos, name, len);
            if (next < 0)
                break;
            pos = next;
        }
        buffer[pos] = 0;
    }
    else
    {
        int end;
        const char *value = NULL;
        int start = find_section(&lines, section, &end);
        const char *text = def ? def : "";
        if (start >= 0 && find_key(&lines, start, end, key, &value) >= 0)
            text = trim(value, &len);
        else
            text = trim(text, &len);
        pos = len < (size_t)size ? (int)len : size - 1;
        memcpy(buffer, text, pos);
        buffer[pos] = 0;
    }
    free_lines(&lines);
    return pos;
}

/*
 * Sets key to value in section, creating the file, the section and the key as needed. A null
 * value deletes the key and a null key deletes the section with its keys. Returns 0 only when
 * section is null or the file cannot be written.
 */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    if (!section)
        return 0;
    Lines lines;
    read_lines(path, &lines);
    int end;
    int start = find_section(&lines, section, &end);
    int changed = 1;
    if (!key)
    {
        if (start >= 0)
            remove_lines(&lines, start, end);
        else
            changed = 0;
    }
    else
    {
        const char *oldValue;
        int index = start >= 0 ? find_key(&lines, start, end, key, &oldValue) : -1;
        if (!value)
        {
            if (index >= 0)
                remove_lines(&lines, index, index + 1);
            else
                changed = 0;
        }
        else
        {
            char *line = malloc(strlen(key) + strlen(value) + 2);
            sprintf(line, "%s=%s", key, value);
            if (index >= 0)
            {
                free(lines.items[index]);
                lines.items[index] = line;
            }
            else
            {
                if (start < 0)
                {
                    char *header = malloc(strlen(section) + 3);
                    sprintf(header, "[%s]", section);
                    insert_line(&lines, lines.count, header);
                    start = lines.count - 1;
                    end = lines.count;
                }
                /* A new key goes after the section's last non-blank line. */
                size_t len;
                while (end > start + 1 && trim(lines.items[end - 1], &len) && len == 0)
                    end--;
                insert_line(&lines, end, line);
            }
        }
    }
    int ok = changed ? write_lines(path, &lines) : 1;
    free_lines(&lines);
    return ok;
}
