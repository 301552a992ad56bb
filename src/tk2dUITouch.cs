using UnityEngine;

/// <summary>
/// Cross-platform representation of touch data object
/// </summary>
public struct tk2dUITouch {
	/// <summary>
	/// Special value for touch.fingerId representing the mouse pointer.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="tk2dUITouch"/> struct.
	/// </summary>
	/// <param name="phase">
	/// The current <see cref="TouchPhase"/><br/>
	/// If this is a mouse pointer, this would typically be TouchPhase.Moved when moving, and TouchPhase.Ended when mouse button is released.
	/// </param>
	/// <param name="fingerID">
	/// The <see cref="int"/>  finger ID of the touch<br/>
	/// For the mouse pointer, this value is usually tk2dUITouch.MOUSE_POINTER_FINGER_ID
	/// </param>
	/// <param name="position">
	/// The <see cref="Vector2"/> position in screen space of the pointer<br/>
	/// See also Input.mousePosition
	/// </param>
	/// <param name="deltaPosition">
	/// The <see cref="Vector2"/> of the pointers delta position since last update<br/>
	/// For a mouse pointer, this is typically Input.mousePosition - lastMousePosition
	/// </param>
	/// <param name="deltaTime">
	/// The <see cref="float"/> represeting delta time since last pointer update
	/// </param>
	public tk2dUITouch(TouchPhase phase, int fingerID, Vector2 position, Vector2 deltaPosition, float deltaTime) : this()
	{
		// The this() call zeroes every auto-property's backing field first; a struct constructor
		// cannot call the property setters until that is done.
		this.phase = phase;
		this.fingerId = fingerID;
		this.position = position;
		this.deltaPosition = deltaPosition;
		this.deltaTime = deltaTime;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="tk2dUITouch"/> struct from an existing UnityEngine.Touch instance.
	/// </summary>
	/// <param name="touch">
	/// The existing <see cref="Touch"/> instance to copy between.
	/// </param>
	public tk2dUITouch(Touch touch) : this()
	{
		// Copies a Unity Touch so finger input and the mouse pointer, which uses fingerId 9999,
		// can be handled as one type.
		this.phase = touch.phase;
		this.fingerId = touch.fingerId;
		this.position = touch.position;
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;
	}
	
	/// <summary>
	/// The current <see cref="TouchPhase"/>
	/// </summary>
	public TouchPhase phase { get; private set; }
	
	/// <summary>
	/// The <see cref="int"/> finger id.
	/// </summary>
	public int fingerId { get; private set; }
	
	/// <summary>
	/// The <see cref="Vector2"/> position in screen space.
	/// </summary>
	public Vector2 position { get; private set; }
	
	/// <summary>
	/// The 2D <see cref="Vector2"/> delta position in screen space.
	/// </summary>
	public Vector2 deltaPosition { get; private set; }
	
	/// <summary>
	/// The delta <see cref="float"/> time in seconds since the last <see cref="tk2dUITouch"/> update.
	/// </summary>
	public float deltaTime { get; private set; }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="tk2dUITouch"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="tk2dUITouch"/>.
	/// </returns>
	public override string ToString ()
	{
		// Vector2 formats itself as "(x, y)" with its own commas, so this string is for display
		// and cannot be split back on commas.
		return phase.ToString () + "," 
			+ fingerId + "," 
			+ position + ","  
			+ deltaPosition + "," 
			+ deltaTime;
	}
}
