/*
 * Editor-created asset that stores the server base address and one relative path per API endpoint,
 * all set in the Inspector. Each Link_ method builds a full address by joining MainServer with one
 * path field each time it is called, so edits to the asset apply on the next call.
 * Link_Claim_DailyReward also appends the current user's ID from GameDataManager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Link", menuName = "ScriptableObjects/LinkContainer", order = 1)]
public class LinkContainer : ScriptableObject
{
    /// <summary>
    /// Prefix for every Link_ method. Plain concatenation adds no separator, so this value or each
    /// path must supply the slash: MainServer "A/" with path "b" gives "A/b", while "A" with "b"
    /// gives "Ab".
    /// </summary>
    public string MainServer;
    public string Post_LoginThirdWeb;
    public string Post_Login;
    public string Post_SignUp;
    public string Post_VerifyOTP;
    public string Post_ForgotPassword;
    public string Post_ResetPassword;
    public string Post_VerifyResetPassword;
    public string Get_CarstatsFromServer;
    public string Get_PlayerProfile;
    public string Post_NftCars;
    public string Post_SaveNftCars;
    public string Post_UpgradeNftCars;
    public string Get_PlayerProgress;
    public string Get_FuelDeduction;
    public string Get_FuelUpdate;
    public string Get_AllAvtars;
    public string Post_UpdateAvtar;
    public string Post_BuyAvtar;
    public string Get_AllDailyRewards;
    public string Get_Claim_DailyReward;
    public string Post_SaveProfileImage;
    public string Post_SaveGiftCar;

    public string Get_CarFetch;

    public string Post_RaceSave;
    public string Post_UnlockChapter;
    public string Post_UnlockNextLevel;
    public string Post_AddJemsToUser;


    /// <summary>
    /// The Get_ and Post_ prefixes on the fields don't change how links are built; every method
    /// here is a plain string join.
    /// </summary>
    public string Link_ThirdWebLogin() { return MainServer + Post_LoginThirdWeb; }
    public string Link_Login() { return MainServer + Post_Login; }

    public string Link_SignUp() { return MainServer + Post_SignUp; }

    public string Link_VerifyOtp() { return MainServer + Post_VerifyOTP; }

    public string Link_NftCar() { return MainServer + Post_NftCars; }
    public string Link_SaveNftCar() { return MainServer + Post_SaveNftCars; }
    public string Link_UpgradeNftCar() { return MainServer + Post_UpgradeNftCars; }
    public string Link_DeductFuel() { return MainServer + Get_FuelDeduction; }
    public string Link_FuelUpdate() { return MainServer + Get_FuelUpdate; }
    public string Link_ForgetPassword() { return MainServer + Post_ForgotPassword; }
    public string Link_ResetPassword() { return MainServer + Post_ResetPassword; }
    public string Link_PlayerProfile() { return MainServer + Get_PlayerProfile; }
    public string Link_Get_CarstatsFromServer() { return MainServer + Get_CarstatsFromServer; }
    public string Link_AllAvtars() { return MainServer + Get_AllAvtars; }
    public string Link_UpdateAvtar() { return MainServer + Post_UpdateAvtar; }
    public string Link_BuyAvtar() { return MainServer + Post_BuyAvtar; }
    public string Link_AllDailyRewards() { return MainServer + Get_AllDailyRewards; }
    /// <summary>
    /// The user ID is appended right after the path with no separator, so Get_Claim_DailyReward
    /// must end where an ID can follow. This also needs GameDataManager's profile data loaded,
    /// since nothing checks for null.
    /// </summary>
    public string Link_Claim_DailyReward() { return MainServer + Get_Claim_DailyReward + GameDataManager.instance.DataHolder.data._id; }
    public string Link_SaveProfileImage() { return MainServer + Post_SaveProfileImage; }
    public string Link_SaveGiftCar() { return MainServer + Post_SaveGiftCar; }

    public string Link_CarFetch() { return MainServer + Get_CarFetch; }

    public string Link_RaceSave() { return MainServer + Post_RaceSave; }
    public string Link_UnlockChapter() { return MainServer + Post_UnlockChapter; }

    public string Link_UnlockNextLevel() { return MainServer + Post_UnlockNextLevel; }

    public string Link_PlayerProgress() { return MainServer + Get_PlayerProgress; }

    public string Link_VerifyResetPassword() { return MainServer + Post_VerifyResetPassword; }

    /// <summary>
    /// Used by GemPurchase's verification coroutine as the POST target.
    /// </summary>
    public string Link_AddJemsToUser() { return MainServer + Post_AddJemsToUser; }
}
