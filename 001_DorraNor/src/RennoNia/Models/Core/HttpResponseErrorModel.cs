/*
 * Carries one Message string describing an HTTP response error.
 */
namespace RennoNia.Models.Core
{
    public class HttpResponseErrorModel
    {
        public string Message { get; set; }
    }
}
