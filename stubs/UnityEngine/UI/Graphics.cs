// Stand-in for UnityEngine.UI's Graphic, Text and Image (engine not in the repository):
// the values the scripts set are stored; nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		public Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
	}
}
