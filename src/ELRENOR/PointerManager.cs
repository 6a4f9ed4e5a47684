/*
 * Each frame, unless any blocker bit is set, converts the mouse position to world space and picks
 * at most one registered Pointable under it. That choice is compared with the previous one to fire
 * exit and enter events, then press, release and click for the left button. Pointables register in
 * a static list shared through the instance. Removing one also drops it from the instance's hover
 * lists. Blocking is an int bitmask built from eBlockedBy flags, and an IMGUI label and a cheat
 * command can show which named flags are set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FlagsAttribute = System.FlagsAttribute;

namespace ELRENOR
{
	public abstract class PointerManager : Singleton<PointerManager>
	{
		/// <summary>
		/// Each value is a distinct bit, so causes combine with OR in BlockedBy.
		/// </summary>
		[FlagsAttribute]
		public enum eBlockedBy
		{
			None = 0b_0000_0000,
            BaseGesture = 0b_0000_0001,
			Blocker_UI = 0b_0000_0010,
			Pause_Menu = 0b_0000_0100,
		}

		[SerializeField] private Camera myCamera = default;
		[SerializeField] private bool enableMultiTouch = false;


		protected List<Pointable> pointedObjects      = new List<Pointable>(10);
		protected List<Pointable> newlyPointedObjects = new List<Pointable>(10);
		protected List<Pointable> pressedObjects = new List<Pointable>(10);
		protected static List<Pointable> _pointableObjects = new List<Pointable>(100);

		protected static List<Pointable> _alternateObjects = new List<Pointable>(100);
		
		/// <summary>
		/// This is the list actually scanned for hits. It starts as the same list object as
		/// _pointableObjects, and IsUsingAlternateList compares it by reference against
		/// _alternateObjects.
		/// </summary>
		protected static List<Pointable> pointableObjects = _pointableObjects;
		/// <summary>
		/// A bitmask where zero means unblocked.
		/// </summary>
		private int BlockedBy;

		bool showBlocks;

		static GUIStyle style;

		static Texture2D shadowBackground;

		protected override void Awake()
		{
			base.Awake();
			Input.multiTouchEnabled = enableMultiTouch;
		}

		/// <summary>
		/// The static lists outlive any instance, so they are emptied here.
		/// </summary>
		private void OnDestroy()
		{
			_pointableObjects.Clear();
			_alternateObjects.Clear();
		}


		protected void Update()
		{
			// While blocked, the whole update is skipped, so the hover and press lists keep their
			// last state and no exit or release fires.
			if(IsBlocked()) return;
			// A pointer over a UI graphic acts on the UI only, not on the world beneath it.
			if(UnityEngine.EventSystems.EventSystem.current && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;

			Vector3 mousePosition = Input.mousePosition;
			if(mousePosition.x < 0 || mousePosition.y < 0 || mousePosition.x > Screen.width || mousePosition.y > Screen.height)
				return;

			// The Vector2 cast drops the camera's z. The point is then tested with z at zero.
			Vector2 pointerPosition = myCamera.ScreenToWorldPoint(mousePosition);
			GetNewlyPointedObjects(pointerPosition);

			// Removal runs first, so a changed target gets its exit before the new target gets its
			// enter.
			RemoveUnpointedObjects();
			AddPointedObjects();
			if(Input.GetMouseButtonDown(0)) TriggerOnPressed();
			if(Input.GetMouseButtonUp(0))
			{
				TriggerOnReleased();
				TriggerOnClicked();
			}
		}


		/// <summary>
		/// Hit objects that override priority beat depth-sorted ones. The highest priority wins,
		/// otherwise the smallest z wins. Ties keep the first one found, and the scan runs from the
		/// list end, so the later-registered object wins. For example, with A (override, 2), B
		/// (override, 5) and C (z -1), B is chosen.
		/// </summary>
		protected void GetNewlyPointedObjects(Vector2 pointerPosition)
		{
			newlyPointedObjects.Clear();

			Pointable priorityPointable = null;
			int highestPriority = int.MinValue;
			Pointable closestPointableZ = null;
			float closestZ = float.MaxValue;

			int i = pointableObjects.Count;
			while(--i >= 0)
			{
				Pointable currentPointable = pointableObjects[i];
				
				if(currentPointable.HitboxesContainPoint(pointerPosition))
				{
					if(currentPointable.overridePriority && currentPointable.priority > highestPriority)
					{
						priorityPointable = currentPointable;
						highestPriority = currentPointable.priority;
					}
					else if(currentPointable.transformCached.position.z < closestZ)
					{
						closestPointableZ = currentPointable;
						closestZ = currentPointable.transformCached.position.z;
					}
				}
			}
			
			if(priorityPointable)
			{
				newlyPointedObjects.Add(priorityPointable);
			}
			else if(closestPointableZ)
			{
				newlyPointedObjects.Add(closestPointableZ);
			}
		}


		/// <summary>
		/// The loop runs backwards so that RemoveAt does not shift entries that have not been
		/// checked yet.
		/// </summary>
		protected void RemoveUnpointedObjects()
		{
			int i = pointedObjects.Count;
			while(--i >= 0)
			{
				if(!newlyPointedObjects.Contains(pointedObjects[i]))
				{
					pointedObjects[i].TriggerOnPointerExit();
					pointedObjects.RemoveAt(i);
				}
			}
		}

		protected void AddPointedObjects()
		{
			int i = newlyPointedObjects.Count;
			while(--i >= 0)
			{
				if(!pointedObjects.Contains(newlyPointedObjects[i]))
				{
					newlyPointedObjects[i].TriggerOnPointerEnter();
					pointedObjects.Add(newlyPointedObjects[i]);
				}
			}
		}

		protected void TriggerOnPressed()
		{
			// Snapshot of what was pointed at when the button went down, used later to decide
			// clicks.
			pressedObjects.Clear();
			pressedObjects.AddRange(pointedObjects);

			int i = pressedObjects.Count;
			while(--i >= 0)
			{
				pressedObjects[i].TriggerOnPressed();
			}
		}

		/// <summary>
		/// Release fires on whatever is pointed at now. The pressed flag is cleared on everything
		/// pressed, even objects the pointer has left.
		/// </summary>
		protected void TriggerOnReleased()
		{
			int i = pointedObjects.Count;
			while(--i >= 0)
			{
				pointedObjects[i].TriggerOnReleased();
			}

			int j = pressedObjects.Count;
			while(--j >= 0)
			{
				pressedObjects[j].SetPointableIsPressed(false);
			}
		}


		/// <summary>
		/// Click fires only for objects that were both pressed and are still pointed at on release.
		/// Clearing the list afterwards means a later release clicks nothing.
		/// </summary>
		protected void TriggerOnClicked()
		{
			int i = pointedObjects.Count;
			while(--i >= 0)
			{
				if(pressedObjects.Contains(pointedObjects[i]))
				{
					pointedObjects[i].TriggerOnClicked();
				}
			}
			pressedObjects.Clear();
		}
		
		public static void AddPointableObject(Pointable pointable)
		{
			// Registering twice throws, and the message names the object's hierarchy path.
			if(_pointableObjects.Contains(pointable))
				throw new Exception("Already in pointable list : " + pointable.transform.HierarchyPath(true));

			_pointableObjects.Add(pointable);
		}

		public static void RemovePointableObject(Pointable pointable)
		{
			_pointableObjects.Remove(pointable);
			if(!Instance) return;
			Instance.newlyPointedObjects.Remove(pointable);
			Instance.pointedObjects.Remove(pointable);
		}


		public void SetBlockTo(int blocker, bool value)
		{
			if(value)
				BlockFor(blocker);
			else
				UnblockFor(blocker);
		}

		/// <summary>
		/// OR sets bits. With Blocker_UI (2) and Pause_Menu (4) both set, BlockedBy is 6.
		/// </summary>
		public void BlockFor(int blocker)
		{
			BlockedBy |= blocker;
		}

		public void UnblockFor(int blocker)
		{
			// AND-NOT clears only the given bits. Clearing 2 from 6 leaves 4, so the manager stays
			// blocked.
			BlockedBy &= ~blocker;
		}

		private bool IsBlocked()
		{
			return BlockedBy != (int)eBlockedBy.None;
		}

		public bool IsBlockedBy(int blocker)
		{
			// True if any bit of blocker is set.
			return (BlockedBy & blocker)!=0;
		}

		public static void Block(int cause, bool block)
		{
			// Does nothing when no instance exists.
			if(Instance) Instance.SetBlockTo(cause, block);
		}
		#region [GUISection] Display in game when enabled

		static GUIStyle Style
		{
			get
			{
				// Built lazily because GUI.skin is only usable inside OnGUI.
				if(style == null)
				{
					style = new GUIStyle(GUI.skin.label);
					style.normal.background = ShadowBackground;
				}
				
				return style;
			}
		}

		static Texture2D ShadowBackground
		{
			get
			{
				// The Unity object check recreates the texture if it was destroyed.
				if(shadowBackground)
					return shadowBackground;
				
				shadowBackground = new Texture2D(1, 1);
				shadowBackground.SetPixels(new Color[] { new Color(0f, 0f, 0f, 0.25f) });
				shadowBackground.Apply();
				return shadowBackground;
			}
		}

		void OnGUI()
		{
			if(showBlocks)
			{
				string label = GetBlockerList();
				if(!string.IsNullOrEmpty(label))
				{
					GUILayout.Label(label, Style);
				}
			}
		}

		protected virtual string GetBlockerList()
		{
			String label = "";
			// None is 0, so it is never listed. BlockedBy 5 gives " BaseGesture Pause_Menu", and
			// unnamed bits are not shown.
			foreach(eBlockedBy val in Enum.GetValues(typeof(eBlockedBy)))
			{
				if(IsBlockedBy((int)val))
					label += " " + val.ToString();
			}
			return label;
		}

		#endregion

		[CheatFunction(CheatCategory.Global, true)]
		public static void PointableStatus()
		{
			string blocks = Instance.GetBlockerList();
			if(string.IsNullOrEmpty(blocks))
				blocks =" Nothing";
			
			CheatMessages.Display("Blocking :" + blocks, 0f);
			CheatMessages.Display("Pointable count : " + (pointableObjects == null ? 0 : pointableObjects.Count), 0f);
			// Each call also toggles the on-screen blocker label.
			Instance.showBlocks = !Instance.showBlocks;
		}

		public static void ClearPointableList()
		{
			// Only the main list is cleared. The hover and press lists are left untouched.
			_pointableObjects.Clear();
		}

		public void UnBlockAll()
		{
			BlockedBy = (int)eBlockedBy.None;
		}

		public int PointableCount {
			get {
				return _pointableObjects.Count;
			}
		}
		
		public int AlternatePointableCount {
			get {
				return _alternateObjects.Count;
			}
		}

		public bool IsUsingAlternateList {
			get {
				return ReferenceEquals(pointableObjects, _alternateObjects);
			}
		}
	}
}
