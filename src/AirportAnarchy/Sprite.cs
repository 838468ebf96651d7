using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace AirportAnarchy
{
    /// <summary>
    /// This is a class for individual sprites
    /// </summary>
    class Sprite
    {
        /// <summary>
        /// A sprite on screen: texture, position, colour, an optional animation made from regions
        /// of a texture atlas, fade effects, and a rotated collision rectangle.
        /// </summary>
        public bool Active;                                // Active?
        public bool Debug;                                 // Debug?

        /// <summary>
        /// Texture object used when drawing the sprite
        /// </summary>
        public Texture2D mTexture;    // The sprite's texture file

        /// <summary>
        /// Dot texture used to draw debug lines. It stays null when LoadContent was given a null
        /// content manager, and DrawLine then draws nothing useful.
        /// </summary>
        protected Texture2D mDot;
        public Color mDotCol;

        // Depth (0 back to 1 front)
        public Vector2 Position;       // Sprites position
        /// <summary>
        /// The source rectangle within mTexture. For animations it is swapped for each frame.
        /// </summary>
        public Rectangle Viewport;     // Texture clipping view within the texture ( used for animations)
        public Color Col;                  // Colour of the sprite

        public String Label;           // Any attached label?
        protected float Rotation;       // Sprite Rotation
        public Vector2 Origin;            // rotation centre

        public float Scale;            // Scaling

        // Animation/Tiled management
        bool IsAnimation;            //  if we are an animated texture or treating our texture as an atlas
        /// <summary>
        /// Index into pFrameViewport and pFrameTime, which always stay the same length.
        /// </summary>
        int pCurrentFrame;
        bool pRecycle;                // Should this animation be repeated forever, or should it go inactive at the end?
        protected int pFrameWidth;      // which is either the origin texture or the viewport
        protected int pFrameHeight;

        List<Rectangle> pFrameViewport; //list of rectangles alocated for framing, these may be of any size or shape(as long as they are rectangles)
        List<float> pFrameTime;
        public float FrameTime;        // how ong does this frame last

        // For colisions
        public RotatedRectangle BoundingRectangle;                 // Boundary rectangle
        public bool Collision;

        public float Depth;            // depth for the sprite

        // For fade in/outs
        float FadeInCurrent;
        float FadeInTarget;
        Color FadeInColor;

        float FadeOutCurrent;
        float FadeOutTarget;
        Color FadeOutColor;

        /// <summary>
        ///  Populates the variables of the sprite to their defaults
        /// </summary>
        /// <param name="theContentManager">Content manager to use to load texture</param>
        /// <param name="theAssetName">Name of the asset to load</param>
        public virtual void LoadContent(ContentManager theContentManager, string theAssetName)
        {
            LoadContent(theContentManager, theAssetName, false);
        }

        /// <summary>
        ///  Populates the variables of the sprite to their defaults
        /// </summary>
        /// <param name="theContentManager">Content manager to use to load texture</param>
        /// <param name="theAssetName">Name of the asset to load</param>
        /// <param name="create2DArray">bool create2DArray if set to true the texture will treated as an atlas thus allowing to draw regions from it.</param>
        public void LoadContent(ContentManager theContentManager, string theAssetName, Boolean create2DArray)
        {
            // Load the texture
            if (theAssetName != null)
            {
                // A null asset name keeps the current mTexture. That texture must already be set,
                // because its Width and Height are read below.
                mTexture = theContentManager.Load<Texture2D>(theAssetName);    // Load texture from the xnb file
            }
            if (theContentManager != null)
            {
                mDot = theContentManager.Load<Texture2D>("dot"); // Load dot used for debugging 
            }            
            // Set the origin
            Origin = new Vector2(0, 0);
            Rotation = 0;
            Scale = 1.0f;
            Col = Color.White;

            // Set up for the animations
            pCurrentFrame = 0;
            IsAnimation = false;
            // By default the frame covers the whole texture. SetAnimation narrows it later.
            Viewport = new Rectangle(0, 0, mTexture.Width, mTexture.Height);
            pFrameWidth = mTexture.Width;
            pFrameHeight = mTexture.Height;
            FrameTime = 0.0f;

            // Default position/state
            Position = new Vector2(0, 0);
            BoundingRectangle = new RotatedRectangle(new Rectangle((int)Position.X, (int)Position.Y, mTexture.Width, mTexture.Height), Rotation);
            mDotCol = Color.White;
            Collision = false;
            Active = true;
            Debug = false;
        }

        /// <summary>
        /// Attach an animation to the sprite treating the texture as texture atlas
        /// </summary>
        /// <param name="width">the width  of each frame/region in the atlas</param>
        /// <param name="height">the height of each frame/region in the atlas</param>
        /// <param name="dets">A Vector[] containing the texture atlas specification, specifically, X coords referencing the left of a region and Y the top of each texture atlas. The <see cref="Z"/> value is the time to show the frame</param>
        /// <param name="recycle">set this to <see cref="true"/> to continue the animation after it has completed the first sequence of frames</param>
        public void SetAnimation(int width, int height, Vector3[] dets, Boolean recycle)
        {
            // Each entry of dets gives the top-left corner of one frame and its duration. dets
            // must not be empty, because entry [0] is read below.
            pFrameViewport = new List<Rectangle>();
            pFrameTime = new List<float>();
            Rectangle temp;
            foreach (Vector3 current in dets)
            {
                //current.x = left edge of texture atlas
                //current.y = top edge of texture atlas
                //current.z = time to show this texture

                temp = new Rectangle((int)current.X, (int)current.Y, width, height);
                pFrameViewport.Add(temp);
                pFrameTime.Add(current.Z);
            }
            IsAnimation = true;
            // Playback restarts at the first frame with that frame's full duration.
            FrameTime = pFrameTime[0];
            pCurrentFrame = 0;
            pRecycle = recycle;         // Repeat animation, or finish?
            Viewport = pFrameViewport[0];
            pFrameWidth = width;
            pFrameHeight = height;

            BoundingRectangle = new RotatedRectangle(new Rectangle((int)Position.X, (int)Position.Y, Width(), Height()), Rotation);
        }

        public virtual void SetTexture(Texture2D theTex)
        {
            mTexture = theTex;
            // The frame and Viewport become the whole new texture. Any animation frames set
            // earlier are kept and take over again at the next frame change.
            Viewport = new Rectangle(0, 0, mTexture.Width, mTexture.Height);
            pFrameWidth = mTexture.Width;
            pFrameHeight = mTexture.Height;

            BoundingRectangle = new RotatedRectangle(new Rectangle((int)Position.X, (int)Position.Y, Width(), Height()), Rotation);
        }

        //###################################################################################################
        // Bit of a hack to reset origin points
        //###################################################################################################
        public virtual void centreOrigin()
        {
            // Integer halves: a 31-pixel-wide sprite gets an origin of 15. The collision rectangle
            // is then centred on Position.
            Origin.X = Width() / 2;
            Origin.Y = Height() / 2;
            BoundingRectangle.CollisionRectangle = new Rectangle((int)(Position.X - Width() / 2), (int)(Position.Y - Height() / 2), Width(), Height());
        }

        // Simple intersect check - just check the boundaries
        public bool Intersects(Sprite theSprite)
        {
            // Updates the Collision flag on this sprite only. The other sprite's flag is left as
            // it was.
            if (BoundingRectangle.Intersects(theSprite.BoundingRectangle))
            {
                Collision = true;
            }
            else
            {
                Collision = false;
            }

            return Collision;
        }
        // Height and width
        public int Height()
        {
            return pFrameHeight;
        }

        public int Width()
        {
            return pFrameWidth;
        }

        // Rotation functions
        public float GetRotation()
        {
            return Rotation;
        }

        public void AddRotation(float amount)
        {
            Rotation += amount;
            _UpdateRotations();
        }
        
        public void SetRotation(float myRot)
        {
            Rotation = myRot;
            _UpdateRotations();
        }

        protected virtual void _UpdateRotations()
        {
            // Update boundaries
            BoundingRectangle.Rotation = Rotation;
        }

        // Position Functions
        public void SetPosition(Vector2 myPos)
        {
            Position = myPos;
            _UpdatePositions(myPos);
        }
       
        /// <summary>
        /// The collision rectangle is placed at Position minus Origin, which matches where
        /// SpriteBatch draws the top-left corner.
        /// </summary>
        protected virtual void _UpdatePositions(Vector2 myPos)
        {
            // Calculate the rectangle
            BoundingRectangle.SetPosition(myPos - Origin);
        }

        /// <summary>
        /// Draws a sprite to the screen using the spritebatch provided
        /// </summary>
        /// <param name="theSpriteBatch">Spritebatch to draw the sprite to</param>
        public virtual void Draw(SpriteBatch theSpriteBatch)
        {
            if (Active)
            {
                theSpriteBatch.Draw(mTexture, Position, Viewport, Col, Rotation, Origin, Scale, SpriteEffects.None, Depth);
            }
        }

        /// <summary>
        /// Draws a sprite to the screen using the spritebatch provided and allows providing a different position
        /// </summary>
        /// <param name="theSpriteBatch">Spritebatch to draw the sprite to</param>
        /// <param name="thePosition">Position to draw the sprite at</param>
        public virtual void DrawAt(SpriteBatch theSpriteBatch, Vector2 thePosition)
        {
            DrawAt(theSpriteBatch, thePosition, null, 1.0f);
        }

        public virtual void DrawAt(SpriteBatch theSpriteBatch, Vector2 thePosition, Color? theCol, float theScale = 1.0f)
        {
            if (Active)
            {
                // A null colour means the sprite's own Col is used. theScale multiplies the stored
                // Scale rather than replacing it.
                theSpriteBatch.Draw(mTexture, thePosition, Viewport, theCol != null ? (Color)theCol : Col, Rotation, Origin, Scale * theScale, SpriteEffects.None, Depth);
            }
        }

        /// <summary>
        /// Draws a sprite to the screen using the spritebatch provided and stretches the sprite to the entire screen
        /// </summary>
        /// <param name="theSpriteBatch">Spritebatch to draw the sprite to</param>
        public virtual void StretchOver(SpriteBatch theSpriteBatch, Rectangle theRect)
        {
            // Fills theRect with the whole texture, ignoring Viewport, Rotation and Scale.
            theSpriteBatch.Draw(mTexture, theRect, null, Col, 0.0f, new Vector2(0, 0), SpriteEffects.None, Depth);
        }

        /// <summary>
        /// Draws a line between two points
        /// </summary>
        /// <param name="start">Starting point</param>
        /// <param name="end">Ending point</param>
        /// <param name="SpriteBatch">SpriteBatch to draw the line to</param>
        protected void DrawLine(Vector2 start, Vector2 end, SpriteBatch SpriteBatch)
        {
            // Calculate the desired length and its normal
            Vector2 norm = (end - start);
            // One dot is drawn per whole pixel of length. If the ends are under 1 pixel apart,
            // nothing is drawn, so the normalise on a zero vector has no visible effect.
            int num = (int)(norm.Length());
            norm.Normalize();

            for (int i = 0; i < num; i++)
            {
                // Debug lines are drawn at depth 1.0, in front of everything else.
                SpriteBatch.Draw(mDot, start + i * norm, null, mDotCol, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Calls an animation to fade an object in
        /// </summary>
        /// <param name="time">Time to take to fade</param>
        public void FadeIn(float time, Color theCol)
        {
            // Starts black with alpha 1. Update then raises the colour toward theCol and the alpha
            // toward 255. A time of 0 never starts the fade and leaves the sprite almost
            // invisible.
            FadeInTarget = time;
            FadeInCurrent = 0;
            FadeInColor = theCol;
            Col = Color.Lerp(Color.Black, Color.White, 0);
            Col.A = 1; //to avoid trailing borders    
        }

        /// <summary>
        /// Fades out the element providing a colour to fade to
        /// </summary>
        /// <param name="time">Time to take to fade out</param>
        public void FadeOut(float time, Color theCol)
        {
            // Starts white and opaque. Update then moves toward theCol while the alpha falls to 0
            // over the given time.
            FadeOutTarget = time;
            FadeOutCurrent = 0;
            FadeOutColor = theCol;
            Col = Color.Lerp(Color.White, Color.Black, 0);
            Col.A = 255; //to avoid trailing borders    
        }

        /// <summary>
        /// Activate a sprite and move it to specified coords
        /// </summary>
        /// <param name="coords">Position to move the sprite to on spawn</param>
        public void Spawn(Vector2 coords)
        {
            Active = true;
            SetPosition(coords);

            //force restart animation if there was one
            if (IsAnimation)
            {
                // A respawned sprite replays its animation from the first frame.
                pCurrentFrame = 0;
                FrameTime = pFrameTime[0];
            }
        }

        /// <summary>
        /// Steps the animation any animation that was defined
        /// </summary>        
        /// <param name="elapsedTime">Elapsed seconds since last update</param>
        public virtual void Update(float elapsedTime)
        {
            // When both fades are running, the fade-out runs second and decides the final colour.
            if (Active)
            {
                //FadeIn animation
                if (FadeInCurrent < FadeInTarget)
                {
                    // Step fadeIn and modify the colour
                    FadeInCurrent = MathHelper.Clamp(FadeInCurrent + elapsedTime, 0, FadeInTarget);

                    // Worked example: with a 2-second fade, after 0.5 s the ratio is 0.25 and the
                    // alpha is 63.
                    Col = Color.Lerp(Color.Black, FadeInColor, FadeInCurrent / FadeInTarget);
                    Col.A = (Byte)(255 * (FadeInCurrent / FadeInTarget));
                }

                //FadeOut animation
                if (FadeOutCurrent < FadeOutTarget)
                {
                    // Step fadeOut and modify the colour
                    FadeOutCurrent = MathHelper.Clamp(FadeOutCurrent + elapsedTime, 0, FadeOutTarget);

                    Col = Color.Lerp(Color.White, FadeOutColor, FadeOutCurrent / FadeOutTarget);
                    Col.A = (Byte)(255 - 255 * (FadeOutCurrent / FadeOutTarget));
                }          

                // For animations check if we need to swap frames
                if (IsAnimation)
                {
                    // Decrement time left
                    FrameTime -= elapsedTime;

                    // If the time left is zero, move to next frame                    
                    if (FrameTime <= 0.0f)
                    {                        
                        // Next frame and boundaries check
                        pCurrentFrame++;
                        // After the last frame, playback wraps to frame 0. When not recycling, the
                        // sprite is made inactive but Viewport is still reset to the first frame.
                        if (pCurrentFrame >= pFrameViewport.Count)
                        {
                            pCurrentFrame = 0;
                            if (!pRecycle)                // Should we go back to the start?
                            {
                                Active = false;     // All done if we don't
                            }
                        }

                        // Set the new rectangle, and reset the frame timer
                        Viewport = pFrameViewport[pCurrentFrame];
                        // Time is added rather than assigned, so any overshoot carries into the
                        // next frame. At most one frame advances per update, even when elapsedTime
                        // covers several frames.
                        FrameTime += pFrameTime[pCurrentFrame];
                    }
                }
            }
        }
    }
}
