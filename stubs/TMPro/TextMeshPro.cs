// Stand-in for TextMesh Pro (not the package itself): a text component that keeps what is set on
// it; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public enum AlignmentTypes { TopLeft, Center }

	public enum AnchorPositions { TopLeft, TopRight, BottomLeft, BottomRight }

	public class TextMeshPro : MonoBehaviour
	{
		public bool isOrthographic;
		public AlignmentTypes alignment;
		public Color color = Color.white;
		public string text = string.Empty;
		public float fontSize = 36;
		public AnchorPositions anchor;
	}
}
