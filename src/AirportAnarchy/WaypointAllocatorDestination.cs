/*
 * One allocator destination: labels, an Id and a free flag, initially free.
 */
namespace AirportAnarchy
{
	class WaypointAllocatorDestination
	{
		public string Label, Entry, Exit;
		public int Id;
		public bool isFree;

		public WaypointAllocatorDestination()
		{
			Id = 0;
			isFree = true;
		}
	}
}
