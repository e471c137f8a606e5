/*
 * Runs the lobby as a console program. Main starts the local game server, builds the scene and
 * then reads one command per line until end of input or "quit". After each command it runs 0.2
 * seconds of frames so coroutines and web replies can progress. Run also answers scene requests:
 * scene 1 rebuilds the lobby from scratch, and any other scene is only reported.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string help = "Commands: click NAME, type NAME TEXT, wait SECONDS, show, quit";
    public static string serverUrl;

    static void Main()
    {
        // Port 0 lets the system choose a free port; Start returns the real address with a
        // trailing slash.
        serverUrl = GameServer.Start("http://127.0.0.1:0");
        Console.WriteLine("Game server at " + serverUrl);
        Console.WriteLine(help);
        Load();
        string line;
        while ((line = Console.ReadLine()) != null && line != "quit")
        {
            // Splits only once, so "type User alice smith" gives "type" and "User alice smith",
            // and Type then splits the rest into the field name and "alice smith".
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            if (words[0] == "click")
                Click(rest);
            else if (words[0] == "type")
                Type(rest.Split(' ', 2));
            else if (words[0] == "wait")
                Run(float.Parse(rest, CultureInfo.InvariantCulture));
            else if (words[0] == "show")
                Show();
            else
                Console.WriteLine(help);
            // Runs after every line, unknown commands included, so a click takes effect before the
            // next command is read.
            Run(0.2f);
        }
    }

    public static void Load()
    {
        // ToArray is needed because Destroy detaches each root from Engine.roots while the roots
        // are being walked.
        foreach (GameObject root in Engine.roots.ToArray())
            UnityEngine.Object.Destroy(root);
        MainScene.Build(serverUrl);
        // A short run gives every new behaviour its Awake and Start before the first command.
        Engine.Run(0.1f);
    }

    public static void Run(float seconds)
    {
        Engine.Run(seconds);
        string scene = SceneManager.requested;
        // Clearing the request makes each scene change act only once.
        SceneManager.requested = null;
        if (scene == "1")
            Load();
        else if (scene != null)
            Console.WriteLine("Scene " + scene + " is not part of this project" + (scene == "2" ? "; it opens " + PlayerPrefs.GetString("GameUrl") : ""));
    }

    public static void Click(string name)
    {
        GameObject target = Find(name);
        if (target == null)
            return;
        // Toggles are flipped directly; anything else has its Button clicked, and an object with
        // neither is ignored.
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null)
            toggle.isOn = !toggle.isOn;
        else
        {
            try
            {
                target.GetComponent<Button>()?.onClick.Invoke();
            }
            catch (Exception e)
            {
                // An exception thrown by a click handler is printed instead of ending the command
                // loop.
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
    }

    static void Type(string[] words)
    {
        InputField field = Find(words[0])?.GetComponent<InputField>();
        if (field != null)
            field.text = words.Length > 1 ? words[1] : "";
    }

    static GameObject Find(string name)
    {
        // Only active objects are searched, and the first one with that name wins.
        GameObject found = GameObject.Find(name);
        if (found == null)
            Console.WriteLine("Nothing named " + name + " on the screen");
        return found;
    }

    static void Show()
    {
        foreach (GameObject obj in Engine.Active())
        {
            string line = obj.name;
            // Indents two spaces per ancestor, so children print under their parent.
            for (Transform t = obj.transform.parent; t != null; t = t.parent)
                line = "  " + line;
            Text text = obj.GetComponent<Text>();
            InputField input = obj.GetComponent<InputField>();
            Toggle toggle = obj.GetComponent<Toggle>();
            Image image = obj.GetComponent<Image>();
            AudioSource audio = obj.GetComponent<AudioSource>();
            UniWebView web = obj.GetComponent<UniWebView>();
            if (text != null)
                line += ": " + text.text;
            if (input != null)
                line += ": [" + input.text + "]";
            if (toggle != null)
                line += toggle.isOn ? " [x]" : " [ ]";
            // Fill is shown only below 1; for example, an image at 0.5 prints " fill 0.50".
            if (image != null && image.fillAmount < 1f)
                line += " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
            if (audio != null && audio.isPlaying)
                line += " music: " + audio.clip.name + ", volume " + audio.volume;
            if (web != null)
                line += " page: " + web.url + (web.shown ? " (shown)" : "");
            Console.WriteLine(line);
        }
    }
}
