/*
 * Lays out an endless path of screen-sized rooms and keeps it a few rooms long. Start builds the
 * first room with no entrance and a right exit, gives it to Hero, then builds one more room. Each
 * later call places the next room one screen past the last room's exit, with its entrance on the
 * facing side and a random exit on a side turned by a right angle. The door width follows the
 * block's current size, so trimming narrows later doors. Every room gets a score label set into a
 * corner, and DeleteRoom deactivates the oldest room still active.
 */
using UnityEngine;
using System;

using TMPro;

public class RoomBuilder : MonoBehaviour
{
	public Font font;

	private float screenHeight;
	private float screenWidth;

	/// <summary>
	/// Parent of every room, in creation order, which DeleteRoom relies on to find the oldest.
	/// </summary>
	private GameObject rooms;
	/// <summary>
	/// Most recent room; the next room is placed relative to its exit.
	/// </summary>
	private Room last;
	private int roomsCreated = 0;

	private TextRenderer.TextRendererJob textRendererJob;

	void Awake() {
    }

    void Start()
    {
		screenHeight = Singleton<Configuration>.Instance.ScreenUnits.y;
		screenWidth = Singleton<Configuration>.Instance.ScreenUnits.x;

		Vector2 position = Vector2.zero;
		Room.Orientation entrance = Room.Orientation.None;
		Room.Orientation exit = Room.Orientation.Right;

		// The first room moves up by half the ad height, the same offset Hero applies to itself in
		// Start.
		position.y += Singleton<MobileAds>.Instance.AdPixels.y / 2;

		rooms = new GameObject();
		rooms.name = "Rooms";

		Hero hero = FindObjectOfType<Hero>();
		// The first exit uses the block's height because its exit is on the right, so the block
		// crosses it moving sideways.
		CreateRoom(position, entrance, exit, hero.gameObject.transform.localScale.y);
		hero.room = last;

		// A second room is built right away so the exit of the starting room leads somewhere.
		CreateRoom();
	}

    void Update()
    {
    }

	private void CreateRoom(Vector2 position, Room.Orientation entrance, Room.Orientation exit, float exitSize) {
		GameObject newRoomGameObject = new GameObject();
		newRoomGameObject.transform.parent = rooms.transform;
		newRoomGameObject.transform.position = position;

		Room newRoom = newRoomGameObject.AddComponent<Room>();
		newRoom.entrance = entrance;
		newRoom.exit = exit;
		// The opening is the given block size scaled by the configured DoorSize.
		newRoom.exitSize = exitSize * Singleton<Configuration>.Instance.DoorSize;

		// -- Score -------------------------------------------------------
		GameObject newScoreGameObject = new GameObject();
		newScoreGameObject.transform.parent = newRoomGameObject.transform;
		newScoreGameObject.transform.localPosition = Vector3.zero;
		newScoreGameObject.name = "Score";

		TextMeshPro newScoreTextMeshPro = newScoreGameObject.AddComponent<TextMeshPro>();
		newScoreTextMeshPro.isOrthographic = true;
		newScoreTextMeshPro.alignment = AlignmentTypes.Center;
		newScoreTextMeshPro.color = Singleton<Configuration>.Instance.SlicedScoreColor;
		// Shows the count before this room, so room n shows n, which matches Hero's score once the
		// block enters room n.
		newScoreTextMeshPro.text = roomsCreated.ToString();
		newScoreTextMeshPro.fontSize = Mathf.RoundToInt(Singleton<Configuration>.Instance.WallThickness * 3);
		RepositionScore(newRoomGameObject, entrance, exit, newScoreGameObject);

		// Appends to the doubly linked chain; the first room has no previous.
		newRoom.previous = last;
		if (last != null) {
			last.next = newRoom;
		}
		last = newRoom;
		roomsCreated++;
	}

	// Not called the first time
	public void CreateRoom() {
		Vector2 position = last.gameObject.transform.position;
		Room.Orientation entrance = Room.Orientation.None;
		Room.Orientation exit = Room.Orientation.None;
		float exitSize = 0;

		// Moves one screen past the last exit and picks one of the two perpendicular sides at
		// random, so exits alternate between horizontal and vertical sides.
		switch (last.exit)
		{
			case Room.Orientation.Top:
				position.y += screenHeight;
				entrance = Room.Orientation.Bottom;
				exit = Room.Orientation.Left;
				if (UnityEngine.Random.value > 0.5f) {
					exit = Room.Orientation.Right;
				}
				break;
			case Room.Orientation.Bottom:
				position.y -= screenHeight;
				entrance = Room.Orientation.Top;
				exit = Room.Orientation.Left;
				if (UnityEngine.Random.value > 0.5f) {
					exit = Room.Orientation.Right;
				}
				break;
			case Room.Orientation.Left:
				position.x -= screenWidth;
				entrance = Room.Orientation.Right;
				exit = Room.Orientation.Top;
				if (UnityEngine.Random.value > 0.5f) {
					exit = Room.Orientation.Bottom;
				}
				break;
			case Room.Orientation.Right:
				position.x += screenWidth;
				entrance = Room.Orientation.Left;
				exit = Room.Orientation.Top;
				if (UnityEngine.Random.value > 0.5f) {
					exit = Room.Orientation.Bottom;
				}
				break;
			case Room.Orientation.None:
				// Oops, I failed to handle the previous exit
				break;
		}

		GameObject hero = FindObjectOfType<Hero>().gameObject;
		// Because exits alternate, even rooms exit sideways and use the block's height, while odd
		// rooms exit up or down and use its width, the size across the opening.
		if (roomsCreated % 2 == 0) {
			exitSize = hero.transform.localScale.y;
		} else {
			exitSize = hero.transform.localScale.x;
		}

		CreateRoom(position, entrance, exit, exitSize);
	}

