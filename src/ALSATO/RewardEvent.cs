/*
 * Declares a serializable event carrying GenericReward, a plain reward record whose ToString joins
 * its type, message and value.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace ALSATO {

	[Serializable]
	public class RewardEvent : GameEvent<GenericReward>
	{
		
	}

	public class GenericReward
	{
		public RewardType type;
		public string message;
		public int          value;
		public Vector3 origin;

		public override string ToString()
		{
			return $"{type} {message} {value}";
		}
	}
}
