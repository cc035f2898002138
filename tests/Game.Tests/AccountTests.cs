/*
 * Drives the account screens end to end: each test builds the login scene or its own form scene,
 * types into named fields, clicks named buttons and waits on conditions. It then checks both the
 * UI and the in-process GameServer.Store that answers the requests. Helpers read the store's
 * outbox for the mailed verification code and create a ready-made verified player, holding a lock
 * on GameServer.Store while they touch it. Tests also check what the client keeps in PlayerPrefs
 * after login, logout and a restart. One test points the server URL at an unreachable address to
 * see the failure messages.
 */
using System.Linq;
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : EngineTest
{
    /// <summary>
    /// The true argument makes the search include inactive objects, so a name counts as shown only
    /// when some object with it is active in the hierarchy; an object that exists but is hidden
    /// gives false.
    /// </summary>
    static bool Shown(string name) => Object.FindObjectsOfType<Transform>(true).Any(t => t.name == name && t.gameObject.activeInHierarchy);

    static TMP_InputField Field(string name) => SceneBuilder.Find<TMP_InputField>(name);

    /// <summary>The code last "mailed" by the server, or a wrong one.</summary>
    static string Code(int shift = 0)
    {
        // Takes the last six characters of the newest outbox message as the code, adds shift and
        // wraps within six digits, so a nonzero shift always gives a wrong code: with 999999 and
        // shift 1, (999999 + 1) % 1000000 = 0 gives "000000".
        lock (GameServer.Store) return ((int.Parse(GameServer.Store.Outbox.Last().text[^6..]) + shift) % 1000000).ToString("D6");
    }

    static void TypeCode(string boxes, string code)
    {
        // Types one digit into each box named prefix1 to prefix6, so code must hold at least six
        // characters.
        for (int i = 0; i < 6; i++) Type(boxes + (i + 1), code[i].ToString());
    }

    static Player Racer()
    {
        lock (GameServer.Store)
        {
            // A player who is already verified and has a known password, so login tests can skip
            // sign-up; callers compare the returned object by identity with what the store later
            // finds by token or id.
            var player = GameServer.Store.CreatePlayer("racer@example.com", "racer", null);
            player.Verified = true;
            player.SetPassword("Secret#123");
            return player;
        }
    }

    static void Start()
    {
        // Steps the engine once after building, before any test types into the screen.
        FirstScreen.Build();
        Engine.Step();
    }

    static void LogInWith(string email, string password)
    {
        Type("LoginEmail", email);
        Type("LoginPassword", password);
        Click("LoginButton");
    }

    [Fact]
    public void SignUpWithTheMailedCodeThenLogInFetchesThePlayer()
    {
        Start();
        Click("OpenSignUpButton");
        Engine.Step();
        Type("SignUpUsername", "newbie");
        Type("SignUpEmail", "new@example.com");
        Type("SignUpPassword", "Abcdef1!");
        Type("SignUpConfirmPassword", "Abcdef1!");
        // The sign-up button turns interactable only once all four fields hold valid, matching
        // values.
        Assert.True(SceneBuilder.Find<Button>("SignUpButton").interactable);
        Click("SignUpButton");
        // The OTP canvas appears only after the server answers the sign-up request, hence a wait
        // rather than a fixed step.
        WaitFor(() => Shown("OTPCanvas"));
        Engine.Step();

        // Typing one digit moves the focus to the next box by itself.
        Type("Otp1", "9");
        Assert.True(Field("Otp2").isFocused);
        // Code(1) is one off the mailed code, so this first attempt must fail before the right
        // code is tried.
        TypeCode("Otp", Code(1));
        Click("VerifyOtpButton");
        WaitFor(() => Text("OtpStatus").StartsWith("User Verification Failed"));
        TypeCode("Otp", Code());
        Click("VerifyOtpButton");
        // A correct code closes sign-up and shows a message over the login canvas.
        WaitFor(() => !Shown("SignUpCanvas"));
        Assert.Equal("User Verified Successfully!!", Text("MessageText"));
        Assert.True(Shown("LoginCanvas"));
        Click("CloseMessageButton");
        Engine.Step();
        // The message panel is an instantiated clone; after closing, no active copy of it remains.
        Assert.False(Shown("MessageCanvas(Clone)"));

        LogInWith("new@example.com", "Abcdef1!");
        Assert.True(Shown("GearLoading"));
        // Login fetches both the user details and the progress that unlocks the first City level;
        // waiting for both keeps the reads of DataHolder and LevelHolder below stable.
        WaitFor(() => GameDataManager.instance.DataHolder?.message == "User details" && New_LevelManager.Instance.LevelHolder.City[0].unlocked);
        Player player = GameServer.Store.ByEmail("new@example.com");
        Assert.Equal("newbie", GameDataManager.instance.DataHolder.data.username);
        Assert.Equal("Finish in position 3 or better", New_LevelManager.Instance.LevelHolder.City[0].objective[0].objectiveString);
        // The token kept in PlayerPrefs must resolve to the very player who signed up.
        Assert.Same(player, GameServer.Store.ByToken(PlayerPrefs.GetString("Token")));
        // After loading, the login and gear-loading screens are gone, and no "Pass" key was
        // written to PlayerPrefs.
        Assert.False(Shown("LoginCanvas") || Shown("GearLoading") || PlayerPrefs.HasKey("Pass"));
    }

    [Fact]
    public void FormRulesHoldTheRequestsBack()
    {
        Start();
        Click("OpenSignUpButton");
        Engine.Step();
        var signUp = SceneBuilder.Find<Button>("SignUpButton");
        Type("SignUpUsername", "newbie");
        // The status line updates as each field changes, before any click; with only the username
        // filled it asks for all fields.
        Assert.Equal("Please fill in all fields.", Text("SignUpStatus"));
        Type("SignUpEmail", "new@example.com");
        // Confirm is typed first, so setting the password to a value one character shorter shows
        // the mismatch.
        Type("SignUpConfirmPassword", "abcdef1!");
        Type("SignUpPassword", "abcdef1");
        Assert.Equal("Passwords do not match.", Text("SignUpStatus"));
        Type("SignUpPassword", "abcdef1!");
        // Once the two match, the lowercase-only password fails the strength rule and the button
        // stays disabled.
        Assert.EndsWith("Missing uppercase letter.", Text("SignUpStatus"));
        Assert.False(signUp.interactable);

        // Each pair is refused on the client before any request: a malformed email, a password
        // with a space, and a password of 8 + 93 = 101 characters.
        foreach (var (email, password) in new[] { ("not-an-email", "Abcdef1!"), ("new@example.com", "Has space#1"), ("new@example.com", "Abcdef1!" + new string('x', 93)) })
        {
            LogInWith(email, password);
            Assert.Equal("Please check your email and password.", Text("LoginStatus"));
        }
        // With the server URL set to port 1 on the loopback address, both the sign-up and the
        // login request fail to connect and show that transport error, and the gear-loading screen
        // is not shown.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
        Type("SignUpPassword", "Abcdef1!");
        Type("SignUpConfirmPassword", "Abcdef1!");
        Click("SignUpButton");
        WaitFor(() => Text("SignUpStatus") == "Registration failed: Cannot connect to destination host");
        LogInWith("new@example.com", "Abcdef1!");
        WaitFor(() => Text("LoginStatus") == "Login failed: Cannot connect to destination host");
        Assert.False(Shown("GearLoading"));
    }

    [Fact]
    public void WrongPasswordShowsTheServersMessage()
    {
        Racer();
        Start();
        // One character off the stored password: the server's own message is shown, the login
        // canvas stays, and "Loaded" remains 0.
        LogInWith("racer@example.com", "Secret#124");
        WaitFor(() => Text("LoginStatus") == "Invalid email or password");
        Assert.True(Shown("LoginCanvas"));
        Assert.False(Shown("GearLoading"));
        Assert.Equal(0, PlayerPrefs.GetInt("Loaded"));
    }

    [Fact]
    public void ResetMakesTheNewPasswordWorkAndTheOldOneFail()
    {
        Player player = Racer();
        Start();
        Click("ForgotPasswordButton");
        Type("ForgotEmail", "racer@example.com");
        // The reset code lands in the same outbox, so Code() reads it the same way as the sign-up
        // code.
        Click("SendCodeButton");
        WaitFor(() => Shown("ResetOTPCanvas"));
        TypeCode("ResetOtp", Code());
        Click("VerifyResetOtpButton");
        // A correct reset code swaps the forgot-password canvas for the new-password canvas.
        WaitFor(() => Shown("ResetPasswordCanvas") && !Shown("ForgotPasswordCanvas"));
        Engine.Step();

        // Each of these keeps the reset button disabled; the last is the accepted password
        // followed by 91 characters, 10 + 91 = 101 in all.
        foreach (var refused in new[] { "newpass2", "New#Pass2", "New #Pass22", "New#Pass22" + new string('x', 91) })
        {
            Type("NewPassword", refused);
            Assert.False(SceneBuilder.Find<Button>("ResetButton").interactable);
        }
        Type("NewPassword", "New#Pass22");
        Assert.True(SceneBuilder.Find<Button>("ResetButton").interactable);
        Click("ResetButton");
        WaitFor(() => !Shown("ResetPasswordCanvas"));

        // The old password must now be refused, and the new one must load the same player's data.
        LogInWith("racer@example.com", "Secret#123");
        WaitFor(() => Text("LoginStatus") == "Invalid email or password");
        LogInWith("racer@example.com", "New#Pass22");
        WaitFor(() => GameDataManager.instance.DataHolder?.data?._id == player.Id);
    }

    [Fact]
    public void TheOtherTwoFormsSignUpAndLogIn()
    {
        Racer();
        // Builds its own scene instead of the first screen, wiring EmailSignUp and AuthManager to
        // plain fields by name through anonymous objects, with the request URLs taken from the
        // link loader.
        var link = FirstScreen.LoadLink();
        var scene = new SceneBuilder();
        var form = scene.Object("Forms");
        TMP_InputField F(string name) => FirstScreen.Field(scene, form, name);
        TMP_InputField[] Boxes(string name) => Enumerable.Range(1, 6).Select(i => F(name + i)).ToArray();
        TMP_Text status = FirstScreen.Text(scene, form, "Status"), authStatus = FirstScreen.Text(scene, form, "AuthStatus");
        var email = SceneBuilder.Add<EmailSignUp>(form, new
        {
            statusText = status, emailField = F("Email"), usernameField = F("Name"), passwordField = F("Password"), confirmPasswordField = F("Confirm"),
            loginField = F("Login"), loginPasswordField = F("LoginPassword"), resetPassEmailField = F("ResetEmail"), newPassField = F("NewPassword"), confirmNewPassField = F("ConfirmNewPassword"),
            registerotpFields = Boxes("Otp"), resetPassOtpFields = Boxes("ResetOtp"),
            registrationURL = link.Link_SignUp(), verifyOTPURL = link.Link_VerifyOtp(), loginURL = link.Link_Login(),
            forgotPasswordURL = link.Link_ForgetPassword(), verifyresePassOTPURL = link.Link_VerifyResetPassword(), resetPasswordURL = link.Link_ResetPassword(),
        });
        var auth = SceneBuilder.Add<AuthManager>(form, new
        {
            baseUrl = "https://game-api.example", emailField = F("AuthEmail"), passwordField = F("AuthPassword"),
            signUpStatusText = authStatus, loginStatusText = authStatus,
        });
        // Wake runs only after every field of both components is assigned.
        scene.Wake();
        // Clears status before acting so that a leftover message cannot satisfy the wait;
        // authStatus is not cleared, so consecutive AuthManager expectations must differ, as the
        // three below do.
        void Do(System.Action action, string shows)
        {
            status.text = "";
            action();
            WaitFor(() => status.text.StartsWith(shows) || authStatus.text == shows);
        }

        Type("Email", "form@example.com");
        Type("Name", "former");
        Type("Password", "Abcdef1!");
        Type("Confirm", "Abcdef1!");
        Do(email.RegisterUser, "Registration Successful");
        // Registration mails a code, which VerifyOTP then reads from the six Otp boxes.
        TypeCode("Otp", Code());
        Do(email.VerifyOTP, "User Verified Successfully");
        Type("Login", "racer@example.com");
        Type("LoginPassword", "Secret#123");
        // EmailSignUp shows the raw JSON reply, so the checks match its opening and the email
        // inside it.
        Do(email.Login, "{\"status\":200");
        Assert.Contains("\"email\":\"racer@example.com\"", status.text);
        Type("ResetEmail", "form@example.com");
        Do(email.SendVerificationCode, "Check your email");
        TypeCode("ResetOtp", Code());
        Do(email.VerifyResetPasswordOTP, "Password Reset Successfully");
        Type("NewPassword", "Ghijkl2@");
        Type("ConfirmNewPassword", "Ghijkl2#");
        // Mismatched new passwords are refused with a message, and the store still accepts the old
        // password.
        Do(email.ResetPass, "Password and confirm password do not match.");
        Assert.True(GameServer.Store.ByEmail("form@example.com").CheckPassword("Abcdef1!"));
        Type("ConfirmNewPassword", "Ghijkl2@");
        Do(email.ResetPass, "Password Reset Successfully");
        Assert.True(GameServer.Store.ByEmail("form@example.com").CheckPassword("Ghijkl2@"));

        // AuthManager has its own status line and baseUrl: it registers one account, logs in with
        // it, then fails once the last character of the password changes.
        Type("AuthEmail", "old@example.com");
        Type("AuthPassword", "Abcdef1!");
        Do(auth.RegisterNewUser, "User registered successfully");
        Do(auth.LoginUser, "Login successful");
        Type("AuthPassword", "Abcdef1?");
        Do(auth.LoginUser, "Login failed! Please try again");
    }

    [Fact]
    public void LogOutShowsTheLoginAgainAndARestartKeepsTheSession()
    {
        // The "Intro" builder runs whenever that scene loads: the first screen, a canvas manager,
        // and a splash whose EnablePrefab shows the inactive MainMenu.
        System.Action intro = () =>
        {
            FirstScreen.Build();
            var scene = new SceneBuilder();
            SceneBuilder.Add<New_CanvasManager>(scene.Object("CanvasManager"));
            SceneBuilder.Add<EnablePrefab>(scene.Object("Splash"), new { prefab = scene.Object("MainMenu", null, false), Condition = true });
            scene.Wake();
        };
        Engine.SceneBuilders["Intro"] = intro;
        Player player = LogIn();
        // UpdateProfile stores the player's progress id in PlayerPrefs.
        GameDataManager.instance.UpdateProfile();
        Assert.Equal(player.ProgressId, PlayerPrefs.GetString("UserProgressId"));

        // Builds a profile canvas whose logout button calls PlayerProfile.Logout, wakes it and
        // steps once, returning the component.
        PlayerProfile Menu()
        {
            var menu = new SceneBuilder();
            var canvas = menu.Object("ProfileCanvas");
            TMP_Text T(string name) => FirstScreen.Text(menu, canvas, name);
            var profile = SceneBuilder.Add<PlayerProfile>(canvas, new
            {
                Profile = menu.Object("Profile", canvas), Inbox = menu.Object("Inbox", canvas), usernameText = T("ProfileName"), userIDText = T("ProfileId"),
                lowerXPText = T("Xp0"), upperXPText = T("Xp1"), XPBar = SceneBuilder.Add<Image>(menu.Object("XPBar", canvas)),
            });
            FirstScreen.Button(menu, canvas, "LogoutButton", profile.Logout);
            menu.Wake();
            Engine.Step();
            return profile;
        }
        Menu();
        Click("LogoutButton");
        Engine.Step();
        Engine.Step();
        Assert.True(Shown("LoginCanvas") && Shown("MainMenu") && New_CanvasManager.instance.NeedToLogin);
        Assert.False(Shown("Splash") || Shown("ProfileCanvas"));
        Assert.False(PlayerPrefs.HasKey("Token") || PlayerPrefs.HasKey("UserName") || PlayerPrefs.HasKey("UserProgressId"));

        LogInWith("racer@example.com", "Secret#123");
        WaitFor(() => PlayerPrefs.GetInt("Loaded") == 1);
        // A second profile canvas replaces the singleton, so PlayerProfile.instance is the newest
        // one.
        Assert.Same(Menu(), PlayerProfile.instance);
        // Reset followed by the intro builder models a restart: with the token kept from this
        // login, the main menu shows without the login or splash, and the data is reloaded for the
        // same player.
        Engine.Reset();
        intro();
        WaitFor(() => Shown("MainMenu"));
        Assert.False(Shown("LoginCanvas") || Shown("Splash"));
        var data = GameDataManager.instance.DataHolder.data;
        Assert.Equal(("racer", player.Id, player.ProgressId), (data.username, data._id, data.user_progress_id));
        Assert.Same(player, GameServer.Store.ByToken(GameDataManager.instance.GetToken()));
    }

    [Fact]
    public void TabMovesTheFocusAndTheDropdownToggles()
    {
        Start();
        // Tab moves the focus from the email field to the password and back, so two presses cycle
        // the pair.
        Input.PressKey(KeyCode.Tab);
        Engine.Step();
        Assert.True(Field("LoginPassword").isFocused);
        Input.PressKey(KeyCode.Tab);
        Engine.Step();
        Assert.True(Field("LoginEmail").isFocused && !Field("LoginPassword").isFocused);

        // The dropdown starts hidden after waking, and each click on its button flips the
        // content's active state.
        var scene = new SceneBuilder();
        var root = scene.Object("Dropdown");
        var content = scene.Object("DropdownContent", root);
        SceneBuilder.Add<DropdownToggle>(root, new { dropdownButton = SceneBuilder.Add<Button>(scene.Object("DropdownButton", root)), dropdownContent = content });
        scene.Wake();
        Engine.Step();
        Assert.False(content.activeSelf);
        Click("DropdownButton");
        Assert.True(content.activeSelf);
        Click("DropdownButton");
        Assert.False(content.activeSelf);
    }
}
