// Unity の UI (UnityEngine.UI) の代役: 絵も文字も描かず、値を持つだけのコンポーネント。
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        /// <summary>
        /// Keeps null; Unity's setter turns null into an empty string.
        /// </summary>
        public virtual string text { get; set; } = "";
    }
}
