// Stand-in for the PolyNav 2D path-finding asset: an agent that walks in a straight line (no map, so every
// destination is valid) and an obstacle marker.
using System;
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
	public float maxSpeed = 3.5f;

	public event Action OnNavigationStarted;
	public event Action OnDestinationReached;
	public event Action<Vector2> OnNavigationPointReached;
	public event Action OnDestinationInvalid;

	bool bHasPath;
	Vector2 goal;

	public Vector2 position
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	/// The point the agent walks to now (the destination, as the path is a straight line).
	public Vector2 nextPoint => bHasPath ? goal : position;

	public bool SetDestination(Vector2 goal)
	{
		this.goal = goal;
		if (goal == position)
		{
			bHasPath = false;
			OnDestinationReached?.Invoke();
			return true;
		}
		bHasPath = true;
		OnNavigationStarted?.Invoke();
		return true;
	}

	public void Stop()
	{
		bHasPath = false;
	}

	void Update()
	{
		if (!bHasPath)
			return;
		position = Vector2.MoveTowards(position, goal, maxSpeed * Time.deltaTime);
		if (goal == position)
		{
			bHasPath = false;
			OnDestinationReached?.Invoke();
		}
	}
}

public class PolyNavObstacle : MonoBehaviour
{
}
