/*
 * StartAnimation starts two independent coroutines that each run a truck drive-by. Each takes a
 * truck from the pool, parents it here, turns it to face from its start point to its end point,
 * and moves it there. After four real seconds it returns the truck to the pool. The second
 * coroutine repeats the first with the other pair of points.
 */
using System.Collections;
using UnityEngine;

public class ClearZombieObject : MonoBehaviour {
	public GameObject warTruckPrefabSample;
	public GameObject warTruck1StartPt;
	public GameObject warTruck1EndPt;
	public GameObject warTruck2StartPt;
	public GameObject warTruck2EndPt;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartAnimation() {
		this.StartCoroutine(StartMoveWarTruck1());
		this.StartCoroutine(StartMoveWarTruck2());
	}
		
	IEnumerator StartMoveWarTruck1() {
		AttackTruck instTruck = GameObjectPool.Instantiate<AttackTruck>(this.warTruckPrefabSample);
		instTruck.transform.parent = this.gameObject.transform;
		instTruck.transform.localScale = Vector3.one;
		// Placement copies the start point's local position, but the move below uses world
		// positions. The two agree when the start point has the same parent as the truck.
		instTruck.transform.localPosition = this.warTruck1StartPt.transform.localPosition;

		// Normalized world direction from start to end, which the truck faces for the whole drive.
		Vector3 moveVector = this.warTruck1EndPt.transform.position - this.warTruck1StartPt.transform.position;
		moveVector.Normalize();
		instTruck.transform.forward = moveVector;

		TransformBehaviour transformbehaviour = TransformBehaviour.GetTransformBehaviour(instTruck.gameObject);
		transformbehaviour.PlayAnimation(transformbehaviour.moveWorldFunc, new TransformData<Vector3>(this.warTruck1StartPt.transform.position, this.warTruck1EndPt.transform.position, 4));

		// Waits in unscaled time, so the truck is pooled after four real seconds whatever
		// Time.timeScale is.
		yield return new WaitForSecondsRealtime(4);

		GameObjectPool.Destroy(instTruck.gameObject);
	}

	IEnumerator StartMoveWarTruck2() {
		AttackTruck instTruck = GameObjectPool.Instantiate<AttackTruck>(this.warTruckPrefabSample);
		instTruck.transform.parent = this.gameObject.transform;
		instTruck.transform.localScale = Vector3.one;
		instTruck.transform.localPosition = this.warTruck2StartPt.transform.localPosition;

		Vector3 moveVector = this.warTruck2EndPt.transform.position - this.warTruck2StartPt.transform.position;
		moveVector.Normalize();
		instTruck.transform.forward = moveVector;

		TransformBehaviour transformbehaviour = TransformBehaviour.GetTransformBehaviour(instTruck.gameObject);
		transformbehaviour.PlayAnimation(transformbehaviour.moveWorldFunc, new TransformData<Vector3>(this.warTruck2StartPt.transform.position, this.warTruck2EndPt.transform.position, 4));

		yield return new WaitForSecondsRealtime(4);

		GameObjectPool.Destroy(instTruck.gameObject);
	}
}
