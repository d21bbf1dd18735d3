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

    /// <summary>Raises onValueChanged whenever its text changes, typed or set from code.</summary>
    public class InputField : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public Events.UnityEvent<string> onValueChanged { get; } = new Events.UnityEvent<string>();
        public string text
        {
            get { return m_Text; }
            set { if (m_Text == value) return; m_Text = value ?? ""; onValueChanged.Invoke(m_Text); }
        }
    }
}
