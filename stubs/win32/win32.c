/*
 * Stand-in for the Windows DLLs (imagehlp, shlwapi, kernel32, user32, MAPI32) that the Win32
 * class in src/BackupScheduler/Scheduler.cs and Mail.cs call. Mono maps them here through the
 * dllmap entries of App.config. Ansi strings arrive as UTF-8.
 */
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <time.h>
#include <unistd.h>

#define MAX_PATH 260
#define FILE_ATTRIBUTE_DIRECTORY 0x10

/* A copy of the path with '\' turned into '/'; the caller frees it. */
static char *unixpath(const char *s)
{
	char *p = strdup(s ? s : ""), *q;
	for (q = p; *q; q++)
		if (*q == '\\') *q = '/';
	return p;
}

/* imagehlp: creates every folder up to the last separator. Nonzero on success. */
int MakeSureDirectoryPathExists(const char *dirPath)
{
	struct stat st;
	char *p, *q;
	int ok = 1;

	if (!dirPath) return 0;
	p = unixpath(dirPath);
	for (q = p; *q && ok; q++) {
		if (*q != '/' || q == p) continue;
		*q = 0;
		if (mkdir(p, 0777) != 0 && (errno != EEXIST || stat(p, &st) != 0 || !S_ISDIR(st.st_mode)))
			ok = 0;
		*q = '/';
	}
	free(p);
	return ok;
}

/* shlwapi PathRemoveFileSpec: "C:\a\b" -> "C:\a", "C:\b" -> "C:\", "\b" -> "\". */
static void removefilespec(char *p)
{
	char *s = strrchr(p, '\\');
	if (!s) p[0] = 0;
	else if (s == p || (s == p + 2 && p[1] == ':')) s[1] = 0;
	else *s = 0;
}

/* shlwapi PathCommonPrefix: length of the common leading components, case-insensitive. */
static int commonprefix(const char *a, const char *b)
{
	int i = 0, n = 0;
	int unca = a[0] == '\\' && a[1] == '\\', uncb = b[0] == '\\' && b[1] == '\\';

	if (unca != uncb) return 0;
	if (unca) i = 2;
	else if (a[0] == '\\' && b[0] == '\\') i = n = 1;	/* the Unix root "/" */
	for (;; i++) {
		if ((!a[i] || a[i] == '\\') && (!b[i] || b[i] == '\\') && i > 0) n = i;
		if (!a[i] || tolower((unsigned char)a[i]) != tolower((unsigned char)b[i])) break;
	}
	return n == 2 && isalpha((unsigned char)a[0]) && a[1] == ':' ? 3 : n;	/* a drive "C:" keeps its '\' */
}

/* shlwapi: relative path from one path to another, in Windows form (".\sub\a.txt", "..\x"). */
int PathRelativePathTo(char *path, const char *from, uint32_t attrFrom, const char *to, uint32_t attrTo)
{
	char f[MAX_PATH], t[MAX_PATH], out[MAX_PATH * 4] = "";
	const char *pf, *pt;
	int n, i;

	if (!path || !from || !to) return 0;
	*path = 0;
	snprintf(f, sizeof f, "%s", from);
	snprintf(t, sizeof t, "%s", to);
	for (i = 0; f[i]; i++) if (f[i] == '/') f[i] = '\\';
	for (i = 0; t[i]; i++) if (t[i] == '/') t[i] = '\\';
	pt = strdup(t);
	if (!(attrFrom & FILE_ATTRIBUTE_DIRECTORY)) removefilespec(f);
	if (!(attrTo & FILE_ATTRIBUTE_DIRECTORY)) removefilespec(t);
	if (!(n = commonprefix(f, t))) { free((void *)pt); return 0; }

	/* One ".." for each component of "from" below the common part */
	pf = f + n;
	if (!*pf) strcpy(out, ".");
	if (*pf == '\\') pf++;
	while (*pf) {
		while (*pf && *pf != '\\') pf++;
		if (*pf) pf++;
		strcat(out, *pf ? "..\\" : "..");
	}
	/* Then the rest of "to", file name included */
	if (pt[n]) strcat(out, pt + n - (pt[n] != '\\'));
	free((void *)pt);
	if (strlen(out) >= 256) return 0;	/* the callers' buffers hold 256 */
	strcpy(path, out);
	return 1;
}

/* Reads a whole file; "" when it does not exist. The caller frees it. */
static char *readfile(const char *file)
{
	char *p = unixpath(file), *buf;
	FILE *fp = fopen(p, "rb");
	long len = 0;

	free(p);
	if (fp && fseek(fp, 0, SEEK_END) == 0) len = ftell(fp), rewind(fp);
	buf = calloc(1, len + 1);
	if (fp) {
		len = fread(buf, 1, len, fp);
		buf[len] = 0;
		fclose(fp);
	}
	return buf;
}

/* Trims blanks in place and returns the start. */
static char *trim(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t') s++;
	e = s + strlen(s);
	while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r')) *--e = 0;
	return s;
}

/*
 * Walks the INI text line by line. For each line it reports whether it is in the section,
 * whether it is a section header, and the key and value of a "key=value" line (cut out of
 * work, a copy of text). Returns the line count.
 */
