/*
 * Builds the first scene's objects through SceneBuilder. It makes the managers, the loading canvas
 * and the two message canvases, then seven canvases that all start inactive. Each canvas gets its
 * script, with that script's field values passed as an anonymous object, and its buttons are wired
 * to the script's methods. Some input fields are shared between canvases: ValidateOTP reads the
 * sign-up email field, and the OTP and reset scripts read the forgot-password email field, so
 * later steps reuse the address typed earlier. Wake runs once, after every object and field is in
 * place.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first screen as its scene holds it: the persistent managers, and the login, sign-up, OTP and
/// password-reset canvases with the fields and buttons their scripts use (button names are what the
/// player clicks, field names what the player types into).
/// </summary>
public static class FirstScreen
{
    /// <summary>The LinkContainer asset with the server paths from Link.json, shipped beside the game.</summary>
    public static LinkContainer LoadLink()
    {
        var link = ScriptableObject.CreateInstance<LinkContainer>();
        // FromJsonOverwrite fills the new instance's fields from the file, and fields the JSON
        // lacks keep their defaults. A missing Link.json makes File.ReadAllText throw, which stops
        // Build.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Link.json")), link);
        return link;
    }

    public static void Build()
    {
        var scene = new SceneBuilder();

        SceneBuilder.Add<GameDataManager>(scene.Object("GameDataManager"), new { Link = LoadLink(), avtars = Avatars() });
        SceneBuilder.Add<New_LevelManager>(scene.Object("LevelManager"), new { LevelHolder = Levels() });
        SceneBuilder.Add<SpawnManager>(scene.Object("SpawnManager"));
        SceneBuilder.Add<Thirdweb.Unity.ThirdwebManager>(scene.Object("ThirdwebManager"));
        var tutorial = scene.Object("Tutorial");
        // Both children are created inactive under Tutorial, since the third argument is the
        // active flag.
        SceneBuilder.Add<EnableOrDisableTutorial>(tutorial, new { tutorialPanel = scene.Object("TutorialPanel", tutorial, false), tutorialContent = scene.Object("TutorialContent", tutorial, false) });

        var loading = scene.Object("LoadingCanvas");
        var gear = scene.Object("GearLoading", loading, false);
        var piston = scene.Object("PistonLoading", loading, false);
        // AllLoadingScreens holds the same two objects that the two named fields point to.
        SceneBuilder.Add<LoadingCanvas>(loading, new { UpgradeLoadingScereen = gear, UpgradeLoadingScereenPiston = piston, AllLoadingScreens = new[] { gear, piston } });

        // Each message canvas is made with Prefab, not Object, and is handed to MessageManager as
        // a prefab. Each one has its own MessageCanvas, and its close button calls that instance's
        // Close.
        var toast = scene.Prefab("MessageCanvas");
        var message = SceneBuilder.Add<MessageCanvas>(toast, new { messageText = Text(scene, toast, "MessageText") });
        Button(scene, toast, "CloseMessageButton", message.Close);
        var reload = scene.Prefab("ReloadCanvas");
        var reloadMessage = SceneBuilder.Add<MessageCanvas>(reload, new { messageText = Text(scene, reload, "ReloadText") });
        Button(scene, reload, "CloseReloadButton", reloadMessage.Close);
        SceneBuilder.Add<MessageManager>(scene.Object("MessageManager"), new { messageCanvasPrefab = toast, ReloadCanvasPrefab = reload });

        // None of these canvases is shown here. AuthenticationManager receives the login and
        // wallet canvases, and the other canvases are passed to the scripts that open them.
        var loginCanvas = scene.Object("LoginCanvas", active: false);
        var signUpCanvas = scene.Object("SignUpCanvas", active: false);
        var otpCanvas = scene.Object("OTPCanvas", active: false);
        var forgotCanvas = scene.Object("ForgotPasswordCanvas", active: false);
        var resetOtpCanvas = scene.Object("ResetOTPCanvas", active: false);
        var resetCanvas = scene.Object("ResetPasswordCanvas", active: false);
        var walletCanvas = scene.Object("WalletCanvas", active: false);
        var auth = SceneBuilder.Add<AuthenticationManager>(scene.Object("AuthenticationManager"), new { LoginCanvas = loginCanvas, WalletCanvas = walletCanvas });
        Button(scene, loginCanvas, "WalletButton", auth.WalletCanvasUpdate);
        var wallet = SceneBuilder.Add<WalletConnection>(walletCanvas, new { statusText = Text(scene, walletCanvas, "WalletStatus") });
        // When the wallet login succeeds, the login canvas is hidden; the listener ignores the
        // event's argument.
        wallet.OnLoggedIn.AddListener(_ => loginCanvas.SetActive(false));
        Button(scene, walletCanvas, "GoogleButton", wallet.GoogleLogin);
        Button(scene, walletCanvas, "AppleButton", wallet.AppleLogin);

        var loginEmail = Field(scene, loginCanvas, "LoginEmail");
        var loginPassword = Field(scene, loginCanvas, "LoginPassword");
        // UserLogin sits on the login canvas itself, so the same object that the canvas scripts
        // switch on and off carries it.
        var login = SceneBuilder.Add<UserLogin>(loginCanvas, new
        {
            SignUpCanvas = signUpCanvas,
            ForgotPassCanvas = forgotCanvas,
            statusText = Text(scene, loginCanvas, "LoginStatus"),
            emailField = loginEmail,
            passwordField = loginPassword,
        });
        // The button can only be made once the UserLogin instance exists, because its listener is
        // login.Login. That is why the button is handed back afterwards through Set instead of in
        // Add.
        SceneBuilder.Set(login, new { loginButton = Button(scene, loginCanvas, "LoginButton", login.Login) });
        Button(scene, loginCanvas, "OpenSignUpButton", login.OpenSignUpCanvas);
        Button(scene, loginCanvas, "ForgotPasswordButton", login.OpenForgotPassCanvas);
        // The fields go in as email, then password, and that array order is what
        // InputFieldSwitcher receives.
        SceneBuilder.Add<InputFieldSwitcher>(loginCanvas, new { inputFields = new[] { loginEmail, loginPassword } });

        // This field is kept in a variable because ValidateOTP reads the same field further down.
        var signUpEmail = Field(scene, signUpCanvas, "SignUpEmail");
        var signUp = SceneBuilder.Add<UserSignUp>(signUpCanvas, new
        {
            usernameField = Field(scene, signUpCanvas, "SignUpUsername"),
            emailField = signUpEmail,
            passwordField = Field(scene, signUpCanvas, "SignUpPassword"),
            confirmPasswordField = Field(scene, signUpCanvas, "SignUpConfirmPassword"),
            statusText = Text(scene, signUpCanvas, "SignUpStatus"),
            verifyOTPCanvas = otpCanvas,
        });
        SceneBuilder.Set(signUp, new { signUpButton = Button(scene, signUpCanvas, "SignUpButton", signUp.RegisterUser) });

        // Creates six fields named Otp1 to Otp6. The same array goes to both OTPInput and
        // ValidateOTP, so both scripts see the same digits.
        var otpFields = Digits(scene, otpCanvas, "Otp");
        SceneBuilder.Add<OTPInput>(otpCanvas, new { otpFields });
        var verify = SceneBuilder.Add<ValidateOTP>(otpCanvas, new
        {
            registerotpFields = otpFields,
            emailField = signUpEmail,
            statusText = Text(scene, otpCanvas, "OtpStatus"),
            signupCanvas = signUpCanvas,
            loginCanvas,
        });
        Button(scene, otpCanvas, "VerifyOtpButton", verify.VerifyOTP);

        // This one field is passed to SendForgetPassReq, ResetPassOTP and ResetPassword alike.
        var forgotEmail = Field(scene, forgotCanvas, "ForgotEmail");
        var forgot = SceneBuilder.Add<SendForgetPassReq>(forgotCanvas, new { emailField = forgotEmail, otpscreen = resetOtpCanvas });
        Button(scene, forgotCanvas, "SendCodeButton", forgot.SendAPReq);

        var resetOtpFields = Digits(scene, resetOtpCanvas, "ResetOtp");
        SceneBuilder.Add<OTPInput>(resetOtpCanvas, new { otpFields = resetOtpFields });
        var resetOtp = SceneBuilder.Add<ResetPassOTP>(resetOtpCanvas, new
        {
            resetPassCanvas = resetCanvas,
            emailField = forgotEmail,
            resetPassOtpFields = resetOtpFields,
            otpstatusText = Text(scene, resetOtpCanvas, "ResetOtpStatus"),
            forgetPasswordCanvas = forgotCanvas,
        });
        Button(scene, resetOtpCanvas, "VerifyResetOtpButton", resetOtp.VerifyResetPasswordOTP);

        var reset = SceneBuilder.Add<ResetPassword>(resetCanvas, new
        {
            newPassField = Field(scene, resetCanvas, "NewPassword"),
            confirmPassField = Field(scene, resetCanvas, "ConfirmNewPassword"),
            emailField = forgotEmail,
            statusText = Text(scene, resetCanvas, "ResetStatus"),
            loginCanvas,
        });
        // Same order as for the login button: the script first, then its button, then Set.
        SceneBuilder.Set(reset, new { resetButton = Button(scene, resetCanvas, "ResetButton", reset.ResetPass) });

        scene.Wake();
    }

    /// <summary>The profile pictures GameDataManager holds; the player's picture is stored by id.</summary>
    public static Avtar[] Avatars()
    {
        // Makes four avatars with ids avatar0 to avatar3. Each one is a blank 64x64 texture whose
        // sprite pivot is the centre, since Vector2.one / 2 is (0.5, 0.5).
        return Enumerable.Range(0, 4).Select(i => new Avtar { id = "avatar" + i, icon = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.one / 2) }).ToArray();
    }

    /// <summary>The level manager's level slots: ten levels a world, three objectives a level, one time-attack level.</summary>
    public static LevelHolder Levels()
    {
        LevelDisplay[] World(int count) => Enumerable.Range(0, count).Select(_ => new LevelDisplay { objective = new ObjectiveData[3] }).ToArray();
        // That makes 31 slots: 10 each for City, Desert and Space, plus 1 for TimeAttack. Each
        // slot holds a three-element objective array with nothing filled in.
        return new LevelHolder { City = World(10), Desert = World(10), Space = World(10), TimeAttack = World(1) };
    }

    public static TextMeshProUGUI Text(SceneBuilder scene, GameObject parent, string name)
    {
        // Creates a child object named name under parent and gives it the component. The method is
        // public because MultiplayerScene reuses Text.
        return SceneBuilder.Add<TextMeshProUGUI>(scene.Object(name, parent));
    }

    public static TMP_InputField Field(SceneBuilder scene, GameObject parent, string name)
    {
        return SceneBuilder.Add<TMP_InputField>(scene.Object(name, parent));
    }

    public static Button Button(SceneBuilder scene, GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        var button = SceneBuilder.Add<Button>(scene.Object(name, parent));
        button.onClick.AddListener(onClick);
        return button;
    }

    static TMP_InputField[] Digits(SceneBuilder scene, GameObject parent, string name)
    {
        var fields = new TMP_InputField[6];
        // Numbering starts at 1, so the name "Otp" gives Otp1 through Otp6.
        for (int i = 0; i < fields.Length; i++) fields[i] = Field(scene, parent, name + (i + 1));
        return fields;
    }
}
