/*
 * Login reply with the user record, a result text and a success flag.
 */
namespace QuareVio.Model
{
    public class UserLoginResponse
    {
        public User data;
        public string result;
        public bool isSuccess;
    }
}
