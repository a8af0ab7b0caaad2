// Stands in for the Unity engine's modules that src/ uses: scenes, UI, TextMeshPro and the input
// system; only the members that src/ and example/ call.

namespace UnityEngine.SceneManagement
{
    // Keeps the name of the scene asked for.
    public static class SceneManager
    {
        public static string requested { get; internal set; }
        public static void LoadSceneAsync(string sceneName) => requested = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Component
    {
        public Texture2D texture;
        public Color color = new(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component { public string text; }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            readonly object value;
            public CallbackContext(object value) => this.value = value;
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)value;
        }
    }
}
