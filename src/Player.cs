/*
 * Moves a player token around a ring of rooms, one room per dice pip, while a looping coroutine
 * makes the sprite bob. Init must place the token on a start room before Move runs or Position is
 * read, because Awake leaves Room null. Move records LastPosition, then AnimMove steps room by
 * room, calling Pass on each room it lands on. When all steps are done, it raises the onMoved
 * callbacks registered through AddOnMoved with the final room.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UTIL;

public class Player : MonoBehaviour
{
	public delegate void PlayerHandler(UIRoom room);
	private event PlayerHandler onMoved;

	public static Player Instance { get; protected set; }
	protected Transform tm;
	public Transform tmPlayer;
	public Sprite[] texPlayer;
	public Image imgPlayer;
	public ParticleSystem particle;
	public ParticleSystem particleAura;
	protected Vector3 vecStart = new Vector3(-300f, -468f, -1f);

	public UIRoom Room { get; protected set; }
	public int Position { get { return Room.Index; } }
	public int LastPosition { get; protected set; }

	protected void Awake()
	{
		Instance = this;
		tm = transform;
		Room = null;
	}

	protected void Start()
	{
		StartCoroutine(PlayerAnimation());
		Change();
	}

	public void Init(UIRoom start)
	{
		Room = start;
		tm.position = Room.transform.position;
	}

	protected IEnumerator PlayerAnimation()
	{
		float duration = 0.5f;
		Vector3 pos = tmPlayer.localPosition;

		while (true)
		{
			float time = 0f;

			while (time < duration)
			{
				// Lerp clamps its factor to 0..1, so the negative halves of the sine rest at 0.
				// The argument spans 2.5 sine periods per 0.5 s cycle, giving three hops of up to
				// 3 units.
				pos.y = Mathf.Lerp(0f, 3f, Mathf.Sin((time / duration) * Mathf.PI * 5f));
				yield return new WaitForFixedUpdate();
				time += Time.fixedDeltaTime;

				tmPlayer.localPosition = pos;
			}
		}
	}

	public void Move(UIRoom[] rooms, int dice)
	{
		LastPosition = Position;
		StartCoroutine(AnimMove(rooms, dice));
	}

	protected IEnumerator AnimMove(UIRoom[] rooms, int dice)
	{
		float time = 0f;
		float duration = 0.25f;

		for (int i = 1; i <= dice; ++i)
		{
			time = 0f;
			Vector3 before = Room.transform.position;
			// The modulo wraps the ring: from the last index, ROOMS - 1, the next room is index 0.
			Vector3 after = rooms[(Position + 1) % GamePanel.ROOMS].transform.position;
			while (time < duration)
			{
				Vector3 pos = Vector3.Lerp(before, after, time / duration);
				tm.position = pos;
				yield return new WaitForFixedUpdate();
				time += Time.fixedDeltaTime;
			}

			if (!BuildingPanel.Instance.Visible)
			{
				particle.Emit(1);
			}
			tm.position = after;

			Room = rooms[(Position + 1) % GamePanel.ROOMS];
			if (Room != null)
			{
				Room.Pass();
			}
		}

		if (onMoved != null)
		{
			onMoved(Room);
		}
	}

	public void AddOnMoved(PlayerHandler callback)
	{
		onMoved += callback;
	}

	public void Change()
	{
		imgPlayer.sprite = texPlayer[UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER]];
	}
}
