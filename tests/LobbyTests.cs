/*
 * Drives the lobby screen end to end against a game server that the first test starts and all
 * later tests reuse through Program.serverUrl. The constructor wipes saved preferences and the
 * download cache, reloads the lobby and forgets the last scene request, so each test starts from
 * the same state. Tests act by clicking named objects and then advancing engine time, and they
 * read results from Text components, PlayerPrefs and SceneManager.requested. Login and Open wrap
 * the two sequences most tests share.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using FenriNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    public LobbyTests()
    {
        // xUnit builds a new instance for every test, so ??= starts the server only once and later
        // tests keep its address.
        Program.serverUrl ??= GameServer.Start("http://127.0.0.1:0");
        PlayerPrefs.DeleteAll();
        Caching.ClearCache();
        Program.Load();
        // Cleared after Load so that a scene request made while loading is not taken as one made
        // by the test.
        SceneManager.requested = null;
    }

    /// <summary>
    /// Looked up on every access, so after a Program.Load it returns the newly loaded lobby and not
    /// the old one.
    /// </summary>
    static LobbyManager Lobby => Object.FindObjectOfType<LobbyManager>();
    static GameObject Find(string name) => GameObject.Find(name);
    static string Shown(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Hidden games keep their entry with an inactive button, so this yields the visible game names
    /// in gameDetails order.
    /// </summary>
    static string[] Games() => Lobby.gameDetails.Where(g => g.gameButton.gameObject.activeSelf).Select(g => g.name).ToArray();

    /// <summary>
    /// Engine time is advanced after the click so that animations and timed work started by the
    /// click have run before the test asserts.
    /// </summary>
    static void Click(string name, float seconds = 0.2f)
    {
        Program.Click(name);
        Engine.Run(seconds);
    }

    static void Login(string pass = "alice123")
    {
        Find("User").GetComponent<InputField>().text = "alice";
        Find("Password").GetComponent<InputField>().text = pass;
        Program.Click("Login");
        // Polls in 0.25 s steps, at most 20 of them (5 s of engine time), and stops once the
        // jackpot text is filled. With a wrong password it never fills, so all 20 steps run.
        for (int i = 0; i < 20 && Shown("Jackpot") == ""; i++)
            Engine.Run(0.25f);
    }

    static string Open(string game)
    {
        // Reset first, so the assert below sees only the request made by this click.
        SceneManager.requested = null;
        Click(game, 1f);
        // The address returned is whatever the lobby saved under GameUrl when it opened the game.
        Assert.Equal("2", SceneManager.requested);
        return PlayerPrefs.GetString("GameUrl");
    }

    [Fact]
    public void LoginShowsTheLobbyOnlyWithTheRightPassword()
    {
        Login("wrong");
        Assert.NotNull(Find("Form"));
        Assert.Equal("", Shown("Name"));
        Login();
        Assert.Null(Find("Login Screen"));
        Assert.Equal("Alice 5000", Shown("Name") + " " + Shown("Credit"));
        Assert.Equal("Alice 5000", Shown("PlayerName") + " " + Shown("PlayerCredit"));
    }

    [Fact]
    public void RememberMeFillsTheFormAndBackFromAGameLogsIn()
    {
        Program.Click("Remember Me");
        Login();
        // The password is not kept under the Password key, yet the reload below still refills the
        // field.
        Assert.Equal("", PlayerPrefs.GetString("Password"));
        Program.Load();
        Assert.True(Find("Remember Me").GetComponent<Toggle>().isOn);
        Assert.Equal("alice alice123", Find("User").GetComponent<InputField>().text + " " + Find("Password").GetComponent<InputField>().text);
        // These keys make the next load behave like a return from a game: it logs in with the
        // remembered details without a click and puts the game list back at the saved scroll
        // offset.
        PlayerPrefs.SetInt("BackFromFish", 1);
        PlayerPrefs.SetFloat("Scroll", -184f);
        Program.Load();
        Engine.Run(1f);
        Assert.Null(Find("Login Screen"));
        Assert.Equal("Alice", Shown("Name"));
        Assert.Equal(-184f, Lobby.scrollObj.localPosition.x);
    }

    [Fact]
    public void MusicAndSoundSwitchOffAndStayOff()
    {
        Click("Settings");
        Click("Music");
        Click("Sound");
        Assert.Equal(0f, Lobby.GetComponent<AudioSource>().volume);
        // The reload shows that both settings were saved and not only applied to the running
        // lobby.
        Program.Load();
        Click("Settings");
        Assert.Equal(0f, Lobby.GetComponent<AudioSource>().volume);
        Assert.Null(Find("Music On"));
        Assert.Null(Find("Sound On"));
        Click("Music");
        Assert.Equal(1f, Lobby.GetComponent<AudioSource>().volume);
        Assert.NotNull(Find("Music On"));
    }

    [Fact]
    public void RunningTipsChangeInTurn()
    {
        // The first tip appears within 6.2 s and the next one within a further 7 s, in the order
        // of the tips array.
        Engine.Run(6.2f);
        Assert.Equal(Lobby.tips[0], Shown("Tips"));
        Engine.Run(7f);
        Assert.Equal(Lobby.tips[1], Shown("Tips"));
    }

    [Fact]
    public void FilterShowsOneTypeAndAgainShowsAll()
    {
        Click("Filter");
        Assert.Equal("On", Find("FilterMenu").GetComponent<Animator>().state);
        Click("Slot");
        Assert.Equal("Off", Find("FilterMenu").GetComponent<Animator>().state);
        Assert.Equal(new[] { "GoldenDragon", "LuckySpin" }, Games());
        Assert.NotEqual(Color.white, Find("Slot").GetComponent<Button>().image.color);
        Assert.NotNull(Find("Slot Icon"));
        Assert.Null(Find("Page 2"));
        Assert.Equal(-358f, Lobby.scrollObj.localPosition.x);
        // Choosing the active type a second time clears the filter, and all 8 games show again.
        Click("Slot");
        Assert.Equal(8, Games().Length);
        // The filter can also be called directly with a GameType value cast to int.
        Lobby.PerformFilterPlayerNum((int)LobbyManager.GameType.live);
        Assert.Equal(new[] { "LiveBaccarat", "LiveCasino" }, Games());
    }

    [Fact]
    public void FavouritesShowOnlyStarredGamesWithSmallIcons()
    {
        Click("Favourite");
        Assert.Empty(Games());
        Assert.NotNull(Find("Favourite Message"));
        Click("All");
        Click("Roulette Star");
        Click("LuckySpin Star");
        // A second click on the same star removes it, so only Roulette stays a favourite.
        Click("LuckySpin Star");
        Assert.NotNull(Find("Starred"));
        Click("Favourite");
        Assert.Equal(new[] { "Roulette" }, Games());
        Assert.Null(Find("Favourite Message"));
        Assert.NotNull(Find("SmallIcon"));
        Assert.Null(Find("BigIcon"));
    }

    [Fact]
    public void MaintenanceMarksTheGameAndItsButtonAsksNothing()
    {
        Login();
        Assert.Equal("Maintenance Break", Shown("Notice"));
        // A game under maintenance does nothing on click: it shows no loading view and no download
        // and requests no scene.
        Click("CrabKing", 1f);
        Assert.Null(Find("Loading"));
        Assert.Null(Find("CrabKing Download"));
        Assert.Null(SceneManager.requested);
    }

    [Fact]
    public void WebGamesOpenTheirAddressWithTheServersToken()
    {
        Login();
        // Each web game builds its address in its own way, and each must carry a 32-character
        // server token in that game's own parameter.
        Assert.Matches(@"^https://live\.casino-portal\.example/baccarat\?token=\w{32}&type=live&mobile=1$", Open("LiveBaccarat"));
        Assert.Matches(@"^https://table\.casino-portal\.example/roulette\?r=[^&]+&loginToken=\w{32}$", Open("Roulette"));
        Assert.Matches(@"g=goldendragon&.*&u=P1001&t=\w{32}&.*&jpToken=\w{32}$", Open("GoldenDragon"));
        Assert.StartsWith("https://203.0.113.10:8480/", Open("OceanKing"));
        Assert.Matches(@"^https://play\.provider\.example/launch\?game=253&code=20&token=\w{32}$", Open("LuckySpin"));
    }

    [Fact]
    public void BundleGameDownloadsOnceThenLoadsItsSceneFromTheCache()
    {
        Login();
        Click("FishHunter", 0.5f);
        // Half a second in, the download is partly done. The further 1.5 s lets it finish and
        // removes the download marks.
        Assert.InRange(Find("FishHunter Download").GetComponent<Image>().fillAmount, 0.01f, 0.99f);
        Engine.Run(1.5f);
        Assert.Null(Find("FishHunter Download"));
        Assert.Null(Find("Get FishHunter"));
        Click("FishHunter");
        Assert.Equal("FishHunterScene", SceneManager.requested);
        // The constructor is the only place the cache is cleared, so after this reload the game
        // opens its scene at once with no new download.
        Program.Load();
        SceneManager.requested = null;
        Login();
        Click("FishHunter");
        Assert.Equal("FishHunterScene", SceneManager.requested);
        Assert.Null(Find("FishHunter Download"));
    }

    [Fact]
    public void JackpotShowsTheServersPoolUntilAGameOpens()
    {
        Login();
        var http = new HttpClient();
        // Asks the server for the current pool and formats it the way the lobby shows it, with
        // group separators.
        string Pool() => JsonDocument.Parse(http.GetStringAsync(Program.serverUrl + "jackpot?token=" + Lobby.jpToken).Result).RootElement.GetProperty("amount").GetDouble().ToString("###,###,###,##0");
        string shown = Shown("Jackpot");
        Assert.Equal(Pool(), shown);
        Open("Roulette");
        Engine.Run(3.5f);
        // The server's pool has changed but the text has not, so the lobby stopped updating it
        // once the game opened.
        Assert.NotEqual(Pool(), shown);
        Assert.Equal(shown, Shown("Jackpot"));
    }

    [Fact]
    public void PanelsOpenAndClose()
    {
        Login();
        Click("Settings");
        Assert.NotNull(Find("SettingPanel"));
        Click("Settings");
        Assert.Null(Find("SettingPanel"));
        Click("Suggestion");
        Click("Write Suggestion");
        Assert.Equal("Alice", Shown("From"));
        Click("Suggestion");
        Assert.Null(Find("SuggestionPanel"));
        foreach (string page in new[] { "LoginPage", "RegisterPage" })
        {
            Click("Open " + page);
            Assert.NotNull(Find(page));
            Click("Close " + page);
            Assert.Null(Find(page));
        }
    }

    [Fact]
    public void LogoutBringsBackTheLoginScreen()
    {
        Login();
        PlayerPrefs.SetInt("BackFromFish", 1);
        Click("Settings");
        Program.Click("Logout");
        Program.Run(0.5f);
        // Logging out clears the return-from-game flag, so the next load does not log in again on
        // its own.
        Assert.Equal(0, PlayerPrefs.GetInt("BackFromFish"));
        Assert.NotNull(Find("Form"));
        Assert.Equal("", Shown("Name"));
    }

    [Fact]
    public void WebLoginClosesOnBacklobbyAndOnBack()
    {
        Click("Web Login");
        UniWebView web = Object.FindObjectOfType<UniWebView>();
        Assert.Equal("http://game.casino-portal.example/st/public/login2", web.url);
        Assert.True(web.shown);
        // A backlobby message from the page closes the view. The reload below opens a new view to
        // test the back button on its own.
        web.Receive("backlobby");
        Assert.Null(Find("WebView"));
        Program.Load();
        Click("Web Login");
        Object.FindObjectOfType<UniWebView>().PressBack();
        Assert.Null(Find("WebView"));
    }

    [Fact]
    public void PageButtonsMoveBetweenThePageMarks()
    {
        ScrollRect games = Lobby.scoller;
        Click("Right");
        // The third argument is the number of decimal places compared.
        Assert.Equal(0.51, games.horizontalNormalizedPosition, 3);
        Click("Right");
        Assert.Equal(1.01, games.horizontalNormalizedPosition, 3);
        Click("Left");
        Assert.Equal(0.49, games.horizontalNormalizedPosition, 3);
    }
}
