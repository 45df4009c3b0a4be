/*
 * Moves the camera after the hero each frame, along an axis chosen from the hero's current room.
 * The camera travels at the hero's speed along its own direction. That direction starts at zero
 * and is set only inside LateUpdate, from the room's exit and entrance sides. With no entrance, it
 * heads straight toward the exit. When the entrance is on a perpendicular side, the camera travels
 * until it reaches the room centre, snaps to it, and turns toward the exit once the hero is
 * heading that way. The hero's room, direction and speed are read but never written.
 */
using UnityEngine;

public class Follow : MonoBehaviour {
    public Hero target;

    Vector2 direction = Vector2.zero;
    Vector2 up;
    Vector2 down;
    Vector2 left;
    Vector2 right;

    void Awake() {
        Application.targetFrameRate = 60;

        // An orthographic size of half the pixel height makes one world unit match one screen
        // pixel.
        Camera.main.orthographicSize = Camera.main.pixelHeight / 2;

        up = new Vector2(0, 1);
        down = new Vector2(0, -1);
        left = new Vector2(-1, 0);
        right = new Vector2(1, 0);
    }

    void Start() {

    }
	
    /// <summary>
    /// Runs in LateUpdate, so it sees the hero's position and direction after this frame's
    /// movement.
    /// </summary>
    void LateUpdate() {
        if (target.room == null) return;
        // Nothing moves while the hero has no room or is standing still.
        if (target.direction == Vector2.zero) return;

        Vector3 position = transform.position;
        // The step uses the direction chosen on an earlier frame; the switch below only changes
        // direction for later frames. While direction is zero, the position stays where it is.
        position = new Vector3(position.x + Time.deltaTime * target.speed * direction.x, position.y + Time.deltaTime * target.speed * direction.y, position.z);

        // The vertical stopping points below are lowered by half the banner height reported by
        // MobileAds.
        float adPixelsY = Singleton<MobileAds>.Instance.AdPixels.y;

        switch (target.room.exit) {
            case Room.Orientation.Top:
                // An entrance on the same axis as the exit leaves both direction and position
                // untouched.
                switch (target.room.entrance) {
                    case Room.Orientation.None:
                        direction = up;
                        break;
                    case Room.Orientation.Top:
                        break;
                    case Room.Orientation.Bottom:
                        break;
                    case Room.Orientation.Left:
                        // Example: the room is centred at x 0 and the camera, moving right,
                        // reaches x 2.5. It is clamped to 0. Direction becomes up only if the hero
                        // is already moving up; otherwise it stays as it was and the clamp repeats
                        // next frame.
                        if (position.x >= target.room.transform.position.x) {
                            position.x = target.room.transform.position.x;
                            if (target.direction == up) {
                                direction = up;
                            }
                        }
                        break;
                    case Room.Orientation.Right:
                        // From a right entrance the camera moves left, so the centre is approached
                        // from the other side.
                        if (position.x <= target.room.transform.position.x) {
                            position.x = target.room.transform.position.x;
                            if (target.direction == up) {
                                direction = up;
                            }
                        }
                        break;
                }
                break;
            case Room.Orientation.Bottom:
                switch (target.room.entrance) {
                    case Room.Orientation.None:
                        direction = down;
                        break;
                    case Room.Orientation.Top:
                        break;
                    case Room.Orientation.Bottom:
                        break;
                    case Room.Orientation.Left:
                        if (position.x >= target.room.transform.position.x) {
                            position.x = target.room.transform.position.x;
                            if (target.direction == down) {
                                direction = down;
                            }
                        }
                        break;
                    case Room.Orientation.Right:
                        if (position.x <= target.room.transform.position.x) {
                            position.x = target.room.transform.position.x;
                            if (target.direction == down) {
                                direction = down;
                            }
                        }
                        break;
                }
                break;
            case Room.Orientation.Left:
                switch (target.room.entrance) {
                    case Room.Orientation.None:
                        direction = left;
                        break;
                    case Room.Orientation.Top:
                        // Example: the room is at y 400 and the banner is 100 pixels, so the stop
                        // line is 350. A camera moving down that reaches 348 is held at 350 until
                        // the hero turns left.
                        if (position.y <= target.room.transform.position.y - adPixelsY / 2) {
                            position.y = target.room.transform.position.y - adPixelsY / 2;
                            if (target.direction == left) {
                                direction = left;
                            }
                        }
                        break;
                    case Room.Orientation.Bottom:
                        // From a bottom entrance the camera moves up, so the same stop line is
                        // approached from below.
                        if (position.y >= target.room.transform.position.y - adPixelsY / 2) {
                            position.y = target.room.transform.position.y - adPixelsY / 2;
                            if (target.direction == left) {
                                direction = left;
                            }
                        }
                        break;
                    case Room.Orientation.Left:
                        break;
                    case Room.Orientation.Right:
                        break;
                }
                break;
            case Room.Orientation.Right:
                switch (target.room.entrance) {
                    case Room.Orientation.None:
                        direction = right;
                        break;
                    case Room.Orientation.Top:
                        if (position.y <= target.room.transform.position.y - adPixelsY / 2) {
                            position.y = target.room.transform.position.y - adPixelsY / 2;
                            if (target.direction == right) {
                                direction = right;
                            }
                        }
                        break;
                    case Room.Orientation.Bottom:
                        if (position.y >= target.room.transform.position.y - adPixelsY / 2) {
                            position.y = target.room.transform.position.y - adPixelsY / 2;
                            if (target.direction == right) {
                                direction = right;
                            }
                        }
                        break;
                    case Room.Orientation.Left:
                        break;
                    case Room.Orientation.Right:
                        break;
                }
                break;
        }

        transform.position = position;
    }
}
