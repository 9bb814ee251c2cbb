/*
 * JSON body for UserHelpers.PasswordLost, which sets only the name or email field.
 */
namespace QuareVio.Model
{
    public class UserPasswordLostRequest
    {
        public string userName_or_email;
        public bool send2sms;
    }
}
