using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ZennoNor
{
    /// <summary>
    /// Plays frame models in a loop while moving along a keyed path. It becomes invalid after the
    /// last key has run out.
    /// </summary>
    public class AnimationObject : GameObject //An extension of gameobject that has special drawing capabilities
    {
        public Vector3 AnimationPosition;   //When the animation started
        public float KeyTime;   //Time since last key path was updated
        public float FrameTime; //Time since last frame was updated

        public List<frame> frames; //From .xml file
        public List<FixedPoints> path; //From .xml file
        public int current_frame; //Keep track of what frame to display
        public int current_key; //Keeps track of what key position is being used

        /// <summary>
        /// Game time in ms since the start; it keeps counting.
        /// </summary>
        public static float GetTime(GameTime t) //Gets actual time in milliseconds
        {
            return (float)t.TotalGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// T is the time in ms since the current key began. Position moves linearly from
        /// AnimationPosition. Rotation is rebuilt from the key's own orientation, not carried over
        /// from earlier keys.
        /// </summary>
        public void SetAnimationObject(float T) //Sets the current position of the Animation Object
        {
            //Sets the model and transforms based on the current_frame
            model = frames[current_frame].model; 
            transforms = frames[current_frame].transforms;

            //Calculates the possition: old position + the velocity time the delta time of the animation object
            position.X = AnimationPosition.X + T * path[current_key].Velocity.X;
            position.Y = AnimationPosition.Y + T * path[current_key].Velocity.Y;
            position.Z = AnimationPosition.Z + T * path[current_key].Velocity.Z;

            //The rotation and change of rotation
            yawPitchRoll.X = path[current_key].Orientation.X + T * path[current_key].Rotation.X;
            yawPitchRoll.Y = path[current_key].Orientation.Y + T * path[current_key].Rotation.Y;
            yawPitchRoll.Z = path[current_key].Orientation.Z + T * path[current_key].Rotation.Z;
        }

        public AnimationObject()
        {
            AnimationPosition = Vector3.Zero;
            KeyTime = 0;
            FrameTime = 0;
            frames = null;
            path = null;
            valid = false;
            current_frame = 0;
            current_key = 0;
        }

        /// <summary>
        /// Frames and Path must each hold at least one entry, because SetAnimationObject(0) indexes
        /// them right away.
        /// </summary>
        public AnimationObject(Vector3 StartPosition, GameTime StartTime, List<frame> Frames, List<FixedPoints> Path ) //Normal constructor
        {
            AnimationPosition = StartPosition;
            KeyTime = GetTime(StartTime);
            FrameTime = GetTime(StartTime);
            frames = Frames;
            path = Path;
            valid = true;
            current_frame = 0;
            current_key = 0;
            SetAnimationObject(0);
        }

        public virtual void Update(GameTime t) //Updates the Animation Object's position, based on the current time
        {
            float T = GetTime(t);
            if(valid)   //If the object is still relevant
            {
                float DT_Frame = T - FrameTime; //Change in time for the frame
                // A while loop, not an if, so a long frame still steps over several frames. A
                // frame DeltaTime of 0 or less would make this loop forever.
                while(DT_Frame > frames[current_frame].DeltaTime) //While the delta time is greater than the frame's delta time
                {
                    FrameTime = FrameTime + frames[current_frame].DeltaTime; //Update
                    if (current_frame >= frames.Count - 1) //If the animation is finished, go back to the beginning of the animation
                        current_frame = 0;
                    else
                        current_frame++; //Go to the next frame in the animation
                    DT_Frame = T - FrameTime;
                }
                float DT_Key = T - KeyTime; //Change in time for the key path
                // The valid check stops the loop after the last key, so path is not indexed past
                // its end. Each finished key's full displacement is folded into AnimationPosition
                // so that the next key starts where this one ended.
                while (DT_Key > path[current_key].DeltaTime && valid)//While the delta time is greater than the key path's delta time
                {
                    float dt = path[current_key].DeltaTime; //Get the old delta time

                    KeyTime = KeyTime + dt; //Update keytime
                    AnimationPosition.X += dt * path[current_key].Velocity.X; //Update the animation position.
                    AnimationPosition.Y += dt * path[current_key].Velocity.Y;
                    AnimationPosition.Z += dt * path[current_key].Velocity.Z;

                    if (current_key >= path.Count-1) //If the animation is finished, remove the animation object
                        valid = false;
                    else
                        current_key++; //Go to the next position in the animation

                    DT_Key = T - KeyTime; //Update key
                }
            }
            // Checked again because the loop above can clear valid. A finished object keeps its
            // last pose.
            if (valid) //If the animation object is still valid
            {
                float DT_Key = T - KeyTime;
                SetAnimationObject(DT_Key); 
            }
        }    
    }
}
