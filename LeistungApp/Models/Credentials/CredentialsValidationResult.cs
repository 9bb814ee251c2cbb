namespace LeistungApp.Models.Credentials
{
    /// <summary>
    /// Outcome of checking the saved login and licence.
    /// </summary>
    public enum CredentialsValidationResult
    {
        Unknown,
        NotAuthenticated,
        TooEarly,
        Failed,
        InvalidUsernamePassword,
        InvalidLicense,
        Valid
    }
}
