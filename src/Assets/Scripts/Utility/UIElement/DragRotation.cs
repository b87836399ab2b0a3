/*
 * Lets the player spin this object about the up axis by dragging horizontally, snapping between
 * the angles listed in degrees. Update starts a drag when a left press raycasts onto this object,
 * follows the pointer while the button is held with the turn capped at the gap to the neighbouring
 * angle, and calls Rotate on release. Rotate changes step at once and hands the rest of the turn
 * to the nested RotationController, which Update advances on frames with no press in progress.
 * When the turn ends, OnRotateFinish writes the exact table angle and reports the step. Dragging
 * and Rotate index degrees directly, so it must not be empty.
 */
using UnityEngine;

public class DragRotation : MonoBehaviour
{
	public System.Action<int> onRotateStart;
	public System.Action<int> onRotateFinish;

	private Quaternion originalRotation;
	private Quaternion beginRotation;
	/// <summary>
	/// Index into degrees for the current resting angle; SetStep keeps it in range.
	/// </summary>
	[SerializeField] private int m_iStep;
	[SerializeField] private bool isMouseDown;
	public float rotateTime = 0.1f;
	public float[] degrees = new float[0];
	/// <summary>
	/// Screen position at the press, used as the origin for measuring horizontal drag.
	/// </summary>
	[SerializeField] private Vector3 mousePosition = Vector3.zero;
	/// <summary>
	/// Animates a fixed rotation offset on one transform over a set time, then calls back once.
	/// </summary>
	internal class RotationController
	{
		public Transform transform = null;
		private Quaternion beginRotation;
		private Quaternion diffRotation;
		private float rotateTime;
		private float timepass;
		private bool isRotating;
		private System.Action onFinish;

		public void Begin(float time, Quaternion diff, System.Action onFinish)
		{
			if (transform)
			{
				rotateTime = time;
				timepass = 0;
				beginRotation = transform.localRotation;
				diffRotation = diff;
				isRotating = true;
				this.onFinish = onFinish;
			}
		}

		public void Update(float elapsedTime)
		{
			if (!isRotating || !transform)
				return;

			timepass += elapsedTime;
			// Lerp clamps its fraction to 0..1, so a tick past rotateTime cannot overshoot, and
			// the end branch then writes the exact final rotation.
			Quaternion rotation = Quaternion.Lerp(Quaternion.identity, diffRotation, timepass / rotateTime);
			transform.localRotation = rotation * beginRotation;
			if (timepass > rotateTime)
			{
				isRotating = false;
				transform.localRotation = diffRotation * beginRotation;
				if (onFinish != null)
					onFinish();
			}
		}
	}

	private readonly RotationController controller = new RotationController();
	public bool isDraggable
	{
		get
		{
			return GetComponent<Collider>() ? GetComponent<Collider>().enabled : false;
		}
		set
		{
			if (GetComponent<Collider>())
				GetComponent<Collider>().enabled = value;
		}
	}

	public int step
	{
		get
		{
			return m_iStep;
		}
		set
		{
			SetStep(value, false);
		}
	}

	void Awake()
	{
		controller.transform = transform;
		originalRotation = gameObject.transform.localRotation;
	}

	void Update()
	{
		if (isMouseDown)
		{
			float degree = _GetDiffDegreeFromMouse();
			if (Input.GetMouseButtonUp(0))
			{
				isMouseDown = false;
				Rotate(degree);
			}
			else
			{
				// Pre-multiplying applies the drag angle about the parent's up axis on top of the
				// rotation captured at the press.
				transform.localRotation = Quaternion.AngleAxis(degree, Vector3.up) * beginRotation;
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					// The nearest hit must be this object itself; a press that lands on anything
					// else starts no drag.
					if (hit.collider.gameObject != gameObject)
						return;
					isMouseDown = true;
					mousePosition = Input.mousePosition;
					beginRotation = transform.localRotation;

					OnRotateStart();
				}
			}
			else
			{
				controller.Update(Time.deltaTime);
			}
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(controller);

		MRelease.ClearAllObjectPoint(this);
	}

