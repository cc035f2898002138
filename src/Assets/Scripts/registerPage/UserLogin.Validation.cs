using System.Linq;

public partial class UserLogin
{
    // Sign-up's password rules (UserSignUp): at least 8 characters, with upper and lower case letters, a digit and a special character.
    private bool ValidatePassword(string password)
    {
        return password != null && password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower)
            && password.Any(char.IsDigit) && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
    }
}
