/* Stand-in for the INI calls of Windows' Kernel32: GetPrivateProfileString and
 * WritePrivateProfileString. The INI work is GLib's GKeyFile; paths are used as given, relative
 * to the current directory. */
#include <string.h>
#include <stdint.h>
#include <glib.h>

int64_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                 char *retVal, int size, const char *filePath)
{
    GKeyFile *ini = g_key_file_new();
    gchar *value = NULL;
    const char *result = def ? def : "";
    size_t length;

    if (g_key_file_load_from_file(ini, filePath, G_KEY_FILE_KEEP_COMMENTS, NULL))
        value = g_key_file_get_value(ini, section, key, NULL);
    if (value)
        result = value;

    length = strlen(result);
    if (size <= 0)
        length = 0;
    else if (length > (size_t)size - 1)
        length = size - 1;
    if (size > 0) {
        memcpy(retVal, result, length);
        retVal[length] = '\0';
    }

    g_free(value);
    g_key_file_free(ini);
    return (int64_t)length;
}

/* A null value removes the key, a null key the whole section. The file is created when missing,
 * but not its folders. */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *val,
                                  const char *filePath)
{
    GKeyFile *ini = g_key_file_new();
    gboolean saved;

    g_key_file_load_from_file(ini, filePath, G_KEY_FILE_KEEP_COMMENTS, NULL);
    if (key == NULL)
        g_key_file_remove_group(ini, section, NULL);
    else if (val == NULL)
        g_key_file_remove_key(ini, section, key, NULL);
    else
        g_key_file_set_value(ini, section, key, val);

    saved = g_key_file_save_to_file(ini, filePath, NULL);
    g_key_file_free(ini);
    return saved ? 1 : 0;
}
