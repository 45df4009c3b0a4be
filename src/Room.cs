/*
 * Builds a screen-sized room when it starts, from the entrance and exit sides set before Start
 * runs. Each of the four sides gets either a Door, when it is the entrance or the exit, or a Wall,
 * placed half a wall thickness inside the room's edge. The exit door uses this room's exitSize,
 * while the entrance door takes the previous room's exitSize, so it matches the opening the block
 * just left through. A smaller trigger box tagged "Room" lets Hero notice when it has entered.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
	/// <summary>
	/// Chain links set by RoomBuilder; previous must be set whenever entrance names a side, since
	/// that door reads previous.exitSize.
	/// </summary>
	public Room previous;
	public Room next;

	public enum Orientation
	{
		None,
		Top,
		Bottom,
		Left,
		Right
	}

	public Orientation entrance;
	public Orientation exit;
	/// <summary>
	/// Width of this room's exit opening; the next room's entrance door copies it.
	/// </summary>
	public float exitSize;

    /// <summary>
    /// Runs after RoomBuilder has set entrance, exit, exitSize and previous, because AddComponent
    /// returns before Start is called.
    /// </summary>
    void Start()
    {
		float height = Singleton<Configuration>.Instance.ScreenUnits.y;
		float width = Singleton<Configuration>.Instance.ScreenUnits.x;
		float wallThickness = Singleton<Configuration>.Instance.WallThickness;
		float heroSize = Singleton<Configuration>.Instance.HeroSize;

		GameObject child;
		Door door;
		Wall wall;

		// This collider is only here to let the Hero know when he's inside
		BoxCollider2D boxCollider = gameObject.AddComponent<BoxCollider2D>();
		// Inset from each side by a wall and a hero size, so it triggers only once the block is
		// well inside; e.g. width 10, wall 0.5, hero 1 gives 10 − 1 − 2 = 7.
		boxCollider.size = new Vector2(width - 2 * wallThickness - 2 * heroSize, height - 2 * wallThickness  - 2 * heroSize);
		boxCollider.isTrigger = true;
		gameObject.name = "Room";
		gameObject.tag = "Room";

		// -- Top ------------------------------------------------------
		if (entrance == Orientation.Top || exit == Orientation.Top) {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(0, height / 2 - wallThickness / 2);

			door = child.AddComponent<Door>();
			door.orientation = Door.Orientation.Horizontal;
			door.thickness = wallThickness;
			door.room = this;
			door.size = exitSize;
			// For the entrance side the door takes the previous room's exit width and is marked as
			// entrance, which Hero checks for T-junctions.
			if (entrance == Orientation.Top) {
				door.size = this.previous.exitSize;
				door.isEntrance = true;
			}
		} else {
			// A side that is neither entrance nor exit is closed by a wall, which kills the block
			// on contact.
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(0, height / 2 - wallThickness / 2);

			wall = child.AddComponent<Wall>();
			wall.orientation = Wall.Orientation.Horizontal;
			wall.thickness = wallThickness;
		}

		// -- Bottom ---------------------------------------------------
		if (entrance == Orientation.Bottom || exit == Orientation.Bottom) {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(0, -height / 2 + wallThickness / 2);

			door = child.AddComponent<Door>();
			door.orientation = Door.Orientation.Horizontal;
			door.thickness = wallThickness;
			door.room = this;
			door.size = exitSize;
			if (entrance == Orientation.Bottom) {
				door.size = this.previous.exitSize;
				door.isEntrance = true;
			}
		} else {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(0, -height / 2 + wallThickness / 2);

			wall = child.AddComponent<Wall>();
			wall.orientation = Wall.Orientation.Horizontal;
			wall.thickness = wallThickness;
		}

		// -- Left ------------------------------------------------------
		if (entrance == Orientation.Left || exit == Orientation.Left) {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(-width / 2 + wallThickness / 2, 0);

			door = child.AddComponent<Door>();
			door.orientation = Door.Orientation.Vertical;
			door.thickness = wallThickness;
			door.room = this;
			door.size = exitSize;
			if (entrance == Orientation.Left) {
				door.size = this.previous.exitSize;
				door.isEntrance = true;
			}
		} else {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(-width / 2 + wallThickness / 2, 0);

			wall = child.AddComponent<Wall>();
			wall.orientation = Wall.Orientation.Vertical;
			wall.thickness = wallThickness;
		}

		// -- Right -------------------------------------------------------
		if (entrance == Orientation.Right || exit == Orientation.Right) {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(width / 2 - wallThickness / 2, 0);

			door = child.AddComponent<Door>();
			door.orientation = Door.Orientation.Vertical;
			door.thickness = wallThickness;
			door.room = this;
			door.size = exitSize;
			if (entrance == Orientation.Right) {
				door.size = this.previous.exitSize;
				door.isEntrance = true;
			}
		} else {
			child = new GameObject();
			child.transform.parent = transform;
			child.transform.localPosition = new Vector2(width / 2 - wallThickness / 2, 0);

			wall = child.AddComponent<Wall>();
			wall.orientation = Wall.Orientation.Vertical;
			wall.thickness = wallThickness;
		}
    }
}
