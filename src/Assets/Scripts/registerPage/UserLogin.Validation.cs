using System.Linq;

public partial class UserLogin
{
    // The rules HandlePasswordChange states: 8-100 characters, upper and lower case letters, a digit, a special character, no spaces.
    private bool ValidatePassword(string password)
    {
        return password != null && password.Length >= 8 && password.Length <= 100 && !password.Any(char.IsWhiteSpace) && password.Any(char.IsUpper) && password.Any(char.IsLower)
            && password.Any(char.IsDigit) && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
    }
}
