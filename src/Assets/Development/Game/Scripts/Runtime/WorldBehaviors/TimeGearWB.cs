using UnityEngine;

/// <summary>
/// Visual display for TimeGearLever that indicates its current rotation state
/// </summary>
public class TimeGearWB : WorldBehavior
{
	public WorldObject innerGear; // Rotating gear visual
	public LiftablePlotWB liftablePlot;
	/// <summary>
	/// The gear is also reset to this index whenever its liftable is lifted or plotted.
	/// </summary>
	public int initialRotationIndex; // Rotation index to set at start of scene

	public float rotationOffset;

	bool _inited;

	bool _disconnected;
	public bool disconnected { get { return _disconnected; } set { _disconnected = value; } }

	protected override void OnStart()
	{
		// Set initial rotation if we haven't yet
		if( worldObject.playerData.secondaryState == -1 ) {
			// -1 means the saved data never held an index. Once set, the saved rotation is kept
			// across scene loads.
			worldObject.playerData.secondaryState = initialRotationIndex;
		}
	}

	void Update()
	{
		// Runs once, on the first Update. The flag stops the liftable handlers from being
		// subscribed again every frame.
		if( _inited ) return;

		// Delayed init
		if( liftablePlot != null ) { // Has a liftable
			if( liftablePlot.liftable == null ) { // Liftable has been pre-lifted
				// A disconnected gear is skipped by the lever and makes the code check fail.
				_disconnected = true; // Disconnect the gear entirely
			}

			// Listen for liftable lift/plot events
			liftablePlot.LiftableLiftedEvent += OnLiftableLifted;
			liftablePlot.LiftablePlottedEvent += OnLiftablePlotted;
		}
		Refresh();

		_inited = true;
	}

	void Refresh()
	{
		if( _disconnected ) {
			// A hidden gear still takes its rotation below.
			innerGear.spriteRenderer.color = innerGear.spriteRenderer.color.ColorAlpha( 0f ); // Hide
		} else {
			innerGear.spriteRenderer.color = innerGear.spriteRenderer.color.ColorAlpha( 1f ); // Show
		}

		// Example: index 2 with offset 10 gives -45 * 2 + 10 = -80 degrees.
		innerGear.transform.localEulerAngles = new Vector3( 0f, 0f, -45 * worldObject.playerData.secondaryState + rotationOffset );
	}

	void OnLiftableLifted()
	{
		// Lifting resets this gear's rotation, so the puzzle progress on this gear is lost.
		_disconnected = true;

		// Reset rotation
		worldObject.playerData.secondaryState = initialRotationIndex;

		Refresh();
	}

	void OnLiftablePlotted()
	{
		_disconnected = false;

		// Reset rotation
		worldObject.playerData.secondaryState = initialRotationIndex;

		Refresh();
	}

	/// <summary>
	/// Clear event listening
	/// </summary>
	protected override void Destructor()
	{
		if( liftablePlot != null ) {
			liftablePlot.LiftableLiftedEvent -= OnLiftableLifted;
			liftablePlot.LiftablePlottedEvent -= OnLiftablePlotted;
		}
	}
}
