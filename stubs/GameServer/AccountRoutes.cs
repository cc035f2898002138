// Stand-in for the game backend's account routes: sign-up with a mailed code, login, password reset, wallet login.
using System;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    public static partial class GameServer
    {
        static readonly Regex emailRule = new Regex(@"^[^\s@]+@[^\s@]+\.[^\s@]+$");

        static void MapAccounts(WebApplication a)
        {
            Map(a, "POST", "/api/public/v0/sign-up", false, c => SignUp(c, true));
            Map(a, "POST", "/api/public/v0/verify-otp", false, VerifyOtp);
            Map(a, "POST", "/api/public/v0/login", false, Login);
            Map(a, "POST", "/api/public/v0/forgot-password", false, ForgotPassword);
            Map(a, "POST", "/api/public/v0/verify-reset-password-otp", false, VerifyResetCode);
            Map(a, "POST", "/api/public/v0/reset-password", false, ResetPassword);
            Map(a, "POST", "/api/public/v0/login-with-thirdweb", false, WalletLogin);
            // AuthManager's older form (baseUrl + "/signUp", "/login"): registers without a code.
            Map(a, "POST", "/signUp", false, c => SignUp(c, false));
            Map(a, "POST", "/login", false, Login);
        }

        static IResult SignUp(Call c, bool withCode)
        {
            string email = c["email"].Trim(), password = c["password"], username = c["username"].Trim();
            if (!emailRule.IsMatch(email)) return Say(400, "Invalid email address");
            if (password.Length < 8) return Say(400, "Password must be at least 8 characters long");
            if (username == "") username = email.Split('@')[0];
            var p = Store.ByEmail(email);
            if (p != null && p.Verified) return Say(409, "This email is already registered");
            var other = Store.ByUsername(username);
            if (other != null && other != p) return Say(409, "This username is already taken");
            p ??= Store.CreatePlayer(email, username, null);
            p.Username = username;
            p.SetPassword(password);
            if (!withCode)
            {
                p.Verified = true;
                return Say(200, "User registered successfully");
            }
            Store.SendCode(p, "sign-up");
            return Say(200, "Registration successful, a verification code was sent to " + email);
        }

        static IResult VerifyOtp(Call c)
        {
            var p = Store.ByEmail(c["email"].Trim());
            if (p == null) return Say(404, "User not found");
            if (p.Verified) return Say(400, "User is already verified");
            string refused = p.UseCode("sign-up", c["otp"].Trim());
            if (refused != null) return Say(400, refused);
            p.Verified = true;
            return Say(200, "User verified successfully");
        }

        static IResult Login(Call c)
        {
            var p = Store.ByEmail(c["email"].Trim());
            if (p == null || !p.CheckPassword(c["password"])) return Say(401, "Invalid email or password");
            if (!p.Verified) return Say(403, "Please verify your email before logging in");
            return Json(200, Store.Reply(p, "Login successful", Store.IssueToken(p)));
        }

        static IResult ForgotPassword(Call c)
        {
            var p = Store.ByEmail(c["email"].Trim());
            if (p == null || !p.Verified) return Say(404, "User not found");
            Store.SendCode(p, "password reset");
            return Say(200, "A verification code was sent to " + p.Email);
        }

        static IResult VerifyResetCode(Call c)
        {
            var p = Store.ByEmail(c["email"].Trim());
            if (p == null || !p.Verified) return Say(404, "User not found");
            string refused = p.UseCode("password reset", c["otp"].Trim());
            if (refused != null) return Say(400, refused);
            p.ResetAllowedUntil = DateTime.UtcNow + Store.CodeLifetime;
            return Say(200, "Code verified, you can now set a new password");
        }

        static IResult ResetPassword(Call c)
        {
            var p = Store.ByEmail(c["email"].Trim());
            if (p == null || !p.Verified) return Say(404, "User not found");
            if (DateTime.UtcNow > p.ResetAllowedUntil) return Say(403, "Verify the reset code first");
            if (c["password"].Length < 8) return Say(400, "Password must be at least 8 characters long");
            p.SetPassword(c["password"]);
            p.ResetAllowedUntil = default;
            Store.RevokeTokens(p);
            return Say(201, "Password reset successfully");
        }

        /// <summary>Finds the player by wallet address, or creates one (201), and logs them in.</summary>
        static IResult WalletLogin(Call c)
        {
            string address = c["address"].Trim();
            if (address == "") return Say(400, "Wallet address is required");
            var p = Store.ByWallet(address);
            bool created = p == null;
            if (created)
            {
                p = Store.CreatePlayer(null, "racer_" + address.Substring(Math.Max(0, address.Length - 6)).ToLowerInvariant(), address);
                p.Verified = true;
            }
            int code = created ? 201 : 200;
            return Json(code, Store.Reply(p, created ? "Player created" : "Login successful", Store.IssueToken(p), code));
        }
    }
}