typedef struct { char *start; int len; int header; int insection; char *key; char *value; } iniline;

static int parseini(const char *text, char *work, const char *section, iniline **lines)
{
	int n = 0, cap = 16, in = 0;
	const char *p = text;

	*lines = malloc(cap * sizeof(iniline));
	while (*p) {
		char *e = strchr(p, '\n'), *line, *eq;
		int len = e ? (int)(e - p + 1) : (int)strlen(p);
		iniline *l;

		if (n == cap) *lines = realloc(*lines, (cap *= 2) * sizeof(iniline));
		l = &(*lines)[n++];
		memset(l, 0, sizeof *l);
		l->start = (char *)p;
		l->len = len;
		line = work + (p - text);
		line[strcspn(line, "\r\n")] = 0;
		line = trim(line);
		if (*line == '[') {
			char *close = strchr(line, ']');
			if (close) *close = 0;
			in = strcasecmp(trim(line + 1), section) == 0;
			l->header = 1;
		} else if (in && (eq = strchr(line, '='))) {
			*eq = 0;
			l->key = trim(line);
			l->value = trim(eq + 1);
		}
		l->insection = in;
		p += len;
	}
	return n;
}

/* kernel32: the value of a key, else the default. Returns the characters copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
	char *text = readfile(file), *work = strdup(text), *val = NULL, *dcopy = NULL;
	iniline *lines = NULL;
	int n = 0, i, len;

	if (!buf || size <= 0) n = -1;
	else if (section && key) n = parseini(text, work, section, &lines);
	for (i = 0; i < n && !val; i++)
		if (lines[i].key && strcasecmp(lines[i].key, key) == 0) val = lines[i].value;
	len = 0;
	if (val) {
		/* A value in matching quotes loses them */
		len = strlen(val);
		if (len >= 2 && (val[0] == '"' || val[0] == '\'') && val[len - 1] == val[0]) val[--len] = 0, val++, len--;
	} else if (n >= 0) {
		/* The default loses its trailing blanks */
		val = trim(dcopy = strdup(def ? def : ""));
		len = strlen(val);
	}
	if (len > size - 1) {
		len = size - 1;
		while (len > 0 && ((unsigned char)val[len] & 0xC0) == 0x80) len--;	/* whole UTF-8 characters */
	}
	if (n >= 0) memcpy(buf, val, len), buf[len] = 0;
	free(lines);
	free(dcopy);
	free(work);
	free(text);
	return len;
}

/* kernel32: the integer value of a key, else the default. */
unsigned int GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
	char buf[64];
	if (GetPrivateProfileString(section, key, "", buf, sizeof buf, file) == 0) return def;
	return (unsigned int)strtol(buf, NULL, 10);
}

/*
 * kernel32: sets a key, making the file, section and key as needed. A NULL value deletes the
 * key, a NULL key the whole section. Nonzero on success. C# declares a 64-bit return.
 */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	char *text, *work, *path;
	iniline *lines;
	int n, i, last = -1, done = 0;
	FILE *fp;

	if (!section || !file) return 0;
	text = readfile(file);
	work = strdup(text);
	n = parseini(text, work, section, &lines);
	path = unixpath(file);
	fp = fopen(path, "wb");
	free(path);
	if (!fp) { free(lines); free(work); free(text); return 0; }
	for (i = 0; i < n; i++) if (lines[i].insection && (lines[i].header || lines[i].key)) last = i;
	for (i = 0; i < n; i++) {
		iniline *l = &lines[i];
		if (l->insection && !key) continue;
		if (l->key && key && strcasecmp(l->key, key) == 0 && !done) {
			if (value) fprintf(fp, "%s=%s\n", l->key, value);
			done = 1;
			continue;
		}
		fwrite(l->start, 1, l->len, fp);
		if (i == n - 1 && l->len && l->start[l->len - 1] != '\n') fputc('\n', fp);
		if (i == last && key && value && !done) {
			fprintf(fp, "%s=%s\n", key, value);
			done = 1;
		}
	}
	if (last < 0 && key && value) fprintf(fp, "[%s]\n%s=%s\n", section, key, value);
	free(lines);
	free(work);
	free(text);
	return fclose(fp) == 0;
}

/* kernel32: free and total bytes of the disk holding a folder. Nonzero on success. */
int GetDiskFreeSpaceEx(const char *dir, int64_t *freeAvailable, int64_t *total, int64_t *totalFree)
{
	struct statvfs sv;
	char *p = unixpath(dir ? dir : ".");
	int ok = statvfs(p, &sv) == 0;

	free(p);
	if (!ok) return 0;
	if (freeAvailable) *freeAvailable = (int64_t)sv.f_bavail * sv.f_frsize;
	if (total) *total = (int64_t)sv.f_blocks * sv.f_frsize;
	if (totalFree) *totalFree = (int64_t)sv.f_bfree * sv.f_frsize;
	return 1;
}

/* user32: there is no window-manager menu here, so no menu handle and nothing appended. */
void *GetSystemMenu(void *hwnd, int revert)
{
	return NULL;
}

