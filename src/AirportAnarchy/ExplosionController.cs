/*
 * Keeps a fixed pool of ten explosion sprites that are reused in round-robin order. Spawn places
 * the next slot at an airplane or at a point, Update advances the active effects and drifts them
 * along their stored heading while their speed decays, and Draw draws the whole pool.
 * InitialiseEffect must run before the other methods, because it fills the three parallel lists
 * they index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyviLix;

namespace AirportAnarchy
{
    class ExplosionController
    {

        private const int maxEffects = 10;
        private const float speedDecrease = 0.95f;
        private List<Sprite> iEffect; // sprites
        /// <summary>
        /// Next slot to overwrite. It wraps from 9 back to 0, so the eleventh spawn reuses the
        /// first slot even if that effect is still playing.
        /// </summary>
        private int currPtr; // index to the end of the list
        private List<double> iHeading;
        private List<float> iSpeed;

        public  ExplosionController()
        {
            iEffect = new List<Sprite>();
            iSpeed = new List<float>();
            iHeading = new List<double>();
            currPtr = 0;
        }

        public void InitialiseEffect(ContentManager theContent, string resource, Vector3[] sprCoords)
        {
            for (int i = 0; i < ExplosionController.maxEffects; i++)
            {
                Sprite spr = new Sprite();
                spr.LoadContent(theContent, resource);
                spr.SetAnimation(64, 64, sprCoords, false);
                spr.centreOrigin();
                spr.Depth = CyviLixG.Layer_Airplane;
                spr.Scale = 0.6f;
                spr.Active = false;
                iEffect.Add(spr);
                iSpeed.Add(0);
                iHeading.Add(0);
            }
        }

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < ExplosionController.maxEffects; i++)
            {
                if (iEffect[i].Active)
                {
                    iEffect[i].Update(elapsedTime);
                    // Moves the sprite by its speed along the heading, with x changing by minus
                    // cosine and y by plus sine; the step is applied once per call and is not
                    // scaled by elapsedTime.
                    iEffect[i].SetPosition(iEffect[i].Position + new Vector2((float)(-Math.Cos(iHeading[i]) * iSpeed[i]), (float)(Math.Sin(iHeading[i]) * iSpeed[i])));
                    // Speed shrinks by 5% per update. Example: 2.0 becomes about 1.2 after ten
                    // updates (2 × 0.95^10 ≈ 1.197).
                    iSpeed[i] *= ExplosionController.speedDecrease;
                }
            }
        }

        public void Draw(SpriteBatch sbatch)
        {
            for (int i = 0; i < ExplosionController.maxEffects; i++)
            {
                iEffect[i].Draw(sbatch);
            }
        }

        public void Spawn(Airplane ap)
        {
            this.iEffect[this.currPtr].Spawn(ap.Position);
            this.iHeading[this.currPtr] = ap.Heading;
            // The drift starts at the airplane's speed for a single 1/60 step.
            this.iSpeed[this.currPtr] = (float)ap.Speed(1f/60f);

            this.currPtr = ((this.currPtr + 1) % ExplosionController.maxEffects);
        }

        public void Spawn(Vector2 vec)
        {
            this.iEffect[this.currPtr].Spawn(vec);
            // Effects spawned at a point have zero speed, so they stay where they were placed.
            this.iSpeed[this.currPtr] = 0;
            this.iHeading[this.currPtr] = 0;

            this.currPtr = ((this.currPtr + 1) % ExplosionController.maxEffects);
        }
    }
}
