using System.Linq;

public partial class ResetPassword
{
    // The rules HandlePasswordChange states: 8-100 characters, upper and lower case letters, at least 2 digits, a special character, no spaces.
    private bool ValidatePassword(string password)
    {
        return password != null && password.Length >= 8 && password.Length <= 100 && !password.Any(char.IsWhiteSpace) && password.Any(char.IsUpper) && password.Any(char.IsLower)
            && password.Count(char.IsDigit) >= 2 && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
    }
}
