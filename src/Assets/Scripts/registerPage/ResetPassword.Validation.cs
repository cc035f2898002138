using System.Linq;

public partial class ResetPassword
{
    // Sign-up's password rules (UserSignUp), so that a reset password is one sign-up and login accept.
    private bool ValidatePassword(string password)
    {
        return password != null && password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower)
            && password.Any(char.IsDigit) && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
    }
}
