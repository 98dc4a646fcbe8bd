// Stand-in for the XNA skinned-model sample library: plays a clip of a SkinningData, looping, and
// gives the matrices that a skinned effect takes.
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class AnimationPlayer
    {
        readonly SkinningData skinning;
        readonly Matrix[] boneTransforms;
        readonly Matrix[] worldTransforms;
        readonly Matrix[] skinTransforms;
        AnimationClip clip;
        TimeSpan time;
        int nextKeyframe;

        public AnimationPlayer(SkinningData skinningData)
        {
            if (skinningData == null) throw new ArgumentNullException("skinningData");
            skinning = skinningData;
            int bones = skinningData.BindPose.Count;
            boneTransforms = new Matrix[bones];
            worldTransforms = new Matrix[bones];
            skinTransforms = new Matrix[bones];
        }

        /// <summary>Plays the clip from its start.</summary>
        public void StartClip(AnimationClip clip)
        {
            if (clip == null) throw new ArgumentNullException("clip");
            this.clip = clip;
            Rewind();
        }

        void Rewind()
        {
            time = TimeSpan.Zero;
            nextKeyframe = 0;
            skinning.BindPose.CopyTo(boneTransforms, 0);
        }

        /// <summary>
        /// Moves to the given time (or by it, when relativeToCurrentTime), wrapping at the clip's end,
        /// and works out every bone's world and skin transform under rootTransform.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (clip == null) throw new InvalidOperationException("StartClip has not been called.");
            if (relativeToCurrentTime) time += this.time;
            if (clip.Duration > TimeSpan.Zero)
                while (time >= clip.Duration) time -= clip.Duration;
            if (time < TimeSpan.Zero) throw new ArgumentOutOfRangeException("time");

            if (time < this.time) Rewind();
            this.time = time;
            while (nextKeyframe < clip.Keyframes.Count && clip.Keyframes[nextKeyframe].Time <= time)
            {
                Keyframe key = clip.Keyframes[nextKeyframe++];
                boneTransforms[key.Bone] = key.Transform;
            }

            for (int bone = 0; bone < worldTransforms.Length; bone++)
            {
                int parent = skinning.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinning.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        /// <summary>Each bone's inverse bind pose times its world transform, from the last Update.</summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
