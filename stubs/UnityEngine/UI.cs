// Stand-in for UnityEngine.UI: Text, Image and InputField hold their values; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class InputField : MonoBehaviour
    {
        [field: SerializeField] public string text { get; set; } = "";
    }
}
