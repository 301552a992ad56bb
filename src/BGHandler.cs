/*
 * Animates dimmed coloured bars drifting across the background. Awake takes genCount bars from the
 * recycler, tints each one with a flow colour, then frees them all. Start runs a coroutine that
 * launches one bar per second until genCount have started. Each bar starts distance units off one
 * side of the camera and is tweened 2×distance to the far side. When a tween completes, the bar is
 * deactivated and Generation launches another one, so bars keep cycling indefinitely.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class BGHandler : MonoBehaviour {
	private Camera viewCamera;

	public Prefabs prefabs = new Prefabs();
	public int genCount = 10;
	public float moveTimeMin = 10.0f;
	public float moveTimeMax = 30.0f;
	private float distance = 20.0f;

	List<GameObject> listBar = new List<GameObject>();

	void Awake(){
		viewCamera = Camera.mainCamera;

		this.prefabs.Init( this.gameObject );

		for( int i=0; i<this.genCount; i++ ){
			GameObject obj = this.prefabs.recycleBar.nextFree;
			listBar.Add( obj );

			tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
			Color color = Data.Const.FlowColors[ i%Data.Const.FlowColors.Length ];
			// Dividing by 5 dims every channel to a fifth, so (1, 0.5, 0, 1) becomes (0.2, 0.1, 0,
			// 0.2). Alpha is then reset so the bar stays opaque.
			color = color / 5.0f;
			color.a = 1.0f;
			sprite.color = color;
		}

		this.prefabs.recycleBar.freeAll();
	}

	// Use this for initialization
	void Start () {
		StartCoroutine( CoGenerationProcess(1.0f) );
	}

	void OnDestroy(){
		StopCoroutine( "CoGenerationProcess" ); 
	}

	IEnumerator CoGenerationProcess( float waitTime  ){
		WaitForSeconds wait = new WaitForSeconds( waitTime );

		for( int i=0; i<genCount; i++ ){
			Generation();

			yield return wait;
		}
	}

	void Generation(){
		GameObject obj = this.prefabs.recycleBar.nextFree;

		Vector3 targetPosition = Camera.mainCamera.transform.position;
		// A random z between 10 and 50 spreads the bars in depth.
		targetPosition.z = UnityEngine.Random.Range(10.0f, 50.0f);

		// The integer Range excludes its maximum, so direction is 0 to 3.
		int direction = UnityEngine.Random.Range(0, 4);

		Vector3 moveDirection = Vector3.left;

		if( 0 == direction ){
			moveDirection = Vector3.left;
			targetPosition += Vector3.up * UnityEngine.Random.Range(-viewCamera.orthographicSize, viewCamera.orthographicSize);
			// For a left-moving bar, subtracting left×20 places it 20 units right of the camera
			// centre. The tween target at 184 adds left×40, ending 20 units left of centre.
			targetPosition -= Vector3.left * this.distance;

			obj.transform.localEulerAngles = Vector3.zero;
		}else if( 1 == direction ){
			moveDirection = Vector3.right;
			targetPosition += Vector3.up * UnityEngine.Random.Range(-viewCamera.orthographicSize, viewCamera.orthographicSize);
			targetPosition -= Vector3.right * this.distance;

			obj.transform.localEulerAngles = Vector3.zero;
		}else if( 2 == direction ){
			moveDirection = Vector3.up;
			// Vertical movers are spread across the screen width: orthographicSize × aspect is the
			// half-width.
			targetPosition += Vector3.left * UnityEngine.Random.Range(-viewCamera.orthographicSize, viewCamera.orthographicSize) * viewCamera.aspect;
			targetPosition -= Vector3.up * this.distance;

			// A 90° z rotation stands the bar upright for vertical travel.
			obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
		}else{
			moveDirection = Vector3.down;
			targetPosition += Vector3.left * UnityEngine.Random.Range(-viewCamera.orthographicSize, viewCamera.orthographicSize) * viewCamera.aspect;
			targetPosition -= Vector3.down * this.distance;

			obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
		}

		obj.transform.position = targetPosition;

		// The duration is random between moveTimeMin and moveTimeMax. The bar is passed as the
		// completion parameter so the handler can find it.
		HOTween.To(obj.transform, UnityEngine.Random.Range(moveTimeMin, moveTimeMax), new TweenParms()
		           .Prop("position", targetPosition + moveDirection * this.distance * 2.0f)
		           .OnComplete(OnMsgEndAnimation, obj)
		           );
	}
	void OnMsgEndAnimation( TweenEvent data ){
		// The first element of the parameter array is the bar passed at 184.
		GameObject obj = (GameObject)((object[])data.parms)[0];
		obj.SetActiveRecursively(false);

		Generation();
	}

	[Serializable]
	public class Prefabs{
		public ObjectRecycler recycleBar;

		public void Init(){ Init(null); }
		public void Init( GameObject parent ){
			this.recycleBar.Init( parent );
		}
	}
}
