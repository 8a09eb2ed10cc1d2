/*
 * Stand-in for the Windows httpapi.dll (HTTP.sys) SSL binding calls that dorvodex makes
 * (Microsoft.Web.Deployment.AxNative.NativeMethods), over a text file of bindings. Built by
 * src/dorvodex.csproj off Windows as libhttpapi.so next to the program; the program's .config
 * maps httpapi.dll to it.
 *
 * The bindings are kept in $WINDIR/system32/SslBindingInfo.txt, one a line, tab-separated:
 *   key  hash  appid  store  certcheck  freshness  urltimeout  ctlid  ctlstore  flags
 * where key is ip:port for an IP binding (HttpServiceConfigSSLCertInfo) or ip:port:host for a
 * host name binding (HttpServiceConfigSslSniCertInfo), hash is the certificate hash in hex and
 * appid the application's GUID as 32 hex digits. Only IPv4 addresses are kept. The structures
 * are laid out as the Windows ones, their strings UTF-16.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_NO_MORE_ITEMS 259

#define CONFIG_SSL_CERT_INFO 1
#define CONFIG_SSL_SNI_CERT_INFO 7

#define MAX_BINDINGS 256
#define TEXT 512

typedef struct
{
    uint32_t hash_length;
    uint8_t *hash;
    uint8_t app_id[16];
    uint16_t *store;
    uint32_t cert_check;
    uint32_t freshness;
    uint32_t url_timeout;
    uint16_t *ctl_id;
    uint16_t *ctl_store;
    uint32_t flags;
} ssl_param;

typedef struct
{
    uint8_t *ip_port; /* a SOCKADDR_IN */
    ssl_param param;
} ssl_set;

typedef struct
{
    uint8_t ip_port[128]; /* a SOCKADDR_STORAGE */
    uint16_t *host;
    ssl_param param;
} sni_set;

typedef struct
{
    char key[TEXT], hash[TEXT], app_id[64], store[TEXT], ctl_id[TEXT], ctl_store[TEXT];
    unsigned cert_check, freshness, url_timeout, flags;
} binding;

static binding bindings[MAX_BINDINGS];
static int binding_count;

static void file_path(char *path)
{
    const char *windir = getenv("WINDIR");
    snprintf(path, TEXT, "%s/system32/SslBindingInfo.txt", windir ? windir : ".");
}

static void field(char **cursor, char *out, size_t size)
{
    char *end = strpbrk(*cursor, "\t\n");
    size_t length = end ? (size_t)(end - *cursor) : strlen(*cursor);
    snprintf(out, size, "%.*s", (int)length, *cursor);
    *cursor += length + (end ? 1 : 0);
}

static void load(void)
{
    char path[TEXT], line[4 * TEXT], number[32];
    FILE *file;
    binding_count = 0;
    file_path(path);
    file = fopen(path, "r");
    if (!file)
    {
        return;
    }
    while (binding_count < MAX_BINDINGS && fgets(line, sizeof line, file))
    {
        binding *b = &bindings[binding_count];
        char *cursor = line;
        if (line[0] == '\n' || line[0] == 0)
        {
            continue;
        }
        field(&cursor, b->key, sizeof b->key);
        field(&cursor, b->hash, sizeof b->hash);
        field(&cursor, b->app_id, sizeof b->app_id);
        field(&cursor, b->store, sizeof b->store);
        field(&cursor, number, sizeof number); b->cert_check = strtoul(number, NULL, 10);
        field(&cursor, number, sizeof number); b->freshness = strtoul(number, NULL, 10);
        field(&cursor, number, sizeof number); b->url_timeout = strtoul(number, NULL, 10);
        field(&cursor, b->ctl_id, sizeof b->ctl_id);
        field(&cursor, b->ctl_store, sizeof b->ctl_store);
        field(&cursor, number, sizeof number); b->flags = strtoul(number, NULL, 10);
        binding_count++;
    }
    fclose(file);
}

static int save(void)
{
    char path[TEXT];
    FILE *file;
    int i;
    file_path(path);
    file = fopen(path, "w");
    if (!file)
    {
        return ERROR_FILE_NOT_FOUND;
    }
    for (i = 0; i < binding_count; i++)
    {
        binding *b = &bindings[i];
        fprintf(file, "%s\t%s\t%s\t%s\t%u\t%u\t%u\t%s\t%s\t%u\n", b->key, b->hash, b->app_id, b->store,
                b->cert_check, b->freshness, b->url_timeout, b->ctl_id, b->ctl_store, b->flags);
    }
    fclose(file);
    return NO_ERROR;
}

