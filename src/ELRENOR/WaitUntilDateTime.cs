/*
 * Coroutine yield instruction that keeps waiting until the current UTC clock reaches the given end
 * time, regardless of the game's time scale.
 */
using System;
using UnityEngine;
namespace ELRENOR
{
	public class WaitUntilDateTime : CustomYieldInstruction
	{
		protected DateTime endTime;

		public override bool keepWaiting
		{
			get
			{
				// DateTime comparison ignores Kind, so a local end time would be off by the UTC
				// offset.
				return DateTime.UtcNow < endTime;
			}
		}

		public WaitUntilDateTime(DateTime dateTime)
		{
			endTime = dateTime;
		}
	}
}
