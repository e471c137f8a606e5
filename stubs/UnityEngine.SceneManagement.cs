// Stand-in for Unity's scene manager: records and prints the scene asked for; the host loads it.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static string requested;

    public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex.ToString());
    public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);

    public static void LoadScene(string sceneName)
    {
        requested = sceneName;
        Debug.Log("Load scene " + sceneName);
    }
}
