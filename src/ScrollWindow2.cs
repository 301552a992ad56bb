using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ScrollWindow2 : MonoBehaviour
{
	/// <summary>
	/// 시각화를 위한 카메라
	/// </summary>
	public Camera viewCamera;
	
	/// <summary>
	/// 스크롤의 대상이 되는 컨텐츠 객체
	/// </summary>
	public GameObject itemRoot;
	
	#region 획득 변수
	/// <summary>
	/// 스크롤의 오프셋
	/// </summary>
	public Vector3 offset {
		get {
			return itemRoot.transform.localPosition - _initPosition;
		}
		
		set {
			itemRoot.transform.localPosition = value + _initPosition;
		}
	}
	#endregion
	
	#region 사용자 정의 변수
	/// <summary>
	/// 스크롤 월드 영역
	/// </summary>
	public Rect scrollRange;
	
	/// <summary>
	/// 스크롤 락 크기
	/// </summary>
	public float margin;
	
	/// <summary>
	/// 메시지 전달 대상
	/// </summary>
	public GameObject targetObject;
	
	/// <summary>
	/// 스크롤 시작시 리시버의 OnScrollBegin() 을 호출
	/// </summary>
	public Action<ScrollWindow2> onScrollBegin;
	
	/// <summary>
	/// 스크롤 중일때 리시버의 OnScroll() 을 호출
	/// </summary>
	public Action<ScrollWindow2> onScroll;
	
	/// <summary>
	/// 스크롤 종료시 리시버의 OnScrollEnd() 를 호출
	/// </summary>
	public Action<ScrollWindow2> onScrollEnd;
	
	/// <summary>
	/// 스크롤 가속시 리시버의 OnScrollAccel() 을 호출
	/// </summary>
	public Action<ScrollWindow2> onScrollAccel;
	
	/// <summary>
	/// 포물선 운동 사용 여부
	/// </summary>
	public bool		useAccel = true;
	
	/// <summary>
	/// 잠금 상태 (읽기 전용)
	/// </summary>
	[NonSerialized]
	public bool		marginLock = true;
	
	/// <summary>
	/// 독립된 컨텐츠의 크기 (Periodical Scroll, Periodical Update
	/// </summary>
	public Vector2 cellSize = Vector2.zero;
	#endregion
	
	#region 내부 변수
	private Vector3	_dragPosition = Vector3.zero;
	private Vector3	_dragVelocity = Vector3.zero;
	private Vector3	_samplingPosition = Vector3.zero;
	private Vector3	_samplingVelocity = Vector3.zero;
	private float	_samplingTick;
	private Vector3	_initPosition = Vector3.zero;
	private Vector3	_targetPosition = Vector3.zero;
	private bool 	buttonDown;
	#endregion
	
	#region 메시지 오버라이드
	public string	messageScrollBegin = string.Empty;
	public string	messageScroll = string.Empty;
	public string	messageScrollEnd = string.Empty;
	public string	messageScrollAccel = string.Empty;
	#endregion

	#region Init Method
	void Awake()
	{
		InitScroll();
	}

	public void InitScroll()
	{
		// Rest position that offset, RecalcBoundary and snapping are measured from; call again
		// after moving itemRoot by other means.
		_initPosition	= itemRoot.transform.localPosition;
		_dragPosition	= Vector3.zero;
		_dragVelocity	= Vector3.zero;
		_samplingPosition = Vector3.zero;
		_samplingTick			= Time.time;
		_samplingVelocity = Vector3.zero;
	}
	
	void Start()
	{
		if (null == viewCamera) {
			viewCamera = Camera.main;
		}
	}
	#endregion
	
	#region Update Method
	void Update()
	{
		if (Time.timeScale == 0f) return;
		if (Time.deltaTime == 0f) return;
		
		if (null == collider) return;
		if (!viewCamera.gameObject.active || !viewCamera.enabled) return;
		
		// buttonDown pairs each release with a press seen here, so a hold or release without one
		// is ignored.
		if (Input.GetMouseButtonDown(0) && !buttonDown) {
			buttonDown = true;
			OnMouseButtonDown();
		}
		else if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && buttonDown) {
			OnMouseButtonPress();
		}
		else if (Input.GetMouseButtonUp(0) && buttonDown) {
			buttonDown = false;
			OnMouseButtonUp();
		}
		else if (useAccel && Vector3.zero != _samplingVelocity) {
			
			/// 관성 서비스가 시작되면, 초기속도(= _samplingVelocity)의 20% 를 매 프레임마다 감소
			_samplingVelocity *= 0.8f;
			// Decay is per frame, not per second: a speed of 10 falls below 0.01 after 31 frames
			// and then stops.
			if (_samplingVelocity.magnitude < 0.01f) {
				_samplingVelocity = Vector3.zero;
			}
			
			/// _samplingVelocity 는 초당 속도 이므로 프레임간 간격을 적용
			// pos: 상대변위
			// Paged content only lets the speed die down; its snap tween moves it.
			Vector3 pos = cellSize == Vector2.zero ? _samplingVelocity * Time.deltaTime : Vector3.zero;
			
			/// 실제 포물선 운동을 계산
			Vector3 newPos = RecalcBoundary(itemRoot.transform.localPosition + pos - _initPosition);
			itemRoot.transform.localPosition = newPos + _initPosition;
			
			float span = Time.time - _samplingTick;
			// Accel messages go out at most every 0.3 s, plus once on the frame the coasting
			// stops.
			if (0.3f <= span || _samplingVelocity == Vector3.zero) {
				_samplingTick = Time.time;
				
				/// 가속중이라면, 메시지 전달
				FireScrollMessage(messageScrollAccel);
				
				/// 클래스 콜백함수 호출
				if (onScrollAccel != null)
					onScrollAccel(this);
			}
		}
	}
	#endregion
	
	///////////////////////////////////////////////////////////////////////
	// 마우스 입력 처리 주 메쏘드
	///////////////////////////////////////////////////////////////////////
	
	#region ButtonDown Event
	private void OnMouseButtonDown()
	{
		_targetPosition = Vector3.zero;
		// Any running snap tween is stopped even when the press misses this collider.
		iTween.Stop(itemRoot);
		
		/// 콜라이더 테스트
		Ray		ray = viewCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit	hit;
		if (!Physics.Raycast(ray, out hit)) return;
		// Only a nearest hit on this collider starts a drag; otherwise Press and Up find
		// _dragPosition zero and do nothing.
		if (hit.collider != collider) return;
		
		_dragVelocity = Vector3.zero;
		_dragPosition = viewCamera.ScreenToWorldPoint(Input.mousePosition);
		_dragPosition.z = 0f;
		
		_samplingTick = Time.time;
		_samplingPosition = _dragPosition;
		_samplingVelocity = Vector3.zero;
		
		marginLock = true;
		
		FireScrollMessage(messageScrollBegin);
		
		if (onScrollBegin != null)
			onScrollBegin(this);
	}
	#endregion
	
	#region ButtonPress Event
	private void OnMouseButtonPress()
	{
		if (_dragPosition == Vector3.zero) return;
		
		/// 드레그 계산하기
		Vector3 xy = viewCamera.ScreenToWorldPoint(Input.mousePosition);
		xy.z = 0f;
		
		/// 변화값 추출하기
		Vector3 diff = _dragPosition - xy;
		diff.z = 0f;
		
		if (diff.x == 0f && diff.y == 0f) {
			_dragVelocity = Vector3.zero;
		}
		else {
			Vector3 drag = diff / Time.deltaTime;
			// Equals half the old velocity plus the new sample; e.g. 10 and 10 give 15.
			_dragVelocity = _dragVelocity == Vector3.zero ? drag : (_dragVelocity * 2f + drag * 4f) / 4f;
			
			/// 복귀 변위 벡터 추출
			Vector3 newPos = RecalcBoundary(itemRoot.transform.localPosition - diff - _initPosition);
			
			// Until the finger is margin world units from the press point the content stays put;
			// the first move past it applies the whole distance, and marginLock stays off until
			// the next press.
			if (!marginLock || margin == 0f || margin <= (_dragPosition - xy).magnitude) {
				itemRoot.transform.localPosition = newPos + _initPosition;
				
				FireScrollMessage(messageScroll);
				
				if (onScroll != null)
					onScroll(this);
				
				_dragPosition = xy;
				_dragPosition.z = 0f;
				marginLock = false;
			}
		}

		float span = Time.time - _samplingTick;
		// Release velocity is sampled over at least 0.03 s in world units per second; e.g. 0.06
		// units over 0.03 s gives 2.
		if (0.03f <= span) {
			_samplingVelocity = (xy - _samplingPosition) / span;
			_samplingTick = Time.time;
			_samplingPosition = xy;
		}
	}
	#endregion
	
	#region ButtonUp Event
	private void OnMouseButtonUp()
	{
		if (_dragPosition == Vector3.zero) return;
		
		/// 초기화
		Vector3 xy = viewCamera.ScreenToWorldPoint(Input.mousePosition);
		
		/// 변화값 추출하기
		Vector3 diff = _dragPosition - xy;
		diff.z = 0f;
		
		_dragPosition = Vector3.zero;
		
		if (cellSize != Vector2.zero) {			/// 가변 홍보 배너 타입 처리루틴

			// Snapping applies only to paged content; the last sampled velocity picks the flick
			// direction.
			int nIndex = CalcScrollIndex();
			
			SetScrollIndex(nIndex, 1f);
		}
		
		FireScrollMessage(messageScrollEnd);

		if (onScrollEnd != null)
			onScrollEnd(this);
	}
	#endregion
	
	#region Service Method
	public int GetScrollIndex()
	{
		return CalcScrollIndex();
	}

	private int CalcScrollIndex()
	{
		int nIndex = 0;
		
		if (cellSize != Vector2.zero) {
			
			if (0f != cellSize.x) {					/// 수평 스크롤
				
				float vindex = offset.x / cellSize.x;
				// E.g. cellSize.x 100, offset.x 250: a negative velocity gives 2, a positive one
				// 3, none rounds 2.5 to 2.
				nIndex = (int)Mathf.Round(vindex);
				
				/// 지난 방향에 따라 상하한을 제공
				if (_samplingVelocity.x < 0)
					nIndex = (int)Mathf.Ceil(vindex) - 1;
				if (_samplingVelocity.x > 0)
					nIndex = (int)Mathf.Floor(vindex) + 1;
				
				/// Scroll Rect에 순응하도록 보정
				int nMax = (int)(scrollRange.xMin / cellSize.x * -1);
				// Edge pages are truncated; e.g. xMin -350 and xMax 0 allow 0 to 3 before
				// negation.
				int nMin = (int)(scrollRange.xMax / cellSize.x * -1);
				if (nIndex > nMax) nIndex = nMax;
				if (nIndex < nMin) nIndex = nMin;
				// Horizontal indices come back negated, which the -1 factor in SetScrollIndex
				// undoes; vertical ones are neither clamped nor negated.
				nIndex *= -1;
			}
			else if (0f != cellSize.y) {			/// 수직 스크롤
							
				float vindex = offset.y / cellSize.y;
				nIndex = (int)Mathf.Round(vindex);
				
				/// 지난 방향에 따라 상하한을 제공
				if (_samplingVelocity.y < 0)
					nIndex = (int)Mathf.Ceil(vindex) - 1;
				if (_samplingVelocity.y > 0)
					nIndex = (int)Mathf.Floor(vindex) + 1;
			}
		}
		
		return nIndex;
	}
	
	public void SetScrollIndex(int nIndex, float time)
	{
		if (cellSize == Vector2.zero) return;
		
		Vector3 pos = offset;
		if (0f != cellSize.x) {					/// 수평 스크롤
			
			pos.x = nIndex * cellSize.x * -1f;
		}
		else if (0f != cellSize.y) {			/// 수직 스크롤
			
			pos.y = nIndex * cellSize.y;
		}
		
		// Clamped like a drag, so an out-of-range index stops at the nearest edge.
		pos = RecalcBoundary(pos);
		_targetPosition = _initPosition + pos;
		_targetPosition.z = _initPosition.z;
		
		_dragVelocity = Vector3.zero;
		
		/// 반발 ?
		if (0f < time) {
			iTween.Stop(itemRoot);
			
			Hashtable args = new Hashtable();
			args.Add("position", _targetPosition);
			args.Add("time", time);
			args.Add("islocal", true);
			
			iTween.MoveTo(itemRoot, args);
		}
		else {
			// A time of zero or less jumps at once.
			itemRoot.transform.localPosition = _targetPosition;
		}
	}

	private Vector3 RecalcBoundary(Vector3 pos)
	{
		// scrollRange bounds the negated offset; e.g. x from -300 to 0 keeps offset.x within 0 to
		// 300.
		pos *= -1f;
		
		if (pos.x < scrollRange.xMin)
			pos.x = scrollRange.xMin;

		if (pos.x > scrollRange.xMax)
			pos.x = scrollRange.xMax;

		if (pos.y < scrollRange.yMin)
			pos.y = scrollRange.yMin;

		if (pos.y > scrollRange.yMax)
			pos.y = scrollRange.yMax;
		
		pos *= -1f;
		
		return pos;
	}
	
	private void FireScrollMessage(string methodName)
	{
		if (targetObject && null != methodName && methodName != string.Empty) {
			// The sender's GameObject is the argument; SendMessage logs an error when no receiver
			// has that method.
			targetObject.SendMessage(methodName, gameObject);
		}
	}
	#endregion
}
