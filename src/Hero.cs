/*
 * Drives a block that moves each frame in a straight line, turns only toward the current room's
 * exit when tapped or swiped, and reacts to trigger contacts. Entering a room trigger updates the
 * score, asks RoomBuilder for a new room ahead and deactivates the oldest one. Touching a wall
 * kills the block. Crossing an exit door frame trims the block where it overlaps the frame, and an
 * entrance frame does the same at a T-junction. The trim is stored in orientation and overlap
 * during the trigger callback, and the next Update spawns the cut-off piece through Slice. Die
 * sets dead, which stops Update, and a delayed coroutine submits the score and loads the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class Hero : MonoBehaviour {

	/// <summary>
	/// Incremented once per room entered after the second room trigger, so it equals the number of
	/// the room the block is in; submitted to the leaderboard after death.
	/// </summary>
	private ObscuredInt score = 0;

	public float speed = 100f;
	public Vector2 direction = Vector2.zero;

	/// <summary>
	/// Hand-off between OnTriggerEnter2D and Update: the trigger stores which side was cut and how
	/// deep, and Update spawns that piece once and resets orientation to None, so each trim yields
	/// at most one falling slice.
	/// </summary>
	private Orientation orientation;
	private float overlap;
	/// <summary>
	/// Counts room triggers entered; the first one is the starting room and neither scores nor
	/// builds.
	/// </summary>
	private int roomsEntered = 0;
	private bool dead;

	public PhysicsMaterial2D physicsMaterial2D;

	private Vector3 initialMousePosition;
	/// <summary>
	/// Unit vectors compared against direction to find the movement axis; direction is only ever
	/// set to one of these or to zero.
	/// </summary>
	private Vector2 up;
	private Vector2 down;
	private Vector2 left;
	private Vector2 right;

	/// <summary>
	/// Static, so every Hero shares them; they are loaded and tinted with the configured hero color
	/// only while sliceMaterial is still null.
	/// </summary>
	private static Material material;
	private static Material sliceMaterial = null;

	private AudioSource audioSource;
	public AudioClip perfectClip;
	public AudioClip sliceClip;
	public AudioClip thudClip;
	public AudioClip bounceClip;
	public AudioClip changeDirectionClip;
	/// <summary>
	/// Halved after every bounce sound, giving 0.3, then 0.15, then 0.075, so repeated bounces fade
	/// out.
	/// </summary>
	private float bounceVolume = 0.3f;

	/// <summary>
	/// Set once a swipe has turned the block, so a single press can't turn it twice.
	/// </summary>
	private bool swiped;
	private Vector2 lastDirection;

	public Room room;

	/// <summary>
	/// Reset whenever a room trigger is entered; the perfect sound plays only while both are false.
	/// </summary>
	private bool perfectInThisRoom;
	private bool slicedInThisRoom;

	/// <summary>
	/// Real time of the last bounce sound; zero means none has played yet.
	/// </summary>
	private float lastBouncPlay;

	/// <summary>
	/// A trigger event from the same collider as the previous one is dropped, so two entries in a
	/// row from one collider count once.
	/// </summary>
	Collider2D lastCollider2DEntered;
	Collider2D lastCollider2DExited;

	void Awake() {
		Configuration configuration = Singleton<Configuration>.Instance;
		audioSource = GetComponent<AudioSource>();

		if (sliceMaterial == null) {
			material = Resources.Load<Material>("Material/Hero");
			material.color = Singleton<Configuration>.Instance.HeroColor;

			sliceMaterial = Resources.Load<Material>("Material/Slice");
			sliceMaterial.color = Singleton<Configuration>.Instance.HeroColor;
		}

		this.GetComponent<Renderer>().sharedMaterial = material;

		up = new Vector2(0, 1);
		down = new Vector2(0, -1);
		left = new Vector2(-1, 0);
		right = new Vector2(1, 0);

		roomsEntered = 0;

		speed = configuration.HeroSpeed;
		transform.localScale = new Vector3(configuration.HeroSize, configuration.HeroSize, 1f);
		// With the default 2D gravity of 9.81, this gives falling bodies an acceleration of one
		// screen height per second squared; e.g. ScreenUnits.y 10 gives gravityScale of about
		// 1.02.
		GetComponent<Rigidbody2D>().gravityScale = configuration.ScreenUnits.y / 9.81f;
		
		// The saved mute setting is applied only if one exists; otherwise the AudioSource keeps
		// its own value.
		if (ObscuredPrefs.HasKey("MUTE")) {
			GetComponent<AudioSource>().mute = ObscuredPrefs.GetBool("MUTE");
		}

		Camera.main.backgroundColor = Singleton<Configuration>.Instance.SlicedBackgroundColor;
	}

	void Start() {
		initialMousePosition = Vector2.zero;
		// Raised by half the ad height, the same offset RoomBuilder gives the first room, so the
		// block starts centred in it.
		transform.position = new Vector3(transform.position.x, transform.position.y + Singleton<MobileAds>.Instance.AdPixels.y / 2, transform.position.z);
	}

    void Update() {
		Configuration configuration = Singleton<Configuration>.Instance;

		// After death the physics body moves the block; input and trimming stop.
		if (dead == true) {
			return;
		}
		
		// Consumes a trim stored by OnTriggerEnter2D; transform already holds the trimmed size and
		// position here, which Slice relies on to place the cut piece.
		if (orientation != Orientation.None) {
			Slice(orientation, overlap);
			orientation = Orientation.None;
		}

		// Moves speed world units per second along direction; a zero direction, before the first
		// input, leaves the block still.
		transform.position = new Vector3(transform.position.x + Time.deltaTime * speed * direction.x, transform.position.y + Time.deltaTime * speed * direction.y, transform.position.z);

		// A Swipe setting of zero means tap mode: any press turns the block toward the current
		// room's exit.
		if (configuration.Swipe == 0) {
			if (Input.GetMouseButtonDown(0)) {
				switch (room.exit)
				{
					case Room.Orientation.Top:
						direction = up;
						break;
					case Room.Orientation.Bottom:
						direction = down;
						break;
					case Room.Orientation.Left:
						direction = left;
						break;
					case Room.Orientation.Right:
						direction = right;
						break;
					default:
						break;
				}
			}
		} else {
			if (Input.GetMouseButton(0)) {
				if (Input.GetMouseButtonDown(0)) {
					// Drag origin in world space, taken once per press so the drag is measured
					// from where the finger went down.
					initialMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					swiped = false;
				}
	
				Vector2 drag = Camera.main.ScreenToWorldPoint(Input.mousePosition) - initialMousePosition;
				// The drag must be longer than Swipe, point toward the exit and be mostly along
				// its axis; e.g. exit Top, Swipe 1: drag (0.2, 1.5) turns up, drag (1.5, 1.2) does
				// not.
				if (drag.magnitude > configuration.Swipe && !swiped) {
					switch (room.exit)
					{
						case Room.Orientation.Top:
							if (drag.y > 0 && Mathf.Abs(drag.y) > Mathf.Abs(drag.x)) {
								direction = up;
								swiped = true;
							}
							break;
						case Room.Orientation.Bottom:
							if (drag.y < 0 && Mathf.Abs(drag.y) > Mathf.Abs(drag.x)) {
								direction = down;
								swiped = true;
							}
							break;
						case Room.Orientation.Left:
							if (drag.x < 0 && Mathf.Abs(drag.x) > Mathf.Abs(drag.y)) {
								direction = left;
								swiped = true;
							}
							break;
						case Room.Orientation.Right:
							if (drag.x > 0 && Mathf.Abs(drag.x) > Mathf.Abs(drag.y)) {
								direction = right;
								swiped = true;
							}
							break;
						default:
							break;
					}
				}
			}
		}

		// The turn sound plays once per change of direction, not every frame.
		if (direction != lastDirection) {
			lastDirection = direction;
			if (changeDirectionClip != null) {
				audioSource.PlayOneShot(changeDirectionClip, 0.25f);
			}
		}

		// Perfect means the block's far edge passed half a screen from the room centre without any
		// trim; e.g. ScreenUnits.y 10, height 1, offset 4.6 gives 4.6 + 0.5 = 5.1 > 5, so the
		// sound plays once for this room.
		if (slicedInThisRoom == false && perfectInThisRoom == false) {
			if (direction == up || direction == down) {
				if (Mathf.Abs((transform.position - room.transform.position).y) + transform.localScale.y / 2 > Singleton<Configuration>.Instance.ScreenUnits.y / 2) {
					audioSource.PlayOneShot(perfectClip, 0.25f);
					perfectInThisRoom = true;
				}
			} else if (direction == left || direction == right) {
				if (Mathf.Abs((transform.position - room.transform.position).x) + transform.localScale.x / 2 > Singleton<Configuration>.Instance.ScreenUnits.x / 2) {
					audioSource.PlayOneShot(perfectClip, 0.25f);
					perfectInThisRoom = true;
				}
			}
		}
	}

	private enum Orientation {
		None,
		Top,
		Bottom,
		Left,
		Right
	}

	/// <summary>
	/// Dispatches on the other collider's tag: room triggers update score and rooms, walls kill,
	/// and exit frames (or entrance frames at a T-junction) trim the block.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		if (lastCollider2DEntered == other) {
			return;
		}
		lastCollider2DEntered = other;

		// -- Dead --------------------------------------------------------
		if (dead) {
			// Once dead, only bounce sounds: at most one per 0.025 s of real time and none while
			// the source is playing, each at half the previous volume.
			if (other.CompareTag("Wall") || other.CompareTag("DoorFrame - Exit") || other.CompareTag("DoorFrame - Entrance")) {
				if (bounceClip != null && !audioSource.isPlaying) {
					if (lastBouncPlay == 0 || Time.realtimeSinceStartup - lastBouncPlay > 0.025f) {
						lastBouncPlay = Time.realtimeSinceStartup;
						audioSource.PlayOneShot(bounceClip, bounceVolume);
						bounceVolume *= 0.5f;
					}
				}
			}

			return;
		}

		// -- Handle inner room -------------------------------------------
		if (other.CompareTag("Room")) {
			perfectInThisRoom = false;
			slicedInThisRoom = false;

			// The capture taken at each room entry is the one saved after death.
			Singleton<Social>.Instance.CaptureScreenshot();
			room = other.gameObject.GetComponent<Room>();

			roomsEntered++;
			RoomBuilder roomBuilder = FindObjectOfType<RoomBuilder>();

			// E.g. entering the first room gives count 1 and nothing happens; the next gives count
			// 2, builds a room and makes score 1; from count 3 on, the oldest active room is also
			// deactivated.
			if (roomsEntered > 1) {
				roomBuilder.CreateRoom();
				score++;
			}

			if (roomsEntered > 2) {
				roomBuilder.DeleteRoom();
			}
		}

		// -- Die ---------------------------------------------------------
		if (other.CompareTag("Wall")) {
			Die ();
		}

		// -- Ignore T-junction -------------------------------------------
		bool tJunction = false;
		// An entrance frame counts only if it belongs to the current room and the block moves
		// across the entrance side, that is after turning toward the exit; while still coming in
		// along the entrance axis it is passed through.
		if (other.CompareTag("DoorFrame - Entrance") && room == other.transform.parent.GetComponent<Door>().room) {
			switch (room.entrance) {
				case Room.Orientation.Top:
					if (direction == left || direction == right) {
						tJunction = true;
					}
					break;
				case Room.Orientation.Bottom:
					if (direction == left || direction == right) {
						tJunction = true;
					}
					break;
				case Room.Orientation.Left:
					if (direction == up || direction == down) {
						tJunction = true;
					}
					break;
				case Room.Orientation.Right:
					if (direction == up || direction == down) {
						tJunction = true;
					}
					break;
			}
		}

		// -- Slice -------------------------------------------------------
		if (other.CompareTag("DoorFrame - Exit") || tJunction) {
			// Trims the block along the axis across its motion by how far its collider overlaps
			// the frame, keeping the side away from the frame in place. E.g. width 2 at x 0 moving
			// up, frame to the right with its min x at 0.5: overlap 0.5, width 1.5, x −0.25, cut
			// side Right.
			Vector3 size = transform.localScale;
			Vector3 position = transform.position;
			orientation = Orientation.None;
			overlap = 0;

			// Horizontal slices
			if (direction == up || direction == down) {
				if (transform.position.x < other.transform.position.x) {
					overlap = GetComponent<Collider2D>().bounds.max.x - other.GetComponent<Collider2D>().bounds.min.x;
					// If the overlap covers the whole width nothing would remain, so the block
					// dies instead of being trimmed.
					if (overlap >= size.x) { 
						Die();
					} else {
						size.x -= overlap;
						position.x -= overlap / 2;
						orientation = Orientation.Right;
					}

					// Marks the room as sliced even when the overlap killed the block, which
					// blocks the perfect sound.
					slicedInThisRoom = true;
				} else {
					overlap = other.GetComponent<Collider2D>().bounds.max.x - GetComponent<Collider2D>().bounds.min.x;
					if (overlap >= size.x) { 
						Die();
					} else {
						size.x -= overlap;
						position.x += overlap / 2;
						orientation = Orientation.Left;
					}

					slicedInThisRoom = true;
				}
			} 

			// Vertical Slices
			else if (direction == left || direction == right) {
				if (transform.position.y < other.transform.position.y) {
					overlap = GetComponent<Collider2D>().bounds.max.y - other.GetComponent<Collider2D>().bounds.min.y;
					if (overlap >= size.y) { 
						Die();
					} else {
						size.y -= overlap;
						position.y -= overlap / 2;
						orientation = Orientation.Top;
					}

					slicedInThisRoom = true;
				} else {
					overlap = other.GetComponent<Collider2D>().bounds.max.y - GetComponent<Collider2D>().bounds.min.y;
					if (overlap >= size.y) { 
						Die();
					} else {
						size.y -= overlap;
						position.y += overlap / 2;
						orientation = Orientation.Bottom;
					}

					slicedInThisRoom = true;
				}
			} 

			// The block never shrinks below one unit on either axis, even when the overlap would
			// make it smaller.
			if (size.x < 1) {
				size.x = 1f;
			}

			if (size.y < 1) {
				size.y = 1f;
			}

			transform.localScale = size;
			transform.position = position;
		} 
	}

	// DEBUG
	void OnTriggerExit2D(Collider2D other) {
		if (lastCollider2DExited == other) {
			return;
		}
		lastCollider2DExited = other;

		Debug.Log("Exiting: " + other.name);
    }

	void OnCollisionEnter2D(Collision2D collision2d) {
	}

	void OnCollisionExit2D(Collision2D collision2d) {
    }

	/// <summary>
	/// Spawns the cut-off piece as a new physics quad next to the trimmed edge, with the block's
	/// gravity, the given bounce material and an impulse that depends on the cut side and
	/// direction.
	/// </summary>
	void Slice(Orientation orientation, float size) {
		if (sliceClip != null) {
			audioSource.PlayOneShot(sliceClip, 0.5f);
		}

		GameObject slice = GameObject.CreatePrimitive(PrimitiveType.Quad);
		// The quad's 3D mesh collider is removed immediately because 2D physics ignores it; a
		// BoxCollider2D takes its place.
		DestroyImmediate(slice.GetComponent<MeshCollider>());

		Rigidbody2D rigidbody2D = slice.AddComponent<Rigidbody2D>();
		BoxCollider2D collider2D = slice.AddComponent<BoxCollider2D>();

		rigidbody2D.gravityScale = GetComponent<Rigidbody2D>().gravityScale;
		collider2D.sharedMaterial = physicsMaterial2D;

		slice.GetComponent<Renderer>().sharedMaterial = sliceMaterial;

		slice.name = "Slice";
		slice.tag = "Slice";

		// Pieces are at least one unit thick, so a smaller overlap still gives a one-unit piece.
		if (size < 1) { size = 1; }
		Vector3 position = transform.position;
		Vector3 localScale = transform.localScale;
		Vector2 force = Vector2.zero;
		float torque = 0;

		switch (orientation) {
			case Orientation.Top:
				// Placed just beyond the trimmed edge; for a Right cut in the example above, −0.25
				// + 0.75 + 0.25 = 0.75 with width 0.5, which covers the part that was removed.
				position.y += transform.localScale.y / 2 + size / 2;
				localScale.y = size;
				if (direction == left) {
					force.x = 0;
					force.y = 0;
					torque = 0;
				} else {
					force.x = 0;
					force.y = 0;
					torque = 0;
				}
				break;
			case Orientation.Bottom:
				position.y -= transform.localScale.y / 2 + size / 2;
				localScale.y = size;
				if (direction == left) {
					force.x = 0;
					force.y = 0;
					// Horizontal cuts at the bottom get a random spin whose sign depends on the
					// travel direction; the impulses scale with gravityScale so they match the
					// screen size.
					torque = -GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
				} else {
					force.x = 0; 
					force.y = 0;
					torque = GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
				}
				break;
			case Orientation.Left:
				position.x -= transform.localScale.x / 2 + size / 2;
				localScale.x = size;
				if (direction == up) {
					force.x = 0;
					force.y = -GetComponent<Rigidbody2D>().gravityScale;
					torque = -GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
				} else {
					force.x = 0;
					force.y = 1.5f * GetComponent<Rigidbody2D>().gravityScale;
					torque = GetComponent<Rigidbody2D>().gravityScale;
				}
				break;
			case Orientation.Right:
				position.x += transform.localScale.x / 2 + size / 2;
				localScale.x = size;
				if (direction == up) {
					force.x = 0;
					force.y = -GetComponent<Rigidbody2D>().gravityScale;
					torque = GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
				} else {
					force.x = 0;
					force.y = 1.5f * GetComponent<Rigidbody2D>().gravityScale;
					torque = -GetComponent<Rigidbody2D>().gravityScale;
				}
				break;
		}
				
		slice.transform.position = position;
		slice.transform.localScale = localScale;
		rigidbody2D.AddForce(force, ForceMode2D.Impulse);
		rigidbody2D.AddTorque(torque, ForceMode2D.Impulse);

		// Pieces are deactivated after six seconds, not destroyed.
		StartCoroutine(DelayedDisable(slice, 6.0f));
	}

	IEnumerator DelayedDisable(GameObject go, float delay) {
		yield return new WaitForSeconds(delay);
		go.SetActive(false);
	}

	/// <summary>
	/// Plays the thud, shakes the camera and flings the block back against its travel direction
	/// with a random spin, then hands it to physics.
	/// </summary>
	void Die() {
		if (thudClip != null) {
			audioSource.PlayOneShot(thudClip);
		}

		Camera.main.GetComponent<Shake>().ShakeIt(0.75f);

		Vector2 force = Vector2.zero;
		float torque = 0f;
		
		// Moving up gives a downward push; moving down gives twice gravityScale upward; horizontal
		// moves push back along x.
		if (direction == up) {
			force.x = 0;
			force.y = -GetComponent<Rigidbody2D>().gravityScale;
			torque = 2 * GetComponent<Rigidbody2D>().gravityScale * (UnityEngine.Random.value - 0.5f);
		} else if (direction == down) {
			force.x = 0;
			force.y = 2 * GetComponent<Rigidbody2D>().gravityScale;
			torque = 2 * GetComponent<Rigidbody2D>().gravityScale * (UnityEngine.Random.value - 0.5f);
		} else if (direction == left) {
			force.x = GetComponent<Rigidbody2D>().gravityScale;
			force.y = 0;
			torque = -GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
		} else if (direction == right) {
			force.x = -GetComponent<Rigidbody2D>().gravityScale;
			force.y = 0;
			torque = GetComponent<Rigidbody2D>().gravityScale * UnityEngine.Random.value;
		}

		// Zeroing direction and setting dead stop Update from moving the block; turning off
		// isKinematic lets gravity and the impulses act on it.
		direction = Vector2.zero;
		dead = true;
		GetComponent<Rigidbody2D>().isKinematic = false;
		GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
		GetComponent<Rigidbody2D>().AddTorque(torque, ForceMode2D.Impulse);

		StartCoroutine(SubmitScoreAndLoadMenuWithDelay(1.5f));
	}

	/// <summary>
	/// Waits so the fall can play out, then submits the score, saves the screenshot from the last
	/// room entry and returns to the menu scene.
	/// </summary>
	IEnumerator SubmitScoreAndLoadMenuWithDelay(float delay) {
		yield return new WaitForSeconds(delay);
		Singleton<Leaderboards>.Instance.SubmitScore(score);
		Singleton<Social>.Instance.SaveCapturedScreenshot();

		// An interstitial shows when the games-played count is a multiple of the interval; e.g.
		// interval 3 shows it after games 3, 6, 9.
		if (Singleton<Leaderboards>.Instance.GamesPlayed % Singleton<Configuration>.Instance.AdMobInterstitialInterval == 0) {
			Singleton<MobileAds>.Instance.ShowInterstitialAd();
		}

		Application.LoadLevel("Menu");
	}
}
