/*
 * Builds a static 2D wall at runtime. Start gives it a kinematic Rigidbody2D, a BoxCollider2D and
 * a quad visual, all sized to the full screen width (horizontal) or height (vertical) at the given
 * thickness. The quad uses one Material shared by every wall.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{	
	public enum Orientation { Horizontal, Vertical }
	
	public Orientation orientation;
	public float thickness;
	
	/// <summary>
	/// Static, so the first Awake loads it and sets the configured color once for all walls.
	/// </summary>
	private static Material material = null;
	
	void Awake()
	{
		if(material == null)
		{
			material = Resources.Load<Material>("Material/Wall");
			material.color = Singleton<Configuration>.Instance.WallColor;
		}
		
		name = "Wall";
		tag = "Wall";
	}
	
	// Use this for initialization
	void Start ()
	{	
		float height = Singleton<Configuration>.Instance.ScreenUnits.y;
		float width = Singleton<Configuration>.Instance.ScreenUnits.x;
		
		Vector3 dimensions = new Vector3(thickness, thickness, 1);
		
		switch(orientation)
		{
		case Orientation.Horizontal:
			dimensions.x = width;
			break;
		case Orientation.Vertical:
			dimensions.y = height;
			break;
		}
		
		gameObject.AddComponent<Rigidbody2D>().isKinematic = true;			
		gameObject.AddComponent<BoxCollider2D>().size = dimensions;
		
		GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		// The quad's MeshCollider is removed so the BoxCollider2D is the wall's only collider.
		DestroyImmediate(quad.GetComponent<MeshCollider>());
		quad.transform.parent = transform;
		quad.transform.localPosition = Vector3.zero;
		quad.transform.localScale = dimensions;
		quad.renderer.sharedMaterial = material;
	}
}
