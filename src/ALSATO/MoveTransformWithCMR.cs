/*
 * Moves transforms and UI rect transforms along a four-point curve over a fixed time, from a start
 * point to an end point that is fixed, read from another transform every frame, or computed by a
 * delegate. Each public Move call wraps its arguments in a moving-object instance, which places
 * the target at its start at once, and appends it to a shared list. Update advances every entry
 * with the current Time.time. When an entry's time runs out, it snaps to its end, fires its
 * callback and is removed in the same frame. A level clear empties the list without firing any
 * callbacks.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
public class MoveTransformWithCMR : ELRENOR.AutoSingleton<MoveTransformWithCMR>
{
	/// <summary>
	/// Holds the timing shared by every moving object: subclasses supply the four curve points and
	/// the way a position is written, and this class turns elapsed time into a curve percentage.
	/// </summary>
	protected abstract class ACMRMovingObject
	{
		/// <summary>
		/// In milliseconds; every comparison divides it by 1000 to match Time.time seconds.
		/// </summary>
		protected int travelDuration;
		protected Action OnObjectArrived;
		/// <summary>
		/// Scales how far below the start and end the derived outer points sit; only CalculateP0
		/// and CalculateP3 read it.
		/// </summary>
		protected float controlPointInfluenceFactor = 1;

		/// <summary>
		/// Seconds elapsed since startTime, refreshed by each MoveObject call.
		/// </summary>
		protected float timer;
		protected float startTime;
		protected bool arrived;

		protected abstract Vector3 GetP0();
		protected abstract Vector3 GetP1();
		protected abstract Vector3 GetP2();
		protected abstract Vector3 GetP3();
		
		protected abstract void SetObjectPosition(Vector3 position);
		
		protected virtual float GetControlPointInfluenceFactor()
		{
			return controlPointInfluenceFactor;
		}

		/// <summary>
		/// Places the outer point straight below the start, by the factor times the start-to-end
		/// distance. It reads GetP2, so with a live end point it shifts each frame as the target
		/// moves.
		/// </summary>
		protected virtual Vector3 CalculateP0()
		{
			var p1 = GetP1();
			return (p1 + Vector3.down * GetControlPointInfluenceFactor() * (GetP2() - p1).magnitude);
		}

		protected virtual Vector3 CalculateP3()
		{
			var p2 = GetP2();
			return (p2 + Vector3.down * GetControlPointInfluenceFactor() * (p2 - GetP1()).magnitude);
		}


		/// <summary>
		/// Called once per frame by Update. Example: travelDuration 500 started at time 10.0; at
		/// 10.2 the timer is 0.2 and DoTheMove uses 0.4; the first frame at or after 10.5 takes the
		/// arrival branch. After arrival, further calls do nothing.
		/// </summary>
		public virtual void MoveObject(float currentTime)
		{
			if (arrived)
			{
				return;
			}

			timer = currentTime - startTime;

			if (timer < travelDuration / 1000f)
			{
				DoTheMove();
			}
			else
			{
				ObjectArrived();
			}
		}
		
		protected virtual void DoTheMove()
		{
			// Percent runs from 0 to 1 over the duration, and all four points are read fresh on
			// each call.
			float percent = timer / (travelDuration / 1000f);
			Vector3 position = ELRENOR.CatmullRom.Get(GetP0(), GetP1(), GetP2(), GetP3(), percent);

			SetObjectPosition(position);
		}
		
		public virtual void ObjectArrived()
		{
			// The object snaps to the exact end before the callback runs, so the callback sees the
			// final position; the arrived flag then lets Update remove the entry.
			SetToFinalPosition();
			arrived = true;
			OnObjectArrived?.Invoke();
		}

		protected virtual void SetToFinalPosition()
		{
			SetObjectPosition(GetP2());
		}

		public virtual bool ObjectHasArrived()
		{
			return (arrived);
		}
	}

	/// <summary>
	/// All four curve points are fixed when the instance is built.
	/// </summary>
	protected class CMRMovingObject : ACMRMovingObject
	{
		protected Transform theObject;

		protected Vector3 p0;
		protected Vector3 startPosition;
		protected Vector3 endPosition;
		protected Vector3 p3;
		
		public CMRMovingObject(Transform theObject, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, Action OnObjectArrived = null)
		{
			this.theObject = theObject;
			this.p0 = p0;
			this.startPosition = startPosition;
			this.endPosition = endPosition;
			this.p3 = p3;
			this.travelDuration = travelDuration;
			this.OnObjectArrived = OnObjectArrived;

			timer = 0;
			arrived = false;
			// The creation time is the start of the timer, and the object is placed at its start
			// immediately rather than on the next Update.
			startTime = Time.time;
			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() => p0;
		protected override Vector3 GetP1() => startPosition;
		protected override Vector3 GetP2() => endPosition;
		protected override Vector3 GetP3() => p3;

		protected override void SetObjectPosition(Vector3 position)
		{
			theObject.position = position;
		}
	}

	/// <summary>
	/// Applies the fixed curve to anchoredPosition; the Vector2 points widen to Vector3 with z set
	/// to 0.
	/// </summary>
	protected class CMRMovingRect : CMRMovingObject
	{
		protected RectTransform theRect;
		
		public CMRMovingRect(RectTransform theRect, Vector2 p0, Vector2 startPosition, Vector2 endPosition, Vector2 p3, int travelDuration, Action OnObjectArrived = null) :
			base(theRect, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived)
		{
			this.theRect = theRect;
			// The base constructor already called the overridden SetObjectPosition before theRect
			// was assigned, and the null check turned that call into a no-op, so the start
			// position is applied here.
			SetObjectPosition(startPosition);
		}
		
		protected override void SetObjectPosition(Vector3 position)
		{
			if (theRect)
			{
				theRect.anchoredPosition = position;				
			}
		}
	}

	/// <summary>
	/// Reads the end point from transformEndPosition's world position every frame, so the object
	/// homes in on a moving target, and the outer points are rebuilt from the current distance.
	/// </summary>
	protected class CMRMovingObjectDynamic : ACMRMovingObject
	{
		protected Transform theObject;
		
		protected Vector3 startPosition;
		protected Transform transformEndPosition;

		public CMRMovingObjectDynamic(Transform theObject, Vector3 startPosition, Transform transformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
		{
			this.theObject = theObject;
			this.startPosition = startPosition;
			this.transformEndPosition = transformEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;

			timer = 0;
			arrived = false;
			startTime = Time.time;
			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() => CalculateP0();
		protected override Vector3 GetP1() => startPosition;
		protected override Vector3 GetP2() => transformEndPosition.position;
		protected override Vector3 GetP3() => CalculateP3();

		protected override void SetObjectPosition(Vector3 position)
		{
			theObject.position = position;
		}
	}
	
	/// <summary>
	/// Each DoTheMove evaluates GetP2 three times (directly and through CalculateP0 and
	/// CalculateP3), so the delegate runs several times per frame and should return the same point
	/// within a frame.
	/// </summary>
	protected class CMRMovingObjectFunc : ACMRMovingObject
	{
		protected Transform theObject;
		
		protected Vector3 startPosition;
		private Func<Vector3> CalculateEndPosition;

		public CMRMovingObjectFunc(Transform theObject, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
		{
			this.theObject = theObject;
			this.startPosition = startPosition;
			this.CalculateEndPosition = CalculateEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;

			timer = 0;
			arrived = false;
			startTime = Time.time;
			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() => CalculateP0();
		protected override Vector3 GetP1() => startPosition;
		protected override Vector3 GetP2() => CalculateEndPosition();
		protected override Vector3 GetP3() => CalculateP3();

		protected override void SetObjectPosition(Vector3 position)
		{
			theObject.position = position;
		}
	}
	
	/// <summary>
	/// The target's anchoredPosition is copied as is, with no conversion between the coordinate
	/// spaces of different parents.
	/// </summary>
	protected class CMRMovingRectDynamic : ACMRMovingObject
	{
		protected RectTransform theRect;
		
		protected Vector2 startPosition;
		protected RectTransform rectTransformEndPosition;

		public CMRMovingRectDynamic(RectTransform theRect, Vector2 startPosition, RectTransform rectTransformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
		{
			this.theRect = theRect;
			this.startPosition = startPosition;
			this.rectTransformEndPosition = rectTransformEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;

			timer = 0;
			arrived = false;
			startTime = Time.time;
			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() => CalculateP0();
		protected override Vector3 GetP1() => startPosition;
		protected override Vector3 GetP2() => rectTransformEndPosition.anchoredPosition;
		protected override Vector3 GetP3() => CalculateP3();

		protected override void SetObjectPosition(Vector3 position)
		{
			theRect.anchoredPosition = position;
		}
	}
	
	/// <summary>
	/// Uses a delegate that returns an anchored position; it is called several times per frame, as
	/// in CMRMovingObjectFunc.
	/// </summary>
	protected class CMRMovingRectFunc : ACMRMovingObject
	{
		protected RectTransform theRect;
		
		protected Vector2 startPosition;
		private Func<Vector2> CalculateEndPosition;

		public CMRMovingRectFunc(RectTransform theRect, Vector2 startPosition, Func<Vector2> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
		{
			this.theRect = theRect;
			this.startPosition = startPosition;
			this.CalculateEndPosition = CalculateEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;

			timer = 0;
			arrived = false;
			startTime = Time.time;
			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() => CalculateP0();
		protected override Vector3 GetP1() => startPosition;
		protected override Vector3 GetP2() => CalculateEndPosition();
		protected override Vector3 GetP3() => CalculateP3();

		protected override void SetObjectPosition(Vector3 position)
		{
			theRect.anchoredPosition = position;
		}
	}

	/// <summary>
	/// Holds the active moves: the Move methods add entries, Update advances and prunes them, and a
	/// level clear empties the list.
	/// </summary>
	protected List<ACMRMovingObject> movingObjects;

	protected override void Awake()
	{
		base.Awake();
		
		movingObjects = new List<ACMRMovingObject>();

		// Paired with the removal in OnDestroy.
		GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);
	}
	
	private void OnDestroy()
	{
		GameEventSystem.Events.onClearLevel.RemoveListener(OnClearLevel, this);
	}
	
	private void OnClearLevel()
	{
		// Moves that are still running are dropped: their objects stay where they were last
		// placed, and their callbacks never fire.
		movingObjects.Clear();
	}

	/// <summary>
	/// Follows the end transform as it moves; see CMRMovingObjectDynamic.
	/// </summary>
	public void MoveTransform(Transform movingTransform, Vector3 startPosition, Transform transformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		CMRMovingObjectDynamic newMovingObject = new CMRMovingObjectDynamic(movingTransform, startPosition, transformEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}
	
	/// <summary>
	/// The end point comes from the delegate each frame; see CMRMovingObjectFunc.
	/// </summary>
	public void MoveTransform(Transform movingTransform, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		CMRMovingObjectFunc newMovingObject = new CMRMovingObjectFunc(movingTransform, startPosition, CalculateEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}
	
	public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, RectTransform rectTransformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		CMRMovingRectDynamic newMovingObject = new CMRMovingRectDynamic(movingRectTransform, startPosition, rectTransformEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}
	
	public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, Func<Vector2> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		CMRMovingRectFunc newMovingObject = new CMRMovingRectFunc(movingRectTransform, startPosition, CalculateEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}

	// fonction d'interface
	public void MoveTransform(Transform movingTransform, Vector3 startPosition, Vector3 endPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		Vector3 p0, p3;
		
		// The outer points are computed once, here, from the given start and end.
		CalculateControlPoints(startPosition, endPosition, out p0, out p3, controlPointInfluenceFactor);

		MoveTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
	}

	// fonction principale
	public void MoveTransform(Transform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		// The caller supplies all four curve points.
		CMRMovingObject newMovingObject = new CMRMovingObject(movingTransform, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}

	public void MoveRectTransform(RectTransform movingTransform, Vector2 startPosition, Vector2 endPosition, int travelDuration, float controlPointInfluenceFactor = 1, Action OnObjectArrived = null)
	{
		Vector3 p0, p3;
		
		// The Vector2 inputs widen with z set to 0, so the downward offset lands on the anchored
		// y.
		CalculateControlPoints(startPosition, endPosition, out p0, out p3, controlPointInfluenceFactor);

		MoveRectTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived);
	}

	public void MoveRectTransform(RectTransform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, Action OnObjectArrived = null)
	{
		CMRMovingRect newMovingObject = new CMRMovingRect(movingTransform, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived);
		movingObjects.Add(newMovingObject);
	}

	void Update()
	{
		float currentTime = Time.time;
		
		// The loop runs backward, so RemoveAt(i) never shifts an entry that has not been visited
		// yet. Moves added from an arrival callback are appended past i and first advance on the
		// next frame.
		for (int i = movingObjects.Count - 1; i >= 0; --i)
		{
			ACMRMovingObject movingObject = movingObjects[i];
			movingObject.MoveObject(currentTime);

			if (movingObject.ObjectHasArrived())
			{
				movingObjects.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Example: p1 (0,0,0), p2 (3,4,0) and factor 1 give a distance of 5 and an offset of (0,-5,0),
	/// so p0 is (0,-5,0) and p3 is (3,-1,0). A factor of 0 puts p0 on p1 and p3 on p2.
	/// </summary>
	public static void CalculateControlPoints(Vector3 p1, Vector3 p2, out Vector3 p0, out Vector3 p3, float controlPointInfluenceFactor = 1)
	{
		Vector3 controlPointAjustment = Vector3.down * controlPointInfluenceFactor * (p2 - p1).magnitude;
		p0 = p1 + controlPointAjustment;
		p3 = p2 + controlPointAjustment;
	}
}
}
