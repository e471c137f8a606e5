// Stand-in for the Unity engine: only the members the project's scripts call, and Engine.Run, which runs frames for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<Routine> routines = new List<Routine>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    internal static float now => (float)clock.Elapsed.TotalSeconds;

    /// <summary>
    /// Each frame sends any pending Awake, then Start, then steps the coroutines; Update and other
    /// messages never arrive, unlike in Unity.
    /// </summary>
    public static void Run(float seconds)
    {
        float end = now + seconds;
        do
        {
            // Awake waits for the next frame here, while Unity's AddComponent calls it at once on
            // an active object.
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (Routine r in routines.ToArray())
            {
                if (routines.Contains(r))
                    r.Step();
            }
            Thread.Sleep(15);
        } while (now < end);
    }

    public static List<GameObject> Active()
    {
        var list = new List<GameObject>();
        foreach (GameObject root in roots.ToArray())
            Walk(root, list);
        return list;
    }

    static void Walk(GameObject o, List<GameObject> list)
    {
        if (!o.activeSelf)
            return;
        list.Add(o);
        foreach (Transform child in o.transform.children.ToArray())
            Walk(child.gameObject, list);
    }

    static List<MonoBehaviour> Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

    internal static void Start(GameObject owner, MonoBehaviour by, IEnumerator body)
    {
        var routine = new Routine { owner = owner, by = by, body = body };
        routines.Add(routine);
        routine.Step();
    }
}

internal class Routine
{
    internal GameObject owner;
    internal MonoBehaviour by;
    internal IEnumerator body;
    Func<bool> ready;

    internal void Step()
    {
        if (!owner.activeInHierarchy)
        {
            Engine.routines.Remove(this);
            return;
        }
        if (ready != null && !ready())
            return;
        if (!body.MoveNext())
        {
            Engine.routines.Remove(this);
            return;
        }
        // Only WaitForSeconds and WWW are waited on; any other yielded value, a nested IEnumerator
        // included, pauses for a single frame, where Unity would wait for that routine to finish.
        float due = Engine.now + ((body.Current as WaitForSeconds)?.seconds ?? 0f);
        WWW www = body.Current as WWW;
        ready = () => Engine.now >= due && (www == null || www.isDone);
    }
}

public class Object
{
    public string name;
    internal bool destroyed;

    /// <summary>
    /// Only this conversion treats a destroyed object as gone; == null stays false for it, unlike
    /// Unity, which overrides ==.
    /// </summary>
    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    public static void Destroy(Object obj)
    {
        // Takes effect at once, where Unity destroys at the end of the frame.
        obj.destroyed = true;
        if (obj is Component component)
            component.gameObject.components.Remove(component);
        else
            ((GameObject)obj).transform.Detach();
    }

    public static GameObject Instantiate(GameObject original)
    {
        var copy = new GameObject(original.name);
        copy.SetActive(original.activeSelf);
        copy.transform.localPosition = original.transform.localPosition;
        // Copies keep the awoken and started flags, so a copy of an already started behaviour
        // never gets Awake or Start, while Unity runs them on every new instance.
        foreach (Component c in original.components.Skip(1))
            copy.Attach(c.Copy());
        foreach (Transform child in original.transform.children)
            Instantiate(child.gameObject).transform.SetParent(copy.transform);
        return copy;
    }

    public static T FindObjectOfType<T>() where T : Object => Engine.Active().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public bool activeSelf { get; private set; } = true;
    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        // A new object gets a RectTransform here, where Unity gives it a plain Transform.
        AddComponent<RectTransform>();
        Engine.roots.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() where T : class => GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    internal Component Copy() => (Component)MemberwiseClone();
}

public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public Vector3 localPosition;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

    public void SetParent(Transform p)
    {
        Detach();
        parent = p;
        // A null parent throws here, while Unity's SetParent(null) makes the object a root.
        p.children.Add(this);
    }

    internal void Detach()
    {
        if (parent == null)
            Engine.roots.Remove(gameObject);
        else
            parent.children.Remove(this);
    }
}

