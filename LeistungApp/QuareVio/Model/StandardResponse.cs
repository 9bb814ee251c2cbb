/*
 * Result text and success flag returned by UserHelpers.PasswordLost.
 */
namespace QuareVio.Model
{
    public class StandardResponse
    {
        public string result;
        public bool isSuccess;
    }
}
