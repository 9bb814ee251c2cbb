/*
 * JSON body for UserHelpers.Login, serialized with exactly these field names.
 */
namespace QuareVio.Model
{
    public class UserLoginRequest
    {
        public string username;
        public string password;
    }
}
