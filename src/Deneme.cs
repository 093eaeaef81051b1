/*
 * Moves the assigned rigidbody's transform with DOTween while Q or A is held, and has helpers that
 * push a rigidbody away from this object's position.
 */
using DG.Tweening;
using UnityEngine;

public class Deneme : MonoBehaviour {

	Vector3 realWorldPos;
	public Rigidbody bod;
	void Start()
	{
		
	}

	
	void Update () {
		// GetKey is true on every frame the key is held, so each such frame starts another
		// one-second DOMove toward the same point.
		if (Input.GetKey(KeyCode.Q))
		{
			bod.transform.DOMove(new Vector3(10f, 0f, 0f), 1f);
			
		}
		else if (Input.GetKey(KeyCode.A))
		{
			
			bod.transform.DOMove(new Vector3(10f, 0f, 10f), 1f);

		}
	}
	
	void ApplyForceAndTorque(Rigidbody body)
	{
		// The vector runs from this object to the body, so the force pushes it away, and
		// normalizing makes its strength 100 at any distance.
		Vector3 direction = body.transform.position - transform.position;
		Debug.Log(direction);
		body.AddForceAtPosition(direction.normalized * 100, body.transform.position );
		body.AddTorque(direction.normalized * 100);
	}
	void ApplyForce(Rigidbody body)
	{
		Vector3 direction = body.transform.position - transform.position;
		Debug.Log(direction);
		body.AddForceAtPosition(direction.normalized * 100, body.transform.position );
		
	}
}
