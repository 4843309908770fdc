// Stand-in for the Unity engine's UI and scene loading (UnityEngine.UI, UnityEngine.SceneManagement)
// and for TextMeshPro (TMPro), not those packages: the state that the game's scripts read and set.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : UnityEngine.Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
    }

    // a load takes place at the end of the frame, from what the host registered under that name
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
