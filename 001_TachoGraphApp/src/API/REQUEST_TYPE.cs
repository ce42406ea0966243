/*
 * HTTP verbs as an enum, numbered implicitly from GET 0 to DELETE 3.
 */
namespace TachoGraphApp.API
{
    public enum REQUEST_TYPE
    {
        GET,

        POST,

        PUT,

        DELETE,
    }
}
