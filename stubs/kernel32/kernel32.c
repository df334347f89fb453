/*
 * STAND-IN for the two Windows profile (INI file) functions of kernel32 that
 * UserAuthority.Common.IniFile declares; kernel32 can't be had here. Built with gcc into
 * libkernel32.so beside the program, where Mono finds it for DllImport("kernel32").
 *   GetPrivateProfileString: the value of key in [section] of file, else the default.
 *   WritePrivateProfileString: sets key=value in [section], creating the file, the section
 *   or the key as needed.
 * Strings arrive as UTF-8 (Mono's ANSI marshalling).
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the whole file; an absent file reads as empty. */
static char *read_all(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    long n = 0;
    if (f) {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        fseek(f, 0, SEEK_SET);
    }
    buf = malloc((size_t)n + 1);
    if (f) {
        n = (long)fread(buf, 1, (size_t)n, f);
        fclose(f);
    }
    buf[n] = '\0';
    *len = (size_t)n;
    return buf;
}

/* Copies line [s, e) without surrounding blanks into out. */
static void trimmed(const char *s, const char *e, char *out, size_t size)
{
    size_t n;
    while (s < e && isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) e--;
    n = (size_t)(e - s) < size - 1 ? (size_t)(e - s) : size - 1;
    memcpy(out, s, n);
    out[n] = '\0';
}

/*
 * Finds key in section. Sets *sec_end to the end of the section's last line (or NULL when
 * the section is missing) and returns the start of the key's line (or NULL), with the line's
 * end in *line_end and the value's start in *value.
 */
static char *find_key(char *text, const char *section, const char *key,
                      char **sec_end, char **line_end, char **value)
{
    char line[1024];
    char *p = text, *found = NULL;
    int in_section = 0;
    *sec_end = NULL;
    while (*p) {
        char *e = strchr(p, '\n');
        char *next = e ? e + 1 : p + strlen(p);
        if (!e) e = next;
        trimmed(p, e, line, sizeof line);
        if (line[0] == '[') {
            char *close = strchr(line, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(line + 1, section) == 0;
            if (in_section) *sec_end = next;
        } else if (in_section) {
            char *eq = strchr(line, '=');
            *sec_end = next;
            if (eq && !found) {
                char name[1024];
                trimmed(line, eq, name, sizeof name);
                if (strcasecmp(name, key) == 0) {
                    found = p;
                    *line_end = next;
                    *value = strchr(p, '=') + 1;
                }
            }
        }
        p = next;
    }
    return found;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    size_t len;
    char *text = read_all(path, &len), *sec_end, *line_end, *value;
    char buf[1024];
    const char *result = def ? def : "";
    if (size <= 0) {
        free(text);
        return 0;
    }
    if (section && key && find_key(text, section, key, &sec_end, &line_end, &value)) {
        char *e = strchr(value, '\n');
        trimmed(value, e ? e : value + strlen(value), buf, sizeof buf);
        result = buf;
    }
    strncpy(ret, result, (size_t)size - 1);
    ret[size - 1] = '\0';
    free(text);
    return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    size_t len;
    char *text, *sec_end, *line_end, *value, *at;
    FILE *f;
    if (!section || !key) return 0;
    text = read_all(path, &len);
    at = find_key(text, section, key, &sec_end, &line_end, &value);
    f = fopen(path, "wb");
    if (!f) {
        free(text);
        return 0;
    }
    if (at) {                       /* replace the key's line */
        fwrite(text, 1, (size_t)(at - text), f);
        fprintf(f, "%s=%s\r\n", key, val ? val : "");
        fputs(line_end, f);
    } else if (sec_end) {           /* add the key at the end of its section */
        fwrite(text, 1, (size_t)(sec_end - text), f);
        if (sec_end > text && sec_end[-1] != '\n') fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val ? val : "");
        fputs(sec_end, f);
    } else {                        /* add the section */
        fputs(text, f);
        if (len > 0 && text[len - 1] != '\n') fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val ? val : "");
    }
    fclose(f);
    free(text);
    return 1;
}
