/*
 * Turns touches into per-frame static axes: MoveX/MoveY come from an on-screen stick, and
 * SightX/SightY come from a finger dragged on the right half of the screen. The stick finger is
 * claimed through StickBegin, which the Stick component calls on pointer enter. A sight finger is
 * claimed by any touch that begins right of the screen middle. Each tracked touch is a MyTouch
 * subclass whose change() turns a position into axis values. Update calls lost() after processing,
 * so a touch with no change() call for four Updates in a row is dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInput : MonoBehaviour {
	/// <summary>
	/// Written every Update and read by other scripts; they stay zero in any frame without a
	/// tracked finger.
	/// </summary>
	public static float MoveX;
	public static float MoveY;

	public static float SightX;
	public static float SightY;

	/// <summary>
	/// Largest knob offset in viewport units; the move axes are scaled by it so they span -1 to 1.
	/// </summary>
	[Range(0,1)]
	public float StickRadius = 0.2f;

	public RectTransform Stick;
	public RectTransform StickPoint;
	public Canvas canvas;

	//current
	MyTouch move_actual;
	MyTouch sight_actual;

	public static TouchInput instance;

	void Start()
	{
		Input.multiTouchEnabled = true;

		// Half the stick width, converted from canvas units to pixels, plus 20% margin; with width
		// 200 and scale factor 1 this gives 120 px, putting the stick centre 120 px in from the
		// bottom-left corner.
		float off = Stick.sizeDelta.x / 2f * canvas.scaleFactor * 1.2f;
		Vector2 pos = Camera.main.ScreenToViewportPoint(new Vector2(off,off));
		Stick.anchorMax = Stick.anchorMin = pos;

		instance = this;
	}

	void Update()
	{
		// Cleared first so only fingers updated in this frame contribute.
		SightY = SightX = MoveY = MoveX = 0;

		for(int i = 0; i < Input.touchCount; i++)
			touch(i);

		// Runs after all touches, so change() has already reset the counter for any finger seen
		// this frame.
		if (move_actual != null && move_actual.lost())
			move_actual = null;
		
		if (sight_actual != null && sight_actual.lost())
			sight_actual = null;
	}

	public void StickBegin(int ind)
	{
		if (move_actual == null)
		{
			move_actual = new TouchStick();
			// Records the finger at index ind when there are touches; otherwise the stick keeps
			// its default ID.
			if (Input.touchCount > 0)
				move_actual.ID = Input.GetTouch(ind).fingerId;
		}
	}

	public void StickAbort()
	{
		if (move_actual != null)
		{
			StickPoint.anchorMin = StickPoint.anchorMax = Vector2.one * 0.5f;
			MoveX = MoveY = 0;
			move_actual = null;
		}
	}

	void touch(int i)
	{
		Touch touch = Input.GetTouch(i);
		if (touch.phase == TouchPhase.Began)
		{
			// Only one sight finger at a time, and only one that begins on the right half.
			if (Input.GetTouch(i).position.x > Screen.width/2f && sight_actual == null)
			{
				sight_actual = new TouchCamera();
				sight_actual.ID = Input.GetTouch(i).fingerId;
			}
		}

		if (Input.GetTouch(i).phase != TouchPhase.Canceled && Input.GetTouch(i).phase != TouchPhase.Ended)
		{
			Vector2 delta;

			if (move_actual != null)
				if (Input.GetTouch(i).fingerId == move_actual.ID)
				{
					delta = move_actual.change(Input.GetTouch(i).position);
					MoveX = delta.x;
					MoveY = delta.y;
				}

			if (sight_actual != null)
				if (Input.GetTouch(i).fingerId == sight_actual.ID)
				{
					delta = sight_actual.change(Input.GetTouch(i).position);
					SightX = delta.x;
					SightY = delta.y;
				}
		}
		else
		{
			// Lifting the stick finger recentres the knob at once instead of waiting for lost().
			if (move_actual != null)
				if (move_actual.ID == Input.GetTouch(i).fingerId)
				{
					StickPoint.anchorMin = StickPoint.anchorMax = Vector2.one * 0.5f;
					MoveX = MoveY = 0;
					move_actual = null;
				}

			if (sight_actual != null)
				if (Input.GetTouch(i).fingerId == sight_actual.ID)
				{
					sight_actual.lost();
					SightX = SightY = 0;
					sight_actual = null;
				}
		}
	}
}

public class MyTouch
{
	public int ID;
	protected int empty_frame;
	/// <summary>
	/// Number of missed frames tolerated before lost() reports true.
	/// </summary>
	protected int frame_lost = 3;

	public virtual Vector2 change(Vector2 position)
	{
		return Vector2.zero;
	}

	public virtual bool lost()
	{
		empty_frame++;
		return empty_frame > frame_lost;
	}
}

public class TouchCamera : MyTouch
{
	Vector2 prev_position;
	bool init;

	public override Vector2 change(Vector2 position)
	{
		empty_frame = 0;

		if (!init)
		{
			prev_position = position;
			init = true;
		}

		Vector2 dif = position - prev_position;
		// Ignores jitter under about 3.2 px: (2,2) gives 8 and is dropped, while (3,1) gives 10
		// and is kept.
		if (dif.sqrMagnitude < 10)
			dif = Vector2.zero;

		prev_position = position;
		return dif;
	}
}

public class TouchStick : MyTouch
{
	Vector2 zero_position;
	bool init;

	public override bool lost()
	{
		empty_frame++;
		bool lost = empty_frame > frame_lost;

		if(lost)
			TouchInput.instance.StickPoint.anchorMin = TouchInput.instance.StickPoint.anchorMax = Vector2.one * 0.5f;

		return lost;
	}

	public override Vector2 change(Vector2 position)
	{
		empty_frame = 0;

		if (!init)
		{
			// Taken on first use, so later moves of the Stick anchor don't affect this touch.
			zero_position = TouchInput.instance.Stick.anchorMin;
			init = true;
		}

		Vector2 v = Camera.main.ScreenToViewportPoint(position);
		v -= zero_position;
		// With StickRadius 0.2, a finger 0.04 right of centre gives 0.1 and returns 0.5; at 0.1 it
		// gives 0.25, clamps to 0.2 and returns 1.
		v.x = Mathf.Clamp(v.x * 2.5f, -TouchInput.instance.StickRadius, TouchInput.instance.StickRadius);
		v.y = Mathf.Clamp(v.y * 2.5f, -TouchInput.instance.StickRadius, TouchInput.instance.StickRadius);

		TouchInput.instance.StickPoint.anchorMin = TouchInput.instance.StickPoint.anchorMax = Vector2.one * 0.5f + v;

		return v / TouchInput.instance.StickRadius;
	}
}
