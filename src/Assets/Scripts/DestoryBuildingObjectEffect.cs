using UnityEngine;

public class DestoryBuildingObjectEffect : MonoBehaviour {
	public int value;
	public Animator animator;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void PlayEffect() {
		// Effects without an Animator just play nothing instead of throwing.
		if(this.animator != null) {
			this.animator.Play("Attack");
		}
	}
}