public class RectTransform : Transform
{
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine) => Engine.Start(gameObject, this, routine);
    public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.by == this);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Start(gameObject, null, Repeat(methodName, time, repeatRate));

    IEnumerator Repeat(string methodName, float time, float repeatRate)
    {
        yield return new WaitForSeconds(time);
        while (true)
        {
            Call(methodName);
            yield return new WaitForSeconds(repeatRate);
        }
    }

    internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
    public static Color white => new Color(1f, 1f, 1f);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static string openedURL;

    public static void OpenURL(string url)
    {
        openedURL = url;
        Debug.Log("Open in the browser: " + url);
    }
}

public static class Random
{
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)System.Random.Shared.NextDouble() * (maxInclusive - minInclusive);
}

public static class Screen
{
    public static int sleepTimeout;
    public static bool fullScreen;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
}

public static class PlayerPrefs
{
    const string file = "PlayerPrefs.txt";
    static readonly Dictionary<string, string> prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

    static string Get(string key, string fallback) => prefs.TryGetValue(key, out string value) ? value : fallback;
    public static int GetInt(string key) => int.Parse(Get(key, "0"), CultureInfo.InvariantCulture);
    public static float GetFloat(string key) => float.Parse(Get(key, "0"), CultureInfo.InvariantCulture);
    public static string GetString(string key) => Get(key, "");
    public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

    public static void SetString(string key, string value)
    {
        prefs[key] = value;
        File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
    }

    public static void DeleteAll()
    {
        prefs.Clear();
        File.Delete(file);
    }
}

public class AudioClip : Object
{
}

public class AudioSource : Component
{
    public AudioClip clip;
    public bool ignoreListenerVolume, loop, isPlaying;
    public float volume = 1f;
    public void Play() => isPlaying = true;
}

public class Animator : Component
{
    public string state;
    public void Play(string stateName) => state = stateName;
}

public static class Caching
{
    const string folder = "Cache";
    public static bool ready => true;
    public static bool IsVersionCached(string url, int version) => File.Exists(PathFor(url, version));
    internal static string PathFor(string url, int version) => Path.Combine(folder, Uri.EscapeDataString(url) + "." + version);

    public static bool ClearCache()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        return true;
    }
}

public class AssetBundle : Object
{
    internal byte[] bytes;
    /// <summary>
    /// True whenever any bytes were fetched; Unity reads this from the bundle itself.
    /// </summary>
    public bool isStreamedSceneAssetBundle => bytes.Length > 0;
}

public class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
    public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
}

public class WWW : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    byte[] bytes;
    volatile bool done;
    public string text { get; private set; } = "";
    public string error { get; private set; }
    public float progress { get; private set; }
    public bool isDone => done;
    public AssetBundle assetBundle => new AssetBundle { bytes = bytes };

    public WWW(string url) : this(url, null, null)
    {
    }

    public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields), null)
    {
    }

    WWW(string url, HttpContent form, string cacheFile) => Task.Run(() => Fetch(url, form, cacheFile));

    WWW()
    {
    }

    public static WWW LoadFromCacheOrDownload(string url, int version)
    {
        string file = Caching.PathFor(url, version);
        if (!File.Exists(file))
            return new WWW(url, null, file);
        return new WWW { bytes = File.ReadAllBytes(file), progress = 1f, done = true };
    }

    async Task Fetch(string url, HttpContent form, string cacheFile)
    {
        try
        {
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form };
            using HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            long? total = response.Content.Headers.ContentLength;
            using Stream stream = await response.Content.ReadAsStreamAsync();
            var memory = new MemoryStream();
            var buffer = new byte[4096];
            int read;
            while ((read = await stream.ReadAsync(buffer)) > 0)
            {
                memory.Write(buffer, 0, read);
                if (total > 0)
                    progress = (float)memory.Length / total.Value;
            }
            bytes = memory.ToArray();
            text = Encoding.UTF8.GetString(bytes);
            if (!response.IsSuccessStatusCode)
                error = (int)response.StatusCode + " " + response.ReasonPhrase;
            else if (cacheFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                File.WriteAllBytes(cacheFile, bytes);
            }
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        progress = 1f;
        done = true;
    }

    public void Dispose() => bytes = null;
}