	public void SetStep(int value, bool rotateImmediately)
	{
		if (degrees != null && degrees.Length > 0)
		{
			// Negative values are raised by whole table lengths and then wrapped, so with four
			// angles -1 becomes 3 and 5 becomes 1. A null or empty table leaves step unchanged.
			while (value < 0)
			{
				value += degrees.Length;
			}
			m_iStep = value % degrees.Length;
			if (rotateImmediately)
			{
				// Only the Y Euler angle is replaced; X and Z keep their current values.
				Vector3 euler = transform.localRotation.eulerAngles;
				euler.y = degrees[m_iStep];
				transform.localRotation = Quaternion.Euler(euler);
			}
		}
	}

	public void Rotate(float degree)
	{
		// The drag has already turned the object by degree, so only the remainder is animated.
		// With degrees {0, 90, 180, 270}, step 0 and a 30 degree drag, diff is 90 and the
		// controller turns a further 60. From step 3, the next angle 0 gives -270, which is raised
		// to 90.
		if (degree > 0)
		{
			float diff = _GetNextDegree() - degrees[step];
			if (diff < 0)
				diff += 360;
			controller.Begin(rotateTime, Quaternion.AngleAxis(diff - degree, Vector3.up), OnRotateFinish);
			// The step advances through SetStep before the animation ends, so wrapping applies and
			// OnRotateFinish sees the new index.
			++step;
		}
		else
		{
			// Mirror case: from step 0 the previous angle 270 gives -270, which is raised to 90. A
			// -20 drag then leaves -70 to animate, and step wraps to 3.
			float diff = degrees[step] - _GetPreviousDegree();
			if (diff < 0)
				diff += 360;
			controller.Begin(rotateTime, Quaternion.AngleAxis(-diff - degree, Vector3.up), OnRotateFinish);
			--step;
		}
	}

	public void OnRotateStart()
	{
		// Turns the collider off as the drag begins; onRotateStart receives the step from before
		// the move.
		isDraggable = false;
		if (onRotateStart != null)
			onRotateStart(step);
	}

	public void OnRotateFinish()
	{
		// Rewrites Y to the table angle to remove any drift left by the animated quaternion.
		Vector3 euler = transform.localRotation.eulerAngles;
		euler.y = degrees[step];
		transform.localRotation = Quaternion.Euler(euler);
		if (onRotateFinish != null)
			onRotateFinish(step);
	}

	private float _GetDiffDegreeFromMouse()
	{
		// Dragging left gives a positive value at 0.2 degrees per pixel: 200 pixels gives 40,
		// while 600 pixels would give 120 but is capped at a 90 degree gap.
		float mousechange = mousePosition.x - Input.mousePosition.x;
		float diff = mousechange * 0.2f;
		// With no movement, the method returns a tiny value whose sign depends on which half of
		// the screen the pointer is on, so a release without dragging still snaps to a neighbour.
		if (diff > 0)
		{
			// positive degree
			float degree = _GetNextDegree() - degrees[step];
			while (degree < 0)
				degree += 360;
			return Mathf.Min(degree, diff);

		}
		else if (diff < 0)
		{
			// negative degree
			float degree = degrees[step] - _GetPreviousDegree();
			while (degree < 0)
				degree += 360;
			return Mathf.Max(-degree, diff);
		}

		// zero degree, it must have a sign
		if (Input.mousePosition.x < (Screen.width / 2f))
			return 0.000001f;
		else
			return -0.000001f;
	}

	private float _GetNextDegree()
	{
		// Wraps from the last entry back to the first.
		int index = (step + 1) % degrees.Length;
		return degrees[index];
	}

	private float _GetPreviousDegree()
	{
		int index = step - 1;
		// Index 0 wraps to the last entry.
		if (index < 0)
			index = degrees.Length - 1;
		return degrees[index];
	}
}
