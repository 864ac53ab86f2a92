/*
 * Holds login data: Token and ErrorModel use the OAuth 2.0 token and error field names, and
 * LoginResponseModel pairs an IsSuccess flag with token text or an ErrorModel.
 */
namespace RennoNia.Models.Core
{
    public class Token
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public long expires_in { get; set; }
        public string employee_id { get; set; }
    }

    public class ErrorModel
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }

    public class LoginResponseModel
    {
        public bool IsSuccess { get; set; }
        public string Token { get; set; }
        public ErrorModel Error { get; set; }
    }
}
