// Plain stand-in for Unity's UI and scene modules (UnityEngine.UI.Text and Image, UnityEngine.SceneManagement,
// UnityEngine.EventSystems). Nothing is drawn: the components keep what the scripts set; LoadScene asks the frame loop
// in Host.cs to switch scenes at the end of the frame.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Switches at the end of the frame: every object not kept by DontDestroyOnLoad is destroyed, then the
        /// scene registered under the name is built.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Host.RequestScene(sceneName);
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scripts only import this namespace.
    /// </summary>
    public interface IEventSystemHandler
    {
    }
}
