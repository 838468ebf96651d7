/*
 * Keeps a pool of 1000 three-digit IDs in shuffled order, handing out the next free one and taking
 * returned ones back. Initialise must run before GetNextID.
 */
using System;
using System.Collections.Generic;

namespace AirportAnarchy {
	static class UniqueID {
		private const int CountID = 1000;
		private static Dictionary<String, Boolean> inUse;
		private static List<String> ids;
		private static int nextId;

		public static void Initialise() {
			ids = new List<string>();
			inUse = new Dictionary<string,bool>();
			for (int i = 0; i < UniqueID.CountID; i++) {
				// The "000" format pads, so 7 becomes "007".
				String id = i.ToString("000");
				UniqueID.ids.Add(id);
				UniqueID.inUse.Add(id, false);
			}
			UniqueID.nextId = 0;
			// 5000 random swaps shuffle the handout order.
			for (int i = 0; i < 5000; i++) {
				int rand1 = CyviLix.RNG.randInt(UniqueID.CountID);
				int rand2 = CyviLix.RNG.randInt(UniqueID.CountID);

				String temp = UniqueID.ids[rand2];
				UniqueID.ids[rand2] = UniqueID.ids[rand1];
				UniqueID.ids[rand1] = temp;
			}
		}

		public static String GetNextID() {
			// Starts at the cursor and skips IDs in use, wrapping at CountID.
			while (inUse[ids[nextId]]) {
				nextId = (nextId + 1) % CountID;
			}
			inUse[ids[nextId]] = true;
			return UniqueID.ids[nextId];
		}

		/// <summary>
		/// The cursor is not moved back, so a freed ID is handed out again only when the cursor
		/// reaches it.
		/// </summary>
		public static void ReturnID(String theID) {
			UniqueID.inUse[theID] = false;
		}
	}
}
