/*
 * Builds a doorway in a room wall at start-up. Awake loads one wall material that every Door
 * shares. Start works out where a gap of width size sits across the screen, then creates two solid
 * frame segments on either side of it. Each segment is a kinematic 2D box collider with a child
 * quad drawn in the wall material, and the segments are named and tagged as entrance or exit from
 * isEntrance.
 */
using UnityEngine;

public class Door : MonoBehaviour {
    public Room room;
    public bool isEntrance;
    public Orientation orientation;

    public float thickness;
    public float size;

    public enum Orientation { Horizontal, Vertical };

    /// <summary>
    /// Static, so the first Door to wake loads and tints the material and later ones reuse it.
    /// </summary>
    private static Material material = null;

    void Awake() {
        if (material == null) {
            material = Resources.Load<Material>("Material/Wall");
            // The color is set on the loaded material itself; every quad uses it through
            // sharedMaterial, so all walls take this color.
            material.color = Singleton<Configuration>.Instance.WallColor;
        }
    }

    // Use this for initialization
    void Start() {
        Configuration configuration = Singleton<Configuration>.Instance;
        float screenHeight = configuration.ScreenUnits.y;
        float screenWidth = configuration.ScreenUnits.x;

        // Falls back to the nearest Room on this object or a parent when none was assigned.
        if (room == null) {
            room = GetComponentInParent<Room>();
        }

        Vector2 doorFrame1Position = Vector2.zero;
        Vector2 doorFrame2Position = Vector2.zero;
        Vector3 quadScale = new Vector3(thickness, thickness, 1);

        // Each segment runs from a screen edge to the gap edge and is centred between them.
        // Example, Horizontal with screenWidth 640 and size 100: segment 1 has centre x (-320 +
        // 50) / 2 - 50 = -185 and length 270, so it covers -320 to -50; segment 2 mirrors it at
        // 185 and covers 50 to 320.
        switch (orientation) {
            case Orientation.Horizontal:
                doorFrame1Position.x = (-screenWidth / 2 + size / 2) / 2 - size / 2;
                doorFrame2Position.x = (screenWidth / 2 - size / 2) / 2 + size / 2;
                quadScale.x = screenWidth / 2 - size / 2;
                break;
            case Orientation.Vertical:
                // Vertical puts segment 1 above the gap and segment 2 below it, with the length
                // along y.
                doorFrame1Position.y = (screenHeight / 2 - size / 2) / 2 + size / 2;
                doorFrame2Position.y = (-screenHeight / 2 + size / 2) / 2 - size / 2;
                quadScale.y = screenHeight / 2 - size / 2;
                break;
        }

        if (isEntrance) {
            gameObject.name = "Door - Entrance";
            // A tag must be defined in the project's tag list, or Unity throws when it is
            // assigned.
            gameObject.tag = "Door - Entrance";
        } else {
            gameObject.name = "Door - Exit";
            gameObject.tag = "Door - Exit";
        }

        GameObject doorFrame1 = new GameObject();
        doorFrame1.transform.parent = transform;
        doorFrame1.transform.localPosition = doorFrame1Position;

        Rigidbody2D doorFrame1Rigidbody2D = doorFrame1.AddComponent<Rigidbody2D>();
        // Kinematic, so physics never pushes the frame, while its collider still blocks other
        // bodies.
        doorFrame1Rigidbody2D.isKinematic = true;

        BoxCollider2D doorFrame1BoxCollider2D = doorFrame1.AddComponent<BoxCollider2D>();
        // The box takes the quad's x and y scale, with z dropped, so the collision shape matches
        // the drawn segment.
        doorFrame1BoxCollider2D.size = quadScale;

        if (isEntrance) {
            doorFrame1.name = "DoorFrame - Entrance";
            doorFrame1.tag = "DoorFrame - Entrance";
        } else {
            doorFrame1.name = "DoorFrame - Exit";
            doorFrame1.tag = "DoorFrame - Exit";
        }

        GameObject doorFrame1Quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        // Removes the quad's built-in 3D collider, so the segment's only collider is the 2D box on
        // its parent.
        DestroyImmediate(doorFrame1Quad.GetComponent<MeshCollider>());
        doorFrame1Quad.transform.parent = doorFrame1.transform;
        doorFrame1Quad.transform.localPosition = Vector3.zero;
        doorFrame1Quad.transform.localScale = quadScale;
        doorFrame1Quad.renderer.sharedMaterial = material;
        doorFrame1Quad.name = "Quad";

        GameObject doorFrame2 = new GameObject();
        doorFrame2.transform.parent = transform;
        doorFrame2.transform.localPosition = doorFrame2Position;

        Rigidbody2D doorFrame2Rigidbody2D = doorFrame2.AddComponent<Rigidbody2D>();
        doorFrame2Rigidbody2D.isKinematic = true;

        BoxCollider2D doorFrame2BoxCollider2D = doorFrame2.AddComponent<BoxCollider2D>();
        doorFrame2BoxCollider2D.size = quadScale;

        if (isEntrance) {
            doorFrame2.name = "DoorFrame - Entrance";
            doorFrame2.tag = "DoorFrame - Entrance";
        } else {
            doorFrame2.name = "DoorFrame - Exit";
            doorFrame2.tag = "DoorFrame - Exit";
        }

        GameObject doorFrame2Quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        DestroyImmediate(doorFrame2Quad.GetComponent<MeshCollider>());
        doorFrame2Quad.transform.parent = doorFrame2.transform;
        doorFrame2Quad.transform.localPosition = Vector3.zero;
        doorFrame2Quad.transform.localScale = quadScale;
        doorFrame2Quad.renderer.sharedMaterial = material;
        doorFrame2Quad.name = "Quad";
    }
}
