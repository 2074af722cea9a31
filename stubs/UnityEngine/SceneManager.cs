// Stands in for Unity's engine: SceneManager, which loads the scenes that the host registered (Engine).
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
}
