/*
 * Assembles the whole lobby scene in code and wires its components together before any frame runs.
 * Build makes three root objects: GameController, carrying the controller, jackpot, download and
 * language components; Lobby, whose LobbyManager receives every label, panel, button and game tile
 * through its fields; and Login Screen, holding the LoginManager form. References are set in both
 * directions: the controller points to the lobby and login, and both point back to it. Download
 * events feed the lobby, and buttons call lobby or login methods. Small helpers create named child
 * objects, and these names are what Program finds and prints.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FenriNix;
using GSLibrary.Game.Bundle;
using UnityEngine;
using UnityEngine.UI;
using GameType = FenriNix.LobbyManager.GameType;

public static class MainScene
{
    /// <summary>
    /// serverUrl is joined directly with paths such as "bundles/FishHunter", so it needs a trailing
    /// slash, as the address Program gets from GameServer.Start has.
    /// </summary>
    public static void Build(string serverUrl)
    {
        GameObject controllerObj = new GameObject("GameController");
        GameController controller = controllerObj.AddComponent<GameController>();
        controller.serverUrl = serverUrl;
        // The jackpot poller gets the same base URL and appends "jackpot?token=" to it.
        JackpotDataManager jackpot = controllerObj.AddComponent<JackpotDataManager>();
        jackpot.url = serverUrl;
        BundleDownloadManager downloads = controllerObj.AddComponent<BundleDownloadManager>();
        ChangeLanguageManager language = controllerObj.AddComponent<ChangeLanguageManager>();
        // The array index is the language number for ChangeLanguageManager.SetLanguage: 0 keeps
        // the English label active, and 1 keeps the second label active.
        language.languages = new[] { Label("English", controllerObj.transform, "Welcome").gameObject, Label("Thai", controllerObj.transform, "ยินดีต้อนรับ").gameObject };

        GameObject lobbyObj = new GameObject("Lobby");
        Transform lobbyRoot = lobbyObj.transform;
        // The AudioSource must sit on the same object as LobbyAudioManager, because its Play looks
        // the source up with GetComponent.
        lobbyObj.AddComponent<AudioSource>();
        LobbyManager lobby = lobbyObj.AddComponent<LobbyManager>();
        LobbyAudioManager audio = lobbyObj.AddComponent<LobbyAudioManager>();
        // Clips carry only a name, which is what Show prints for the playing music.
        audio.loginBGM = new AudioClip { name = "Login Theme" };
        audio.lobbyBGM = new AudioClip { name = "Lobby Theme" };
        controller.lobbyManager = lobby;
        // Every frame of a download reports its percent to the lobby, and each finished room goes
        // to CompleteDownload.
        downloads.onProgress.AddListener(lobby.UpdateDownloadPercentage);
        downloads.onComplete.AddListener(lobby.CompleteDownload);
        lobby.controller = controller;
        lobby.downloadManager = downloads;
        lobby.jpManager = jackpot;
        lobby.nameTxt = Label("Name", lobbyRoot, "");
        lobby.credit1Txt = Label("Credit", lobbyRoot, "");
        // One Text is shared, so amounts written by the jackpot poller appear directly in the
        // lobby's jackpot label.
        lobby.jackpotTxt = jackpot.jackpotTxt = Label("Jackpot", lobbyRoot, "");
        lobby.runningTxt = Label("Tips", lobbyRoot, "");
        lobby.tips = new[] { "Star a game to keep it", "Filter games by type", "Every game feeds the jackpot" };
        // Hidden returns its argument, so an object can be created, hidden and assigned in one
        // expression.
        lobby.loading = Hidden(Label("Loading", lobbyRoot, "Loading...").gameObject);

        Information information = Make("PlayerPanel", lobbyRoot).AddComponent<Information>();
        information.nameTxt = Label("PlayerName", information.transform, "");
        information.creditTxt = Label("PlayerCredit", information.transform, "");
        lobby.informationPanel = information;

        lobby.settingBtn = Button("Settings", lobbyRoot, null);
        // The setting panel starts hidden, and Find only sees active objects, so its Music, Sound
        // and Logout buttons cannot be clicked until the panel is shown.
        lobby.settingPanel = Hidden(Make("SettingPanel", lobbyRoot));
        Transform music = Button("Music", lobby.settingPanel.transform, lobby.SetMusic).transform;
        // Each on/off pair sits under the button that toggles it.
        lobby.musicOnOff = new[] { Make("Music On", music), Make("Music Off", music) };
        Transform sound = Button("Sound", lobby.settingPanel.transform, lobby.SetSfx).transform;
        lobby.sfxOnOff = new[] { Make("Sound On", sound), Make("Sound Off", sound) };
        lobby.logoutBtn = Button("Logout", lobby.settingPanel.transform, null);

        lobby.suggestionBtn = Button("Suggestion", lobbyRoot, null);
        lobby.suggestionPanel = Hidden(Make("SuggestionPanel", lobbyRoot));
        // The suggestion component lives on the hidden panel, and its form is a further hidden
        // child, so both must be active before the From label is visible.
        SuggestionManager suggestion = lobby.suggestionPanel.AddComponent<SuggestionManager>();
        // This button goes through the lobby's parameterless EnableSuggestion rather than
        // SuggestionManager.EnableSuggestion, which needs a name.
        Button("Write Suggestion", suggestion.transform, lobby.EnableSuggestion);
        suggestion.form = Hidden(Make("SuggestionForm", suggestion.transform));
        suggestion.nameTxt = Label("From", suggestion.form.transform, "");
        lobby.suggestM = suggestion;

        // Each page starts hidden, with its Open button beside it and its Close button inside it;
        // see Page.
        lobby.loginPage = Page("LoginPage", lobbyRoot, lobby.OpenLoginPage, lobby.CloseLoginPage);
        lobby.registerPage = Page("RegisterPage", lobbyRoot, lobby.OpenRegisterPage, lobby.CloseRegisterPage);
        Button("Web Login", lobbyRoot, lobby.CreateUniWeb);
        Button("Website", lobbyRoot, () => lobby.OpenExternalLink("https://www.casino-portal.example"));
        // Prefabs stays inactive, so the engine never lists, finds or awakens the web view
        // template under it.
        GameObject prefabs = Hidden(new GameObject("Prefabs"));
        lobby.uniWebPrefab = Make("WebView", prefabs.transform);
        lobby.uniWebPrefab.AddComponent<UniWebView>();

        Button openFilter = Button("Filter", lobbyRoot, lobby.SwitchGameFilterRoot);
        GameObject filterMenu = Make("FilterMenu", lobbyRoot);
        // These LobbyManager fields are not public, so Set writes them by reflection.
        Set(lobby, "openGameFilterButton", openFilter);
        Set(lobby, "gameFilterRoot", filterMenu.AddComponent<Animator>());
        var filters = new[] { "All", "Slot", "Table", "Arcade", "Live", "Favourite" };
        var filterButtons = new List<Button>();
        // The list is handed over while still empty; the lobby keeps the same reference, so the
        // buttons added in the loop below reach it.
        Set(lobby, "gameFilterButtons", filterButtons);
        for (int i = 0; i < filters.Length; i++)
        {
            // Each filter also gets an icon image under the Filter button.
            Make(filters[i] + " Icon", openFilter.transform).AddComponent<Image>();
            Button filter = Button(filters[i], filterMenu.transform, null);
            Label("Text", filter.transform, filters[i]);
            filterButtons.Add(filter);
            // Copying i gives every listener its own index; capturing i itself would make all of
            // them see 6 once the loop ends.
            int type = i;
            filter.onClick.AddListener(() =>
            {
                lobby.SetGameFilterButton(filter);
                // Indexes 0 to 4 (All to Live) filter by type, so Table, at index 2, calls
                // FilterAllGame(2); index 5, Favourite, calls EnableHighLight instead.
                if (type < 5)
                    lobby.FilterAllGame(type);
                else
                    lobby.EnableHighLight();
            });
        }
        lobby.highLightMessage = Hidden(Label("Favourite Message", lobbyRoot, "No favourite games yet: tap a star").gameObject);

        lobby.scoller = Make("Games", lobbyRoot).AddComponent<ScrollRect>();
        lobby.scrollObj = (RectTransform)Make("Grid", lobby.scoller.transform).transform;
        GridLayoutGroup grid = lobby.scrollObj.gameObject.AddComponent<GridLayoutGroup>();
        // With a fixed row count of 1, the 270 by 380 tiles line up in a single horizontal row.
        grid.cellSize = new Vector2(270f, 380f);
        grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        grid.constraintCount = 1;
        // Each Game call parents its tile to the grid, so the array order is also the on-screen
        // order. Only the two entries with bundle true use the server's bundles path and show
        // their Get button.
        lobby.gameDetails = new[]
        {
            Game(lobby, "FishHunter", 1, "fish", GameType.arcade, serverUrl + "bundles/FishHunter", true),
            Game(lobby, "CrabKing", 2, "crab", GameType.arcade, serverUrl + "bundles/CrabKing", true),
            Game(lobby, "LiveBaccarat", 21, "20", GameType.live, "https://live.casino-portal.example/baccarat", false),
            Game(lobby, "OceanKing", 32, "20", GameType.arcade, "", false),
            Game(lobby, "Roulette", 34, "20", GameType.table, "https://table.casino-portal.example/roulette", false),
            Game(lobby, "LiveCasino", 40, "20", GameType.live, "", false),
            Game(lobby, "GoldenDragon", 118, "20", GameType.slot, "goldendragon", false),
            Game(lobby, "LuckySpin", 253, "20", GameType.slot, "", false),
        };
        // Three evenly spaced positions from 0 to 1, one for each page toggle created below.
        lobby.pagenumlist = new[] { 0f, 0.5f, 1f };
        Button("Left", lobbyRoot, lobby.ClickLeftButton);
        Button("Right", lobbyRoot, lobby.ClickRightButton);
        lobby.gameListPage = Make("Pages", lobbyRoot).AddComponent<ScrollRectPage>();
        lobby.gameListPage.content = lobby.scrollObj;
        // With 8 games and ScrollRectPage's default of 3 per page, (8 + 2) / 3 gives 3 pages, so
        // all three toggles stay visible.
        lobby.gameListPage.toggles = new Toggle[3];
        for (int i = 0; i < 3; i++)
            lobby.gameListPage.toggles[i] = Make("Page " + (i + 1), lobby.gameListPage.transform).AddComponent<Toggle>();

        GameObject loginObj = new GameObject("Login Screen");
        LoginManager login = loginObj.AddComponent<LoginManager>();
        controller.loginManager = login;
        login.controller = controller;
        login.am = audio;
        login.lm = language;
        // The login form starts hidden, so its fields and button can only be found once mainObj is
        // made active.
        login.mainObj = Hidden(Make("Form", loginObj.transform));
        login.userInput = Make("User", login.mainObj.transform).AddComponent<InputField>();
        login.passInput = Make("Password", login.mainObj.transform).AddComponent<InputField>();
        login.rememberMe = Make("Remember Me", login.mainObj.transform).AddComponent<Toggle>();
        // The Login button calls the LoginManager, not GameController.OnRequestLogin directly.
        Button("Login", login.mainObj.transform, login.OnRequestLogin);
    }

    /// <summary>
    /// Builds one game tile under the grid and returns the lobby's record of it. The tile holds a
    /// visible BigIcon and a hidden SmallIcon, a star button with a Starred child, a hidden
    /// download image, a Get button shown only for bundles and a hidden Maintenance notice. The
    /// scene name is the game name plus "Scene", for example "FishHunterScene".
    /// </summary>
    static LobbyManager.GameDetail Game(LobbyManager lobby, string name, int id, string code, GameType type, string url, bool bundle)
    {
        Button button = Button(name, lobby.scrollObj, null);
        Transform icon = Make("Icon", button.transform).transform;
        Make("BigIcon", icon);
        Hidden(Make("SmallIcon", icon));
        Button star = Button(name + " Star", button.transform, null);
        Make("Starred", star.transform);
        Image download = Make(name + " Download", button.transform).AddComponent<Image>();
        Hidden(download.gameObject);
        GameObject get = Make("Get " + name, button.transform);
        get.SetActive(bundle);
        GameObject maintenance = Hidden(Make("Maintenance", button.transform));
        Label("Notice", maintenance.transform, "");
        return new LobbyManager.GameDetail
        {
            name = name, gameId = id, gameCode = code, gameType = type, gameDownloadUrl = url, scene = name + "Scene",
            gameButton = button, highLightBtn = star, maintenanceMode = maintenance, downloadImg = download, downloadButton = get,
        };
    }

    /// <summary>
    /// A new GameObject starts as a root, and SetParent moves it out of the root list and under
    /// parent.
    /// </summary>
    static GameObject Make(string name, Transform parent)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent);
        return obj;
    }

    static GameObject Hidden(GameObject obj)
    {
        obj.SetActive(false);
        return obj;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The added Image becomes the button's targetGraphic; a null click leaves onClick empty.
    /// </summary>
    static Button Button(string name, Transform parent, Action click)
    {
        GameObject obj = Make(name, parent);
        Button button = obj.AddComponent<Button>();
        button.targetGraphic = obj.AddComponent<Image>();
        if (click != null)
            button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// The Open button goes beside the page, under parent, so it stays reachable while the page is
    /// hidden. The Close button goes inside the page, so it can be found only while the page is
    /// open.
    /// </summary>
    static GameObject Page(string name, Transform parent, Action open, Action close)
    {
        GameObject page = Hidden(Make(name, parent));
        Button("Open " + name, parent, open);
        Button("Close " + name, page.transform, close);
        return page;
    }

    /// <summary>
    /// Looks up a non-public instance field on the target's runtime type. A name that is not found
    /// makes GetField return null, and SetValue then throws a NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
