/*
 * Keeps the airport's spawn points and picks the next one at random, weighted by each active
 * point's Chance. Points flagged IsLanded also go into a second list used for arcade starts.
 * CalcTotalChance must run after activity changes and before NextSpawn.
 */
using System.Collections.Generic;
using System;
using CyviLix;

namespace AirportAnarchy
{
    class SpawnPointController : IController
    {
        private List<SpawnPoint> spawnpoints;
        private List<SpawnPoint> arcadeStartSpawns;

        int totalChance;

        public SpawnPointController()
        {
            this.spawnpoints = new List<SpawnPoint>();
            this.arcadeStartSpawns = new List<SpawnPoint>();
        }

        private void Add(SpawnPoint obj)
        {
            spawnpoints.Add(obj);
            if (obj.IsLanded)
            {
                arcadeStartSpawns.Add(obj);
            }
        }

        public void Add(object obj, string label)
        {
            if (!(obj is SpawnPoint))
            {
                throw new Exception();
            }
            Add((SpawnPoint)obj);
        }

        public void CalcTotalChance()
        {
            //Calculates the total chance, excluding all inactive spawnpoints.

            totalChance = 0;

            foreach (SpawnPoint sp in this.spawnpoints)
            {
                if (sp.Active)
                {
                    totalChance += sp.Chance;
                }
            }
        }

        public SpawnPoint NextSpawn()
        {

            int tmpChance = RNG.randInt(totalChance);

            // Walks the active points, subtracting each Chance until the remainder reaches zero or
            // below. Example: with chances 3 and 5, a roll of 4 leaves 1 and then -4, so the
            // second point is chosen; a roll of 0 picks the first.
            foreach (SpawnPoint sp in this.spawnpoints)
            {
                if (sp.Active)
                {
                    tmpChance -= sp.Chance;

                    if (tmpChance <= 0)
                    {
                        return sp;
                    }
                }
            }

            // Reached when no active point brings the remainder to zero, for example when none are
            // active.
            throw (new Exception());
        }

        public List<SpawnPoint> GetArcadeStartSpawns()
        {
            return arcadeStartSpawns;
        }

    }
}
