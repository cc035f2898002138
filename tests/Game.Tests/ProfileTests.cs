/*
 * Tests the main-menu profile UI against GameServer.Store. Each test logs in, changes the player's
 * record inside a lock on the store, drives the components through built scenes, clicks, typed
 * text and engine steps, and then checks both the shown text and the record. MainMenu builds the
 * header and profile panel that the first tests share; the avatar, daily-reward and prize tests
 * build their own objects. Results that come back through a request are read only after WaitFor
 * has seen the refreshed data.
 */
using System;
using System.Linq;
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FirstScreen;

public class ProfileTests : EngineTest
{
    /// <summary>The main menu's profile header (under PersistentUI) and the profile panel with its name editor.</summary>
    static SceneBuilder MainMenu()
    {
        var scene = new SceneBuilder();
        var ui = scene.Object("PersistentUI");
        SceneBuilder.Add<PersistentUI>(ui);
        var header = scene.Object("Header", ui);
        // Each property of the anonymous object names a ProfileCanvas field that gets the built
        // image or label. Every object is named so that the tests can find it later by that name.
        SceneBuilder.Add<ProfileCanvas>(header, new
        {
            ProfileImage = SceneBuilder.Add<Image>(scene.Object("HeaderAvatar", header)),
            usernameText = Label(scene, header, "HeaderName"),
            XPBar = SceneBuilder.Add<Image>(scene.Object("HeaderXPBar", header)),
            txt_Coin = Label(scene, header, "Coins"),
            txt_Gem = Label(scene, header, "Gems"),
            txt_Fuel = Label(scene, header, "Fuel"),
            txt_playerlevel = Label(scene, header, "Level"),
            txt_numberXP = Label(scene, header, "XP"),
        });

        var panel = scene.Object("ProfilePanel");
        // One label is handed to both PlayerProfile and UsernameEdit, so a saved edit and the
        // profile refresh write to the same shown name.
        var name = Label(scene, panel, "ProfileName");
        var profile = SceneBuilder.Add<PlayerProfile>(panel, new
        {
            Profile = scene.Object("ProfileTab", panel),
            Inbox = scene.Object("InboxTab", panel),
            usernameText = name,
            userIDText = Label(scene, panel, "ProfileId"),
            SaveButton = SceneBuilder.Add<Button>(scene.Object("SaveNameButton", panel)),
            ExitButton = SceneBuilder.Add<Button>(scene.Object("ExitProfileButton", panel)),
            lowerXPText = Label(scene, panel, "LowerXP"),
            upperXPText = Label(scene, panel, "UpperXP"),
            XPBar = SceneBuilder.Add<Image>(scene.Object("ProfileXPBar", panel)),
        });
        // The tab buttons call the profile's own handlers, so clicking them switches which of
        // ProfileTab and InboxTab is active.
        Button(scene, panel, "ProfileButton", profile.Clicked_Profile);
        Button(scene, panel, "InboxButton", profile.Clicked_Inbox);
        SceneBuilder.Add<UsernameEdit>(panel, new
        {
            usernameText = name,
            usernameInput = Field(scene, panel, "NameInput"),
            editButton = SceneBuilder.Add<Button>(scene.Object("EditNameButton", panel)),
            playerProfile = profile,
        });
        return scene;
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so a null result here means the object is
    /// hidden or absent.
    /// </summary>
    static GameObject Active(string name) => GameObject.Find(name);

    static TextMeshProUGUI Label(SceneBuilder scene, GameObject parent, string name) => FirstScreen.Text(scene, parent, name);

    [Fact]
    public void HeaderAndProfileShowThePlayerAndFollowRefreshes()
    {
        var player = LogIn();
        // The XP is changed on the store under its lock. The client only sees it after
        // PlayerDataUpdate fetches again, which is why the test waits until current_xp reads 50.
        lock (GameServer.Store) player.Xp = 50;
        GameDataManager.instance.PlayerDataUpdate();
        WaitFor(() => GameDataManager.instance.DataHolder.data.player_profile.xp.current_xp == 50);
        lock (GameServer.Store)
        {
            // The header's profile request waits on the store: what it shows now, PersistentUI drew from the data at hand.
            MainMenu().Wake();
            Engine.Step();
            // 50 XP against a level cap of 100 shows as "50/100" with a fill of 50 / 100 = 0.5.
            // The coin, gem and fuel values are whatever the logged-in player holds.
            Assert.Equal(("racer", "500", "0", "5", "50/100", 0.5f), (Text("HeaderName"), Text("Coins"), Text("Gems"), Text("Fuel"), Text("XP"), SceneBuilder.Find<Image>("HeaderXPBar").fillAmount));
        }
        // Once the lock is released, the profile panel's request completes and shows the user id
        // and the level's XP range of 0 to 100.
        Assert.Equal((player.UserId, "0", "100"), (Text("ProfileId"), Text("LowerXP"), Text("UpperXP")));
        // Calling UpdateUserName again must leave the XP fill at 0.5 and not reset it.
        SceneBuilder.Find<ProfileCanvas>("Header").UpdateUserName();
        Assert.Equal(0.5f, SceneBuilder.Find<Image>("HeaderXPBar").fillAmount);

        Click("InboxButton");
        // After the inbox click, the profile tab reads as null because it is inactive, not
        // destroyed.
        Assert.True(Active("InboxTab") != null && Active("ProfileTab") == null);
        Click("ProfileButton");
        Assert.NotNull(Active("ProfileTab"));

        lock (GameServer.Store) player.Coins = 750;
        // Coins changed on the store only show after RefreshUI fetches again. The level stays "Lvl
        // 1" because 50 XP is below the 100 needed.
        GameDataManager.instance.RefreshUI();
        WaitFor(() => Text("Coins") == "750");
        Assert.Equal("Lvl 1", Text("Level"));
    }

    [Fact]
    public void NewUserNameReachesTheServerAndTheHeader()
    {
        var player = LogIn();
        MainMenu().Wake();
        Engine.Step();
        Click("EditNameButton");
        // An empty name is refused. Save and Exit come back enabled, and the store keeps "racer".
        Type("NameInput", "");
        Input.PressKey(KeyCode.Return);
        Engine.Step();
        Assert.True(SceneBuilder.Find<Button>("SaveNameButton").interactable && SceneBuilder.Find<Button>("ExitProfileButton").interactable);
        Assert.Equal("racer", player.Username);
        Click("EditNameButton");
        Type("NameInput", "speedy");
        Input.PressKey(KeyCode.Return);
        // The rename is awaited because it reaches the header only after the server request
        // returns.
        WaitFor(() => Text("HeaderName") == "speedy");
        Assert.Equal("speedy", player.Username);
    }

    [Fact]
    public void ChosenAvatarIsStoredAndComesBackInTheRefreshedProfile()
    {
        var player = LogIn();
        var scene = MainMenu();
        scene.Wake();
        var game = GameDataManager.instance;

        var panel = scene.Object("AvatarPanel");
        // One button per entry in game.avtars, each sharing its GameObject with an Image.
        var buttons = game.avtars.Select((_, i) => SceneBuilder.Add<Button>(SceneBuilder.Add<Image>(scene.Object("Avatar" + i, panel)).gameObject)).ToArray();
        var avatars = SceneBuilder.Add<AvtarPanel>(panel, new { ProfileImage = SceneBuilder.Add<Image>(scene.Object("PanelAvatar", panel)), Button = buttons });
        for (int i = 0; i < buttons.Length; i++)
        {
            // The loop variable is copied because a C# for variable is shared by every closure, so
            // without the copy every listener would see buttons.Length.
            int n = i;
            buttons[i].onClick.AddListener(() => avatars.SetSelectedId(n));
        }
        Button(scene, panel, "AvatarExitButton", avatars.AvtarExitButton);
        // The second Wake covers the avatar panel, which was added after the first one.
        scene.Wake();
        // The expected array fixes the avatar count at four, with only the first open to this
        // player.
        Assert.Equal(new[] { true, false, false, false }, buttons.Select(b => b.interactable));

        Click("Avatar0");
        Click("AvatarExitButton");
        // The choice is saved as "avatar0" on the store and in the client's data. After that, the
        // header and GetPlayerProfileImage both resolve it to the first avatar's icon.
        WaitFor(() => player.ImgUrl == "avatar0");
        WaitFor(() => game.DataHolder.data.img_url == "avatar0");
        Assert.Same(game.avtars[0].icon, SceneBuilder.Find<Image>("HeaderAvatar").sprite);
        Assert.Same(game.avtars[0].icon, game.GetPlayerProfileImage());
    }

    [Fact]
    public void DailyRewardIsCreditedOnceADayWithDaySevensGems()
    {
        var player = LogIn();
        var game = GameDataManager.instance;
        // With RewardDay at 6, the next claim is the seventh day, whose reward is 10 gems and 500
        // coins.
        lock (GameServer.Store) player.RewardDay = 6;
        game.RefreshUI();
        WaitFor(() => game.DataHolder.data.reward_day == 6);

        var scene = new SceneBuilder();
        var panel = scene.Object("DailyRewardPanel", active: false);
        var days = Enumerable.Range(1, 7).Select(i => SceneBuilder.Add<Image>(scene.Object("Day" + i, panel))).ToArray();
        var popUp = scene.Object("DailyPopUp", panel, false);
        var daily = SceneBuilder.Add<DailyReward>(panel, new { img_Rewards = days, Glow = SceneBuilder.Add<Image>(scene.Object("Glow", panel)), g = Color.yellow, PopUp = popUp });
        var claim = Button(scene, panel, "ClaimButton", daily.ClaimReward);
        // ClaimButton is set afterwards because the button's listener needs daily, which has to
        // exist first.
        SceneBuilder.Set(daily, new { ClaimButton = claim });
        SceneBuilder.Add<DailyRewardPopUp>(popUp, new { dailyReward = daily, Images = days, MainImage = SceneBuilder.Add<Image>(scene.Object("PopUpImage", popUp)), txt_ClaimedDetail = Label(scene, popUp, "ClaimedDetail") });
        var manager = SceneBuilder.Add<DailyRewardManager>(scene.Object("DailyRewardManager"), new { dailyRewardPanel = panel });
        scene.Wake();

        manager.ShowDailyRewardPanel();
        Click("ClaimButton");
        WaitFor(() => popUp.activeSelf);
        Assert.Equal("Gem 10 Coins 500", Text("ClaimedDetail"));
        // The coins go from 500 to 1000 and the gems from 0 to 10, and RewardDay wraps from 6 back
        // to 0.
        Assert.Equal((1000f, 10f, 0), (player.Coins, player.Gems, player.RewardDay));
        WaitFor(() => game.DataHolder.data.reward_day == 0);
        Assert.False(game.CanClaimDailyReward());

        // A stale copy of the data still says claimable: the server refuses and the button goes off.
        game.DataHolder.data.rewardClaimedAt = "2000-01-01T00:00:00.000Z";
        // The panel is turned off so that showing it again reads the stale claim date.
        panel.SetActive(false);
        manager.ShowDailyRewardPanel();
        WaitFor(() => claim.interactable);
        Click("ClaimButton");
        WaitFor(() => !claim.interactable);
        // The refused claim leaves the totals unchanged.
        Assert.Equal((1000f, 10f), (player.Coins, player.Gems));
    }

    [Fact]
    public void DailyRewardOpensTwentyFourHoursAfterTheLastClaim()
    {
        LogIn();
        var game = GameDataManager.instance;
        Assert.True(game.CanClaimDailyReward());
        // Writes the last claim time as an ISO UTC string with milliseconds, in the same form as
        // the stale value in the previous test.
        void ClaimedAgo(TimeSpan t) => game.DataHolder.data.rewardClaimedAt = (DateTime.UtcNow - t).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        // The two-second margin keeps the check closed even though a little time passes before it
        // runs. At a full 24 hours, that extra time only pushes it further past the limit.
        ClaimedAgo(TimeSpan.FromHours(24) - TimeSpan.FromSeconds(2));
        Assert.False(game.CanClaimDailyReward());
        ClaimedAgo(TimeSpan.FromHours(24));
        Assert.True(game.CanClaimDailyReward());
    }

    [Fact]
    public void PrizeTableIsFilledAndClaimingThePlayersPrizeFlipsTheNotice()
    {
        var player = LogIn();
        // Prizes[3] is the prize the notice should describe: an epic prize of 1000 coins and 20
        // gems.
        var award = new Award { Prize = GameServer.Store.Prizes[3] };
        lock (GameServer.Store) player.Awards.Add(award);
        var scene = new SceneBuilder();
        var table = scene.Object("PrizeTable");
        // Builds twelve labels named name1 to name12, one per row of the prize table.
        TMP_Text[] Column(string name) => Enumerable.Range(1, 12).Select(i => (TMP_Text)Label(scene, table, name + i)).ToArray();
        SceneBuilder.Add<RewardDisplayManager>(table, new { coinsTextFields = Column("PrizeCoins"), gemsTextFields = Column("PrizeGems") });
        var notice = scene.Object("RewardNotice");
        var dot = scene.Object("RedDot", notice, false);
        var check = SceneBuilder.Add<RewardClaimCheck>(notice, new { notificationText = Label(scene, notice, "NoticeText"), redDot = dot });
        var panel = scene.Object("RewardPanel", notice, false);
        var claim = SceneBuilder.Add<ClaimRewards>(notice, new
        {
            rewardClaimCheck = check,
            buttonText = Label(scene, notice, "ClaimText"),
            coinsText = Label(scene, panel, "RewardCoins"),
            gemsText = Label(scene, panel, "RewardGems"),
            rewardPanel = panel,
            nftRewardObject = scene.Object("NftReward", panel),
            notificationObject = scene.Object("Notification", notice, false),
            claimAllButton = SceneBuilder.Add<Button>(scene.Object("ClaimAllButton", notice)),
        });
        // claimButton is set afterwards because its listener is claim's own handler.
        SceneBuilder.Set(claim, new { claimButton = Button(scene, notice, "ClaimButton", claim.OnClaimButtonClicked) });
        scene.Wake();

        // The wait covers both the red dot turning on and the last table row being filled.
        WaitFor(() => dot.activeSelf && Text("PrizeCoins12") != "");
        Assert.Equal("Epic prize: 1000 coins and 20 gems", Text("NoticeText"));
        // Spot checks of the coin column: rows 4 and 10 both pay 250 and row 11 pays 100.
        Assert.Equal(new[] { "2000", "1000", "500", "250", "250", "100" }, new[] { 1, 2, 3, 4, 10, 11 }.Select(i => Text("PrizeCoins" + i)));
        Assert.Equal(new[] { "50", "5", "0" }, new[] { 1, 10, 12 }.Select(i => Text("PrizeGems" + i)));

        // The server refuses (the prize was claimed elsewhere): nothing is shown as granted.
        lock (GameServer.Store) award.Claimed = true;
        Click("ClaimButton");
        WaitFor(() => !panel.activeSelf);
        Assert.Null(GameObject.Find("Notification"));
        // The award is reset to unclaimed so the second click succeeds.
        lock (GameServer.Store) award.Claimed = false;

        Click("ClaimButton");
        // The granted amounts show straight after the click, before the refresh has finished.
        Assert.Equal(("Coins: 1000", "Gems: 20"), (Text("RewardCoins"), Text("RewardGems")));
        WaitFor(() => !dot.activeSelf);
        // The coins go from 500 to 1000 + 500 = 1500 and the gems from 0 to 20. The button then
        // reads "Claimed" and the red dot goes off.
        Assert.Equal(("Claimed", 1500f, 20f), (Text("ClaimText"), player.Coins, player.Gems));
        Assert.False(panel.activeSelf);
    }
}
