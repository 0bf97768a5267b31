// Stand-in for PolyNav (2D path-finding, global namespace): agents take the straight line to their destination.
using System;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
	public bool generateOnUpdate = true;
	public float inflateRadius = 0.1f;

	// Straight-line agents need no navigation mesh: nothing to build.
	public void GenerateMap(bool generateMaster = true) { }
}

public class PolyNavObstacle : MonoBehaviour
{
	public enum ShapeType { Polygon }

	public ShapeType shapeType;
	public float extraOffset;
	Collider2D _collider;

	public void SetCollider(Collider2D collider) { _collider = collider; }
}

// Steers toward the destination at maxSpeed through agentVelocity (the owner's Rigidbody2D moves it) and reports arrival.
public class PolyNavAgent : MonoBehaviour
{
	const float StoppingDistance = 0.1f;

	public float maxSpeed = 3.5f;
	public bool closerPointOnInvalid;
	public event Action OnNavigationStarted;
	public event Action<Vector2> OnNavigationPointReached;
	public event Action OnDestinationReached;

	Vector2 _goal;
	Action<bool> _reachedCallback;

	public bool hasPath { get; private set; }
	public bool pathPending => false;
	public Vector2 nextPoint => hasPath ? _goal : Position;
	public Vector2 agentVelocity { get; private set; }
	Vector2 Position => transform.position;

	public bool SetDestination(Vector2 goal, Action<bool> callback = null)
	{
		_reachedCallback = callback;
		_goal = goal;
		hasPath = true;
		if (!Steer()) return true;
		OnNavigationStarted?.Invoke();
		return true;
	}

	public void Stop()
	{
		hasPath = false;
		agentVelocity = Vector2.zero;
		_reachedCallback = null;
	}

	void Update()
	{
		if (hasPath) Steer();
	}

	// Sets the velocity toward the goal (never past it in one frame); on arrival stops and reports. False once arrived.
	bool Steer()
	{
		Vector2 toGoal = _goal - Position;
		float distance = toGoal.magnitude;
		if (distance <= StoppingDistance)
		{
			Action<bool> callback = _reachedCallback;
			Stop();
			OnDestinationReached?.Invoke();
			callback?.Invoke(true);
			return false;
		}
		agentVelocity = toGoal / distance * Mathf.Min(maxSpeed, Time.deltaTime > 0f ? distance / Time.deltaTime : maxSpeed);
		return true;
	}
}
