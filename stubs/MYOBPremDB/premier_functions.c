/*
 * Stand-in for two SQL functions of MYOB Premier's ODBC driver, as an SQLite extension that the
 * SQLite3 ODBC driver loads for the DSNs in stubs/odbc/myobprem195.ini (LoadExt=...), so that
 * AdaptorMYOBPrem195's SQL runs unchanged on the stand-in database:
 *   DECODE(expr, search1, result1 [, search2, result2 ...] [, default])
 *       the result after the first search equal to expr (NULL equals NULL), else the default,
 *       else NULL;
 *   CONCAT(a, b, ...)
 *       the arguments joined as text, NULL counting as empty text.
 * Built by start.sh beside this file. It calls SQLite's C API directly (the extension is linked
 * to libsqlite3.so.0, the library the ODBC driver itself runs on), so no development headers are
 * needed; the few declarations below are SQLite's own.
 */
#include <stdlib.h>
#include <string.h>

typedef struct sqlite3 sqlite3;
typedef struct sqlite3_context sqlite3_context;
typedef struct sqlite3_value sqlite3_value;
typedef struct sqlite3_api_routines sqlite3_api_routines;

#define SQLITE_OK 0
#define SQLITE_INTEGER 1
#define SQLITE_FLOAT 2
#define SQLITE_NULL 5
#define SQLITE_UTF8 1
#define SQLITE_DETERMINISTIC 0x000000800
#define SQLITE_TRANSIENT ((void (*)(void *))-1)

extern int sqlite3_create_function(sqlite3 *db, const char *zFunctionName, int nArg, int eTextRep, void *pApp,
                                   void (*xFunc)(sqlite3_context *, int, sqlite3_value **),
                                   void (*xStep)(sqlite3_context *, int, sqlite3_value **),
                                   void (*xFinal)(sqlite3_context *));
extern int sqlite3_value_type(sqlite3_value *value);
extern double sqlite3_value_double(sqlite3_value *value);
extern const unsigned char *sqlite3_value_text(sqlite3_value *value);
extern int sqlite3_value_bytes(sqlite3_value *value);
extern void sqlite3_result_value(sqlite3_context *context, sqlite3_value *value);
extern void sqlite3_result_null(sqlite3_context *context);
extern void sqlite3_result_text(sqlite3_context *context, const char *text, int length, void (*destructor)(void *));
extern void sqlite3_result_error_nomem(sqlite3_context *context);

/* Whether two values are equal as DECODE compares them: NULL matches only NULL, two numbers
 * compare as numbers, anything else compares as text. */
static int decode_values_equal(sqlite3_value *a, sqlite3_value *b)
{
    int typeA = sqlite3_value_type(a);
    int typeB = sqlite3_value_type(b);
    if (typeA == SQLITE_NULL || typeB == SQLITE_NULL) {
        return typeA == typeB;
    }
    if ((typeA == SQLITE_INTEGER || typeA == SQLITE_FLOAT) && (typeB == SQLITE_INTEGER || typeB == SQLITE_FLOAT)) {
        return sqlite3_value_double(a) == sqlite3_value_double(b);
    }
    const unsigned char *textA = sqlite3_value_text(a);
    int lengthA = sqlite3_value_bytes(a);
    const unsigned char *textB = sqlite3_value_text(b);
    int lengthB = sqlite3_value_bytes(b);
    return lengthA == lengthB && memcmp(textA, textB, (size_t)lengthA) == 0;
}

static void decode_function(sqlite3_context *context, int argc, sqlite3_value **argv)
{
    int i;
    for (i = 1; i + 1 < argc; i += 2) {
        if (decode_values_equal(argv[0], argv[i])) {
            sqlite3_result_value(context, argv[i + 1]);
            return;
        }
    }
    /* an even argument count leaves the last one as the default */
    if (argc % 2 == 0) {
        sqlite3_result_value(context, argv[argc - 1]);
    } else {
        sqlite3_result_null(context);
    }
}

static void concat_function(sqlite3_context *context, int argc, sqlite3_value **argv)
{
    size_t total = 0;
    int i;
    for (i = 0; i < argc; i++) {
        if (sqlite3_value_type(argv[i]) != SQLITE_NULL) {
            sqlite3_value_text(argv[i]);
            total += (size_t)sqlite3_value_bytes(argv[i]);
        }
    }
    char *joined = malloc(total + 1);
    if (joined == NULL) {
        sqlite3_result_error_nomem(context);
        return;
    }
    size_t position = 0;
    for (i = 0; i < argc; i++) {
        if (sqlite3_value_type(argv[i]) != SQLITE_NULL) {
            const unsigned char *text = sqlite3_value_text(argv[i]);
            size_t length = (size_t)sqlite3_value_bytes(argv[i]);
            memcpy(joined + position, text, length);
            position += length;
        }
    }
    sqlite3_result_text(context, joined, (int)position, SQLITE_TRANSIENT);
    free(joined);
}

/* Entry point that sqlite3_load_extension calls when the DSN's LoadExt names this library. */
int sqlite3_extension_init(sqlite3 *db, char **errorMessage, const sqlite3_api_routines *api)
{
    int rc = sqlite3_create_function(db, "DECODE", -1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, NULL, decode_function, NULL, NULL);
    if (rc == SQLITE_OK) {
        rc = sqlite3_create_function(db, "CONCAT", -1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, NULL, concat_function, NULL, NULL);
    }
    return rc;
}