/* UTF-16 to UTF-8 (characters of the basic plane), and back. */
static void from_wide(const uint16_t *wide, char *out, size_t size)
{
    size_t n = 0;
    for (; wide && *wide && n + 4 < size; wide++)
    {
        uint16_t c = *wide;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | (c >> 6)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xE0 | (c >> 12)); out[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

static size_t to_wide(const char *text, uint16_t *out)
{
    size_t n = 0;
    const unsigned char *s = (const unsigned char *)text;
    while (*s)
    {
        if (*s < 0x80) out[n++] = *s++;
        else if ((*s & 0xE0) == 0xC0) { out[n++] = (uint16_t)(((s[0] & 0x1F) << 6) | (s[1] & 0x3F)); s += 2; }
        else { out[n++] = (uint16_t)(((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F)); s += 3; }
    }
    out[n++] = 0;
    return n * sizeof(uint16_t);
}

static void ip_port_text(const uint8_t *sockaddr, char *out)
{
    sprintf(out, "%u.%u.%u.%u:%u", sockaddr[4], sockaddr[5], sockaddr[6], sockaddr[7], (sockaddr[2] << 8) | sockaddr[3]);
}

static void key_text(int config, const void *key, char *out)
{
    if (config == CONFIG_SSL_CERT_INFO)
    {
        ip_port_text(*(uint8_t *const *)key, out);
    }
    else
    {
        char host[TEXT];
        const sni_set *sni = key;
        ip_port_text(sni->ip_port, out);
        from_wide(sni->host, host, sizeof host);
        strcat(out, ":");
        strcat(out, host);
    }
}

static int is_host_key(const char *key)
{
    return strchr(strchr(key, ':') + 1, ':') != NULL;
}

static int find(const char *key)
{
    int i;
    for (i = 0; i < binding_count; i++)
    {
        if (strcasecmp(bindings[i].key, key) == 0)
        {
            return i;
        }
    }
    return -1;
}

uint32_t HttpInitialize(uint32_t version, uint32_t flags, void *reserved)
{
    return NO_ERROR;
}

uint32_t HttpTerminate(uint32_t flags, void *reserved)
{
    return NO_ERROR;
}

uint32_t HttpSetServiceConfiguration(void *handle, int config, void *information, uint32_t length, void *overlapped)
{
    char key[TEXT];
    const ssl_param *param;
    binding *b;
    unsigned i;
    if (config != CONFIG_SSL_CERT_INFO && config != CONFIG_SSL_SNI_CERT_INFO)
    {
        return ERROR_INVALID_PARAMETER;
    }
    load();
    key_text(config, information, key);
    if (find(key) >= 0)
    {
        return ERROR_ALREADY_EXISTS;
    }
    if (binding_count == MAX_BINDINGS)
    {
        return ERROR_INSUFFICIENT_BUFFER;
    }
    param = config == CONFIG_SSL_CERT_INFO ? &((ssl_set *)information)->param : &((sni_set *)information)->param;
    b = &bindings[binding_count++];
    memset(b, 0, sizeof *b);
    strcpy(b->key, key);
    for (i = 0; i < param->hash_length && i * 2 + 2 < sizeof b->hash; i++)
    {
        sprintf(b->hash + i * 2, "%02X", param->hash[i]);
    }
    for (i = 0; i < 16; i++)
    {
        sprintf(b->app_id + i * 2, "%02x", param->app_id[i]);
    }
    from_wide(param->store, b->store, sizeof b->store);
    from_wide(param->ctl_id, b->ctl_id, sizeof b->ctl_id);
    from_wide(param->ctl_store, b->ctl_store, sizeof b->ctl_store);
    b->cert_check = param->cert_check;
    b->freshness = param->freshness;
    b->url_timeout = param->url_timeout;
    b->flags = param->flags;
    return save();
}

uint32_t HttpDeleteServiceConfiguration(void *handle, int config, void *information, uint32_t length, void *overlapped)
{
    char key[TEXT];
    int index;
    load();
    key_text(config, information, key);
    index = find(key);
    if (index < 0)
    {
        return ERROR_FILE_NOT_FOUND;
    }
    memmove(&bindings[index], &bindings[index + 1], (size_t)(binding_count - index - 1) * sizeof(binding));
    binding_count--;
    return save();
}

/* The result: the set structure, then its key, hash and strings, all within the output buffer. */
uint32_t HttpQueryServiceConfiguration(void *handle, int config, void *input, uint32_t input_length,
                                       void *output, uint32_t output_length, uint32_t *return_length, void *overlapped)
{
    /* the query: its type (0: the key given, 1: the token-th binding), its key, its token */
    const uint8_t *query = input;
    int query_type = *(const int *)query;
    uint32_t token = *(const uint32_t *)(query + 8 + (config == CONFIG_SSL_CERT_INFO ? 8 : 136));
    char key[TEXT];
    binding *b = NULL;
    uint8_t buffer[8192];
    size_t head = config == CONFIG_SSL_CERT_INFO ? sizeof(ssl_set) : sizeof(sni_set);
    size_t used = head;
    ssl_param *param;
    unsigned i;
    int index = -1, seen = 0;
    load();
    if (query_type == 0)
    {
        key_text(config, query + 8, key);
        index = find(key);
    }
    else
    {
        for (i = 0; i < (unsigned)binding_count && index < 0; i++)
        {
            if ((config == CONFIG_SSL_SNI_CERT_INFO) == is_host_key(bindings[i].key) && seen++ == (int)token)
            {
                index = (int)i;
            }
        }
    }
    if (index < 0)
    {
        return query_type == 0 ? ERROR_FILE_NOT_FOUND : ERROR_NO_MORE_ITEMS;
    }
    b = &bindings[index];
    memset(buffer, 0, sizeof buffer);
    {
        /* the address, as a SOCKADDR_IN */
        uint8_t *sockaddr = config == CONFIG_SSL_CERT_INFO ? buffer + used : ((sni_set *)buffer)->ip_port;
        unsigned a, b2, c, d, port;
        sscanf(b->key, "%u.%u.%u.%u:%u", &a, &b2, &c, &d, &port);
        sockaddr[0] = 2;
        sockaddr[2] = (uint8_t)(port >> 8); sockaddr[3] = (uint8_t)port;
        sockaddr[4] = (uint8_t)a; sockaddr[5] = (uint8_t)b2; sockaddr[6] = (uint8_t)c; sockaddr[7] = (uint8_t)d;
        if (config == CONFIG_SSL_CERT_INFO)
        {
            ((ssl_set *)buffer)->ip_port = (uint8_t *)output + used;
            used += 16;
        }
        else
        {
            ((sni_set *)buffer)->host = (uint16_t *)((uint8_t *)output + used);
            used += to_wide(strchr(strchr(b->key, ':') + 1, ':') + 1, (uint16_t *)(buffer + used));
        }
    }
    param = config == CONFIG_SSL_CERT_INFO ? &((ssl_set *)buffer)->param : &((sni_set *)buffer)->param;
    param->hash_length = (uint32_t)(strlen(b->hash) / 2);
    param->hash = (uint8_t *)output + used;
    for (i = 0; i < param->hash_length; i++)
    {
        unsigned byte;
        sscanf(b->hash + i * 2, "%2x", &byte);
        buffer[used++] = (uint8_t)byte;
    }
    for (i = 0; i < 16 && strlen(b->app_id) >= 32; i++)
    {
        unsigned byte;
        sscanf(b->app_id + i * 2, "%2x", &byte);
        param->app_id[i] = (uint8_t)byte;
    }
    used = (used + 1) & ~(size_t)1;
    param->store = (uint16_t *)((uint8_t *)output + used);
    used += to_wide(b->store, (uint16_t *)(buffer + used));
    param->ctl_id = (uint16_t *)((uint8_t *)output + used);
    used += to_wide(b->ctl_id, (uint16_t *)(buffer + used));
    param->ctl_store = (uint16_t *)((uint8_t *)output + used);
    used += to_wide(b->ctl_store, (uint16_t *)(buffer + used));
    param->cert_check = b->cert_check;
    param->freshness = b->freshness;
    param->url_timeout = b->url_timeout;
    param->flags = b->flags;
    if (return_length)
    {
        *return_length = (uint32_t)used;
    }
    if (output_length < used || output == NULL)
    {
        return ERROR_INSUFFICIENT_BUFFER;
    }
    memcpy(output, buffer, used);
    return NO_ERROR;
}
