/*
 * Stands in for wininet.dll (Windows Internet API): the calls that the launcher (004
 * Updater.cs, HttpRequest.cs, SpeedTester.cs) and the client (003 LoginManager.cs) make through
 * their WinINet.cs, done as plain HTTP/1.0 over TCP to the host and port given (no proxy, no
 * TLS, no cache). HttpSendRequest connects, sends the request with its body, reads the whole
 * response and keeps it; HttpQueryInfo gives its status code, InternetReadFile its body.
 * Mapped by <dllmap dll="i:wininet.dll" target="libwininet.so" /> in each exe's .config.
 * Strings come as UTF-8 (CharSet.Auto under Mono on Linux); the names are the plain ones the
 * declarations use. dwFlags of HttpOpenRequest is long in 004 and int in 003: both arrive in
 * one register, and the flags are not used here. Errors are WinINet codes put in errno, which
 * Mono keeps as the last Win32 error of calls declared SetLastError = true.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define ERROR_CANCELLED 1223
#define ERROR_INTERNET_NAME_NOT_RESOLVED 12007
#define ERROR_INTERNET_INCORRECT_HANDLE_STATE 12019
#define ERROR_INTERNET_CANNOT_CONNECT 12029
#define ERROR_INTERNET_CONNECTION_ABORTED 12030
#define ERROR_HTTP_HEADER_NOT_FOUND 12150
#define ERROR_HTTP_INVALID_SERVER_RESPONSE 12152
#define HTTP_QUERY_STATUS_CODE 19
#define HTTP_QUERY_FLAG_NUMBER 0x20000000

/* One kind of handle for all three levels: session (agent), connection (host, port) and
   request (verb, path, and the response once sent). */
typedef struct Handle
{
    struct Handle *parent;
    char *text;
    char *path;
    int port;
    int status;
    char *response;
    size_t length, position;
} Handle;

static Handle *NewHandle(Handle *parent, const char *text)
{
    Handle *h = calloc(1, sizeof(Handle));
    h->parent = parent;
    h->text = strdup(text ? text : "");
    return h;
}

void *InternetOpen(const char *agent, int accessType, const char *proxy, const char *proxyBypass, int flags)
{
    return NewHandle(NULL, agent);
}

void *InternetConnect(Handle *session, const char *host, int port, const char *user, const char *password,
    int service, int flags, void *context)
{
    Handle *h = NewHandle(session, host);
    h->port = port ? port : 80;
    return h;
}

void *HttpOpenRequest(Handle *connection, const char *verb, const char *path, const char *version,
    const char *referrer, void *acceptTypes, unsigned int flags, void *context)
{
    Handle *h = NewHandle(connection, verb && *verb ? verb : "GET");
    h->path = strdup(path && *path ? path : "/");
    return h;
}

static int Fail(int error)
{
    errno = error;
    return 0;
}

static int SendAll(int fd, const char *data, size_t length)
{
    while (length > 0)
    {
        ssize_t n = send(fd, data, length, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            return 0;
        data += n;
        length -= n;
    }
    return 1;
}

int HttpSendRequest(Handle *request, const char *headers, int headersLength, const char *body, int bodyLength)
{
    Handle *connection = request->parent;
    struct addrinfo hints = { 0 }, *addresses, *a;
    char port[16], *head, *end;
    int fd = -1, headLength, ok;
    struct timeval timeout = { 60, 0 };

    free(request->response);
    request->response = NULL;
    request->length = request->position = 0;

    hints.ai_socktype = SOCK_STREAM;
    snprintf(port, sizeof port, "%d", connection->port);
    if (getaddrinfo(connection->text, port, &hints, &addresses) != 0)
        return Fail(ERROR_INTERNET_NAME_NOT_RESOLVED);
    for (a = addresses; a != NULL; a = a->ai_next)
    {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd >= 0 && connect(fd, a->ai_addr, a->ai_addrlen) == 0)
            break;
        if (fd >= 0)
            close(fd);
        fd = -1;
    }
    freeaddrinfo(addresses);
    if (fd < 0)
        return Fail(ERROR_INTERNET_CANNOT_CONNECT);
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &timeout, sizeof timeout);

    /* headersLength -1 means the headers end at their terminating zero. */
    if (headers == NULL)
        headersLength = 0;
    else if (headersLength < 0)
        headersLength = strlen(headers);
    if (body == NULL)
        bodyLength = 0;
    headLength = asprintf(&head, "%s %s HTTP/1.0\r\nHost: %s:%d\r\nUser-Agent: %s\r\nContent-Length: %d\r\n%.*s%s\r\n",
        request->text, request->path, connection->text, connection->port, connection->parent->text, bodyLength,
        headersLength, headers ? headers : "",
        headersLength > 0 && headers[headersLength - 1] != '\n' ? "\r\n" : "");
    ok = headLength > 0 && SendAll(fd, head, headLength) && SendAll(fd, body, bodyLength);
    free(head);

    /* HTTP/1.0: the response ends when the server closes the connection. */
    while (ok)
    {
        ssize_t n;
        if (request->length % 65536 == 0)
            request->response = realloc(request->response, request->length + 65536 + 1);
        n = recv(fd, request->response + request->length, 65536 - request->length % 65536, 0);
        /* Mono's runtime signals (garbage collection) interrupt blocking calls: try again. */
        if (n < 0 && errno == EINTR)
            continue;
        if (n < 0)
            ok = 0;
        else if (n == 0)
            break;
        else
            request->length += n;
    }
    close(fd);
    if (!ok)
        return Fail(ERROR_INTERNET_CONNECTION_ABORTED);

    request->response[request->length] = 0;
    if (sscanf(request->response, "HTTP/%*s %d", &request->status) != 1)
        return Fail(ERROR_HTTP_INVALID_SERVER_RESPONSE);
    end = strstr(request->response, "\r\n\r\n");
    request->position = end ? (size_t)(end + 4 - request->response) : request->length;
    return 1;
}

/* The callers ask only for the status code as a number into an int buffer. */
int HttpQueryInfo(Handle *request, int infoLevel, int *buffer, int *bufferLength, int *index)
{
    if (request->response == NULL)
        return Fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    if ((infoLevel & 0xFFFF) != HTTP_QUERY_STATUS_CODE || !(infoLevel & HTTP_QUERY_FLAG_NUMBER))
        return Fail(ERROR_HTTP_HEADER_NOT_FOUND);
    *buffer = request->status;
    *bufferLength = sizeof(int);
    return 1;
}

/* Fills the buffer as far as the body goes; 0 bytes read means the body has ended. */
int InternetReadFile(Handle *request, char *buffer, int toRead, int *read)
{
    size_t n;
    if (request->response == NULL)
        return Fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    n = request->length - request->position;
    if (toRead >= 0 && n > (size_t)toRead)
        n = toRead;
    memcpy(buffer, request->response + request->position, n);
    request->position += n;
    *read = n;
    return 1;
}

/* Called on HTTP 407 (proxy login). There is no proxy here, so no login to ask for: the
   answer is the one for a dialog the user cancelled. */
int InternetErrorDlg(void *window, Handle *request, int error, int flags, void **data)
{
    return ERROR_CANCELLED;
}

int InternetCloseHandle(Handle *h)
{
    if (h == NULL)
        return Fail(6);
    free(h->text);
    free(h->path);
    free(h->response);
    free(h);
    return 1;
}
