/*
 * Remembers one stir flag per owner id, keeping the first value registered and answering false for
 * unknown owners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility
{
	public class StirManager
	{
		private Dictionary<string, bool> _stirMap = new Dictionary<string, bool>();

		public void AddStir(InteractStirData stir, string ownerId)
		{
			// Empty ids are skipped; a null id throws here.
			if (ownerId.Equals(""))
				return;

			if (!_stirMap.ContainsKey(ownerId))
			{
				_stirMap[ownerId] = stir.stir;
				Debug.Log("StirManager AddStir, ownerId = " + ownerId);
			}
		}

		public bool GetStirValue(string ownerId)
		{
			bool value;
			if (_stirMap.TryGetValue(ownerId, out value))
			{
				return value;
			}
			return false;
		}
	}
}
