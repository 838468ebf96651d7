/*
 * Hands out destinations one at a time. NextFreeSpot claims the first free destination the
 * dictionary yields, marks it taken, remembers its Id and returns its Entry, or returns null when
 * none is free. With ignoreLast set, the destination handed out last is skipped.
 */
using System;
using System.Collections.Generic;

namespace AirportAnarchy
{
	class WaypointAllocator
	{
		public string Label;
		public bool ignoreLast;
		private int lastDest; //dont use last dest
		
		public Dictionary<String, WaypointAllocatorDestination> destinations;
		public WaypointAllocator()
		{
			destinations = new Dictionary<string, WaypointAllocatorDestination>();
			ignoreLast = false;
			lastDest = -1;
		}

		public void AddDestination(string theLabel, WaypointAllocatorDestination theDest)
		{
			destinations.Add(theLabel, theDest);
		}

		public string NextFreeSpot()
		{
			foreach (KeyValuePair<string, WaypointAllocatorDestination> kvp in destinations)
			{
				if (kvp.Value.isFree)
				{
					if (!this.ignoreLast || (this.ignoreLast && kvp.Value.Id != this.lastDest)) 
					{
						kvp.Value.isFree = false;
						lastDest = kvp.Value.Id;
						return kvp.Value.Entry;
					}
				}
			}
			return null;
		
		}

	}
}
