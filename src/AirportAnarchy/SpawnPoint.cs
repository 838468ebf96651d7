namespace AirportAnarchy
{
    /// <summary>
    /// A place where planes of one template appear, drawn by weight (Chance) among the active
    /// spawns. Landed spawns seed the gates at the start of an arcade game.
    /// </summary>
    class SpawnPoint
    {
        public string Label;
        public int Chance;
        public string AirplaneType;
        public int Value;
        public bool IsLanded;
        public bool Active;

        public SpawnPoint()
        {
            Active = true;
        }
    }
}
