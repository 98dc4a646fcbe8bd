// Stand-in for the XNA skinned-model sample library: the animation data that a skinned model's
// content processor stores in Model.Tag, read back by the content manager's reflective reader.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>One bone's local transform from a point in time on.</summary>
    public class Keyframe
    {
        [ContentSerializer] public int Bone { get; private set; }
        [ContentSerializer] public TimeSpan Time { get; private set; }
        [ContentSerializer] public Matrix Transform { get; private set; }

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        private Keyframe() { }
    }

    /// <summary>A named animation: keyframes of all bones, sorted by time.</summary>
    public class AnimationClip
    {
        [ContentSerializer] public TimeSpan Duration { get; private set; }
        [ContentSerializer] public List<Keyframe> Keyframes { get; private set; }

        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        private AnimationClip() { }
    }

    /// <summary>The skeleton (bind pose, its inverse, each bone's parent) and the clips.</summary>
    public class SkinningData
    {
        [ContentSerializer] public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        [ContentSerializer] public List<Matrix> BindPose { get; private set; }
        [ContentSerializer] public List<Matrix> InverseBindPose { get; private set; }
        [ContentSerializer] public List<int> SkeletonHierarchy { get; private set; }

        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        private SkinningData() { }
    }
}
