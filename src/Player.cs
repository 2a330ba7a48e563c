/*
 * Drives a player-controlled hero. Each instance joins a shared static list, and its position in
 * that list picks its input set. On Awake it spawns its equipped weapons and skin from game data,
 * then it flies upward in an intro until it reaches a start point. After that, Update reads the
 * fire buttons and picks head sprites, while FixedUpdate steers toward an input-offset point
 * inside a clamped rectangle. On death it counts the death once, then shrinks and tilts the body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : Heroes
{
	[SerializeField]
	private static List<Player> Players = new List<Player>();

	[SerializeField]
	private int indexPlayer;

	[SerializeField]
	private Image head;

	[SerializeField]
	private Sprite[] spritesHead;
	[SerializeField]
	private Sprite[] spritesHeadAttack;

	[Header("Включить начальную анимацию вылета?")]
	[SerializeField]
	private bool start = true;

	public static List<Player> GetPlayers()
	{
		return Players;
	}

	/// <summary>
	/// Returns null when no player is registered.
	/// </summary>
	public static Player GetRandomPlayer()
	{
		if(Players.Count > 0)
			return Players[Random.Range(0, Players.Count)];
		else
			return null;
	}

	private void SetPoint()
	{
		// Keyboard axes take priority, and the mouse delta is used only when both raw axes are
		// zero. Like the fire buttons, later players read the _1 axes, and only the first the mouse.
		string axes = indexPlayer == 0 ? string.Empty : "_1";
		if (Input.GetAxisRaw("Horizontal" + axes) != 0 || Input.GetAxisRaw("Vertical" + axes) != 0)
			point = (Vector2)transform.position + new Vector2(Input.GetAxisRaw("Horizontal" + axes), Input.GetAxisRaw("Vertical" + axes));
		else
			point = (Vector2)transform.position + (indexPlayer == 0 ? new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) : Vector2.zero);

		// velocity is the step SmoothDamp would take this physics tick, capped at speed times the
		// game's intensity, as an offset from the current position.
		velocity = Vector2.SmoothDamp(transform.position, point, ref curVelocityMov, 0.05f, speed * GameManager.gameManager.data.Intensity, Time.fixedDeltaTime) - (Vector2)transform.position;
	}

	private void Awake()
	{
		transform = gameObject.transform;
		Vector2Int resolution = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution();
		// Half-extents of the movement rectangle, taken from the screen resolution with margins of
		// 20 horizontally and 40 vertically.
		scaleMap = new Vector2(resolution.x / scaleMapK.x - 20, resolution.y / scaleMapK.y- 40);

		// The first registered player gets index 0, which selects the primary buttons, axes and
		// mouse.
		indexPlayer = Players.Count;
		Players.Add(this);

		GameManager.Data data = GameManager.gameManager.data;

		if (data.GetItemsDressedCentral() != null)
		{
			GameObject clone = Instantiate(data.GetItemsDressedCentral().Prefab, 
				transform.position, transform.localRotation, transform);
			Debug.Log("Spawn Weapon Player C: " + data.GetItemsDressedCentral().Name);
			// The central weapon is attached with 1, and the lateral and extreme ones below with
			// 0.
			clone.GetComponent<Weapon>().Attached(this, 1);
		}

		if (data.GetItemsDressedLateral() != null)
		{
			GameObject clone = Instantiate(data.GetItemsDressedLateral().Prefab,
				transform.position, transform.localRotation, transform);
			Debug.Log("Spawn Weapon Player L: " + data.GetItemsDressedLateral().Name);
			clone.GetComponent<Weapon>().Attached(this, 0);
		}

		if (data.GetItemsDressedExtreme() != null)
		{
			GameObject clone = Instantiate(data.GetItemsDressedExtreme().Prefab,
				transform.position, transform.localRotation, transform);
			Debug.Log("Spawn Weapon Player E: " + data.GetItemsDressedExtreme().Name);
			clone.GetComponent<Weapon>().Attached(this, 0);
		}

		if (data.GetItemsDressedSkin() != null)
		{
			GameObject clone = Instantiate(data.GetItemsDressedSkin().Prefab,
				transform.position, transform.localRotation, transform);
			Debug.Log("Spawn Skin Player: " + data.GetItemsDressedSkin().Name);
			// The skin's sprite renderer is handed to health.
			health.SetSpriteRenderer(clone.GetComponent<SpriteRenderer>());
		}
	}

	void Start()
	{
		// Target for the intro flight: x is 0 and y is 10 above -scaleMap.y, near the bottom of
		// the movement area.
		point = new Vector2(0f, - scaleMap.y + 10);
	}

	void Update()
	{
		if (!start)
		{
			// Cleared every frame, so attack stays false while dead.
			attack = false;
			if (!(death || health.Death()))
			{
				if (indexPlayer == 0)
				{
					attackR = Input.GetButton("Fire2");
					attack = Input.GetButton("Fire1");
				}
				else
				{
					attackR = Input.GetButton("Fire2_1");
					attack = Input.GetButton("Fire1_1");
				}
				AttackPlay();
				HeadAnimation();
			}
		}
	}

	private void FixedUpdate()
	{
		if (!start)
		{
			velocity = Vector2.zero;
			if (!(death || health.Death()))
			{
				SetPoint();
				// Movement goes through the pixel-perfect helper with velocity scaled by speed,
				// then each axis is clamped to scaleMapCentre plus or minus scaleMap.
				Vector2 move = Libraries.PixelPerfect.PixelPerfectMovement(velocity * speed, ref distanceBuffer);
				transform.position = new Vector3(
				Mathf.Clamp(transform.position.x + move.x,
				scaleMapCentre.x - scaleMap.x, scaleMapCentre.x + scaleMap.x),
				Mathf.Clamp(transform.position.y + move.y,
				scaleMapCentre.y - scaleMap.y, scaleMapCentre.y + scaleMap.y));

			}
			else
			{
				// The death flag makes the death count and collider disabling happen only on the
				// first dying tick; later ticks only shrink and tilt.
				if(!death)
                {
					GameManager.gameManager.data.AddNumberOfDeaths();
					collider.enabled = false;
					death = true;
				}
				// Lerping by a fraction of the step each tick moves gradually toward zero scale
				// and the tilted rotation, with the rotation at a third of the rate.
				transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.fixedDeltaTime);
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(45f, -45f, 0f), Time.fixedDeltaTime / 3);
			}
		}
		else
		{
			// Intro flight goes straight up at a fixed 2 per tick, ignoring input and the clamp.
			velocity = Vector2.up * 2;
			Vector2 move = Libraries.PixelPerfect.PixelPerfectMovement(velocity, ref distanceBuffer);
			transform.position = new Vector3(transform.position.x + move.x, transform.position.y + move.y);

			// Within 5 units, the target is reset to the current position so steering starts from
			// there, and control is enabled.
			if (Vector2.Distance(transform.position, point) < 5)
			{
				point = transform.position;
				start = false;
			}
		}
	}

	private void HeadAnimation()
	{
		// Maps the health fraction onto the sprite array: health 50 of 100 with five sprites gives
		// 0.5 * 4 = index 2, and full health gives the last sprite. spritesHeadAttack uses the
		// same index.
		int indexHead = (int)((float)health.health / health.Maxhealth * (spritesHead.Length - 1));
		head.sprite = (attack) ? spritesHeadAttack[indexHead] : spritesHead[indexHead];
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// Draws the rectangle FixedUpdate clamps to; the size is doubled because scaleMap holds
		// half-extents.
		Gizmos.DrawWireCube(scaleMapCentre, scaleMap * 2);
	}

	private void OnDisable()
	{
		Players.Remove(this);
	}
}
