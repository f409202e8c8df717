using UnityEngine; 
using System; 

[ExecuteInEditMode]
public class TouchJoystick : AnalogJoyStick
{
	public float 	radius;						// Pixel based radius
	public float	touchScale = 0.2f;			// touching area scale
	public Rect 	touchArea;					// Pixel based rect

	public bool 	isAnchorMovable;			// anchor is movable or fixed
	public float 	defaultAnchorX;				// dafult value is .16f, .24f
	public float 	defaultAnchorY;				// dafult value is .16f, .24f

	public float	anchorWidth;				// anchor sprite width
	public float	anchorHeight;				// anchor sprite height
	public GUITexture joyStick;					// joystick sprite
	public GUITexture anchor;					// joystick anchor sprite

	private float 	touchScaleInPixel;			// touching area scale in pixel
	private float 	inverseTouchScaleInPixel;	// touching area scale in pixel
	public Rect 	touchAreaOnScreen;			// the real size of touch area; it varies depending on screen resolution

	public float	anchorX;					// x coord.
	public float	anchorY;					// y coord.
	private float 	originX;					// x coord.
	private float 	originY;					// y coord.

	public bool 	isTouching;					// for mouse input
	private int 	touchID;					// for multi touch input
	private Vector3 tmpPos;						// temp vector for optimization
	private Vector2 joyCoord;					// joy stick coord based on touch pivot

	protected override void Start()
	{
		base.Start();
		// Drag distance for full deflection is a fraction of screen width, e.g. 1000 px * 0.2 =
		// 200 px.
		touchScaleInPixel = (float)Screen.width * touchScale;
		inverseTouchScaleInPixel = 1.0f / touchScaleInPixel;
		// touchArea is given as screen fractions and converted to pixels once, so resolution
		// changes after Start are not picked up.
		touchAreaOnScreen = new Rect(Screen.width * touchArea.x, Screen.height * touchArea.y, Screen.width * touchArea.width, Screen.height * touchArea.height);
		isTouching = false;
		touchID = -1;
		tmpPos = new Vector3(0.0f, 0.0f, 0.0f);
		anchorX = defaultAnchorX;
		anchorY = defaultAnchorY;
		joyCoord = new Vector2(0.0f, 0.0f);

		if (isAnchorMovable)
		{
			anchor.enabled = false;
			joyStick.enabled = false;
		}
	}

	void Update() {

		joyCoord.x = 0.0f;
		joyCoord.y = 0.0f;

		//touch input is reacted first
		int count = Input.touchCount;
		Touch touch = new Touch();


		if (count > 0)
		{
			anchor.enabled = true;
			joyStick.enabled = true;

			if (isTouching)
			{
				// Finger ids are matched because touch indices can shift when other fingers lift.
				bool found = false;

				// find matching touch using finger id
				for(int i=0; i<count;i++)
				{	
					touch = Input.GetTouch(i);
					if(touch.fingerId == touchID)
					{
						found = true;	
						break;
					}

					found = false;
				}

				if(found) {
					//calc touch displace over the origin which is fixed while touching
					joyCoord.x = (touch.position.x - originX) * inverseTouchScaleInPixel;
					joyCoord.y = (touch.position.y - originY) * inverseTouchScaleInPixel;
				}
				else
					isTouching = false;

			} 

			// Also runs after a tracked finger is lost in this frame, so a new finger can take
			// over at once.
			if (!isTouching)
			{
				isTouching = false;

				//find touch id to track finger
				for(int i=0; i<count; i++)
				{	
					touch = Input.GetTouch(i);
					//if touch is inside valid touching area, it's the origin of touch joytstick
					if(touchAreaOnScreen.Contains(touch.position))
					{
						isTouching = true;
						touchID = touch.fingerId;		//keep track of the finger
						originX = touch.position.x;
						originY = touch.position.y;

						// Anchor is stored as a screen fraction because GUITexture positions are
						// viewport coordinates.
						if(isAnchorMovable)				//joy stick position should follow the origin
						{
							anchorX = originX / (float)Screen.width;
							anchorY = originY / (float)Screen.height;
						}

						break;
					}
				}
			}		

		}

		// mouse control
		else if (Input.GetMouseButton(0)) {

			anchor.enabled = true;
			joyStick.enabled = true;

			if (isTouching)
			{
				joyCoord.x = (Input.mousePosition.x - originX) * inverseTouchScaleInPixel;
				joyCoord.y = (Input.mousePosition.y - originY) * inverseTouchScaleInPixel;
				// This rescales last frame's x, y, not joyCoord; the final clamp below is what
				// limits the mouse result.
				float inverse_dis = 1.0f/Mathf.Sqrt(x*x+y*y);
				if(inverse_dis < 1.0f)
				{
					x *= inverse_dis;
					y *= inverse_dis;
				}
			}

			if (!isTouching)
			{
				isTouching = false;
				
				//if touch is inside valid touching area, it's the origin of touch joytstick
				if(touchAreaOnScreen.Contains(Input.mousePosition))
				{
					isTouching = true;
					// -2 marks a mouse drag so it never matches a real finger id.
					touchID = -2;
					originX = Input.mousePosition.x;
					originY = Input.mousePosition.y;
					
					if(isAnchorMovable)
					{
						anchorX = originX / (float)Screen.width;
						anchorY = originY / (float)Screen.height;
					}
				}
			}		
		}
		// disappear anchor and joystick
		else										//not touching
		{
			isTouching = false;			
			anchorX = defaultAnchorX;				//gets back to default position			
			anchorY = defaultAnchorY;

			anchor.enabled = false;
			joyStick.enabled = false;
		}

		// Keyboard or gamepad axes add to touch input, so both can act at once; the sum is clamped
		// next.
		joyCoord.x += Input.GetAxis("Horizontal");
		joyCoord.y += Input.GetAxis("Vertical");

		// Magnitude above 1 is scaled to the unit circle, e.g. (1, 1) becomes about (0.707,
		// 0.707).
		if (joyCoord.magnitude > 1.0f)
			joyCoord.Normalize();

		x = joyCoord.x;
		y = joyCoord.y;
		strength = joyCoord.magnitude;
		//all values are set in responsible script variables

		//from here, below is only for visual response
		if (anchor != null)
		{
			tmpPos.x = anchorX;
			tmpPos.y = anchorY;
			// Anchor z is lower than the stick's so the stick draws on top.
			tmpPos.z = -1.0f;
			anchor.transform.position = tmpPos;
		}

		if (joyStick != null)
		{
			// Stick moves at most half the anchor size from its centre at full deflection.
			tmpPos.x = anchorX + x * anchorWidth * 0.5f;
			tmpPos.y = anchorY + y * anchorHeight * 0.5f;
			tmpPos.z = -0.5f;
			joyStick.transform.position = tmpPos;
		}
	}
}