int AppendMenu(void *menu, int flags, uint32_t id, const char *item)
{
	return 0;
}

/* Simple MAPI, laid out as Mail.cs declares it: ULONG is 4 bytes, pointers 8. */
typedef struct { uint32_t reserved; uint32_t recipClass; char *name; char *address; uint32_t eidSize; void *entryID; } MapiRecipDesc;
typedef struct { uint32_t reserved; uint32_t flags; uint32_t position; char *pathName; char *fileName; void *fileType; } MapiFileDesc;
typedef struct {
	uint32_t reserved; char *subject; char *noteText; char *messageType; char *dateReceived; char *conversationID;
	uint32_t flags; MapiRecipDesc *originator; uint32_t recipCount; MapiRecipDesc *recips; uint32_t fileCount; MapiFileDesc *files;
} MapiMessage;

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11
#define MAPI_E_INVALID_RECIPS 25

/* Copies a file to a new one. Nonzero on success. */
static int copyfile(const char *from, const char *to)
{
	char buf[65536], *p = unixpath(from);
	FILE *in = fopen(p, "rb"), *out = in ? fopen(to, "wb") : NULL;
	size_t n;
	int ok = out != NULL;

	free(p);
	while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0)
		ok = fwrite(buf, 1, n, out) == n;
	if (in && ferror(in)) ok = 0;
	if (in) fclose(in);
	if (out && fclose(out) != 0) ok = 0;
	return ok;
}

/*
 * MAPI32: the default mail client is a host program. This one writes each message to a new
 * text file in the folder named by MAPI_OUTBOX (default $HOME/mapi-outbox):
 *   To: <address>          one line per recipient (Cc:/Bcc: for those classes)
 *   Subject: <subject>
 *   Attachment: <path>     one line per attached file: its copy in a folder named as the message
 *   <empty line>
 *   <body>
 * As a mail client does, it takes each attachment into the message during the call, so the
 * caller may delete its file afterwards; an attachment that cannot be read fails the call.
 */
uint32_t MAPISendMail(uintptr_t session, uintptr_t uiParam, MapiMessage *msg, uint32_t flags, uint32_t reserved)
{
	static const char *classes[] = { "From", "To", "Cc", "Bcc" };
	static unsigned counter = 0;
	char dir[MAX_PATH * 4], name[MAX_PATH * 5], copy[MAX_PATH * 7];
	const char *env = getenv("MAPI_OUTBOX"), *home = getenv("HOME");
	time_t now = time(NULL);
	FILE *fp = NULL;
	struct stat st;
	uint32_t i;
	int fd, ok = 1;

	if (!msg) return MAPI_E_FAILURE;
	if (msg->recipCount == 0) return MAPI_E_INVALID_RECIPS;
	for (i = 0; i < msg->fileCount; i++) {
		char *p = unixpath(msg->files[i].pathName);
		int readable = stat(p, &st) == 0 && S_ISREG(st.st_mode) && access(p, R_OK) == 0;
		free(p);
		if (!readable) return MAPI_E_ATTACHMENT_NOT_FOUND;
	}
	if (env && *env) snprintf(dir, sizeof dir, "%s/", env);
	else snprintf(dir, sizeof dir, "%s/mapi-outbox/", home ? home : ".");
	if (!MakeSureDirectoryPathExists(dir)) return MAPI_E_FAILURE;
	do {
		snprintf(name, sizeof name, "%smail-%ld-%d-%04u.txt", dir, (long)now, (int)getpid(), ++counter);
		fd = open(name, O_WRONLY | O_CREAT | O_EXCL, 0666);
	} while (fd < 0 && errno == EEXIST);
	if (fd < 0 || !(fp = fdopen(fd, "w"))) return MAPI_E_FAILURE;

	for (i = 0; i < msg->recipCount; i++) {
		MapiRecipDesc *r = &msg->recips[i];
		const char *a = r->address && *r->address ? r->address : (r->name ? r->name : "");
		if (strncasecmp(a, "SMTP:", 5) == 0) a += 5;
		fprintf(fp, "%s: %s\n", classes[r->recipClass < 4 ? r->recipClass : 1], a);
	}
	fprintf(fp, "Subject: %s\n", msg->subject ? msg->subject : "");
	name[strlen(name) - 4] = 0;	/* the attachments' folder: the message's name without ".txt" */
	for (i = 0; i < msg->fileCount && ok; i++) {
		MapiFileDesc *f = &msg->files[i];
		const char *base = f->fileName && *f->fileName ? f->fileName : f->pathName, *s;
		for (s = base; *s; s++) if (*s == '/' || *s == '\\') base = s + 1;
		snprintf(copy, sizeof copy, "%s/%s", name, base);
		ok = MakeSureDirectoryPathExists(copy) && copyfile(f->pathName, copy);
		fprintf(fp, "Attachment: %s\n", copy);
	}
	fprintf(fp, "\n%s", msg->noteText ? msg->noteText : "");
	return fclose(fp) == 0 && ok ? SUCCESS_SUCCESS : MAPI_E_FAILURE;
}