	/// <summary>
	/// GetComponentInChildren skips inactive objects by default, so this returns the first active
	/// room in creation order, that is the oldest still shown.
	/// </summary>
	public void DeleteRoom() {
		Room oldestRoom = rooms.GetComponentInChildren<Room>();
		oldestRoom.gameObject.SetActive(false);
	}

	/// <summary>
	/// Anchors the label in the corner where the entrance wall meets the wall opposite the exit,
	/// 1.25 wall thicknesses in from the screen edges, then nudges it by font-size factors.
	/// </summary>
	private void RepositionScore(GameObject room, Room.Orientation entrance, Room.Orientation exit, GameObject score) {
		Configuration configuration = Singleton<Configuration>.Instance;
		Vector3 position = room.transform.position;
		TextMeshPro textMeshPro = score.GetComponent<TextMeshPro>();

		// Left-anchored labels starting with "1" shift left by 0.125 of the font size; e.g. font
		// size 3 shifts by 0.375.
		float more = 0;
		if (textMeshPro.text.StartsWith("1")) {
			more = 0.125f;
		}

		// Right anchors shift left by 0.075 of the font size and bottom anchors shift down by
		// 0.125 of it.
		if (entrance == Room.Orientation.Top) {
			if (exit == Room.Orientation.Left) {
				textMeshPro.anchor = AnchorPositions.TopRight;
				position.x += configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * 0.075f;
			} else {
				textMeshPro.anchor = AnchorPositions.TopLeft;
				position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * more;
			}
		} else if (entrance == Room.Orientation.Bottom) {
			if (exit == Room.Orientation.Left) {
				textMeshPro.anchor = AnchorPositions.BottomRight;
				position.x += configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y -= configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * 0.075f;
				position.y -= textMeshPro.fontSize * 0.125f;
			} else {
				textMeshPro.anchor = AnchorPositions.BottomLeft;
				position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y -= configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * more;
				position.y -= textMeshPro.fontSize * 0.125f;
			}
		} else if (entrance == Room.Orientation.Left) {
			if (exit == Room.Orientation.Top) {
				textMeshPro.anchor = AnchorPositions.BottomLeft;
				position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y -= configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * more;
				position.y -= textMeshPro.fontSize * 0.125f;
			} else {
				textMeshPro.anchor = AnchorPositions.TopLeft;
				position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * more;
			}
		} else if (entrance == Room.Orientation.Right) {
			if (exit == Room.Orientation.Top) {
				textMeshPro.anchor = AnchorPositions.BottomRight;
				position.x += configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y -= configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * 0.075f;
				position.y -= textMeshPro.fontSize * 0.125f;
			} else {
				textMeshPro.anchor = AnchorPositions.TopRight;
				position.x += configuration.ScreenUnits.x / 2 - configuration.WallThickness * 1.25f;
				position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness * 1.25f;
				position.x -= textMeshPro.fontSize * 0.075f;
			}
		} else {
			// The first room, with no entrance, uses a one-wall-thickness inset; its right exit
			// puts the label top left.
			switch (exit) {
				case Room.Orientation.Top:
					textMeshPro.anchor = AnchorPositions.BottomLeft;
					position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness;
					position.y -= configuration.ScreenUnits.y / 2 - configuration.WallThickness;
					break;
				case Room.Orientation.Bottom:
					textMeshPro.anchor = AnchorPositions.TopLeft;
					position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness;
					position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness;
					break;
				case Room.Orientation.Left:
					textMeshPro.anchor = AnchorPositions.TopRight;
					position.x += configuration.ScreenUnits.x / 2 - configuration.WallThickness;
					position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness;
					break;
				case Room.Orientation.Right:
					textMeshPro.anchor = AnchorPositions.TopLeft;
					position.x -= configuration.ScreenUnits.x / 2 - configuration.WallThickness;
					position.y += configuration.ScreenUnits.y / 2 - configuration.WallThickness;
					break;
			}
		}

		score.transform.position = position;
	}
}
