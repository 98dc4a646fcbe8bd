// Stand-in for the XNA skinned-model sample's content processor: reads the skeleton and the
// animation clips of a skinned asset into a SkinningData Tag, and gives the meshes the skinned
// effect (built by the effect compiler stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using SkinnedModel;

namespace SkinnedModelPipeline
{
    [ContentProcessor(DisplayName = "SkinnedModelProcessor")]
    public class SkinnedModelProcessor : ModelProcessor
    {
        /// <summary>The skinned effect's source, relative to the asset.</summary>
        public string SkinnedEffect { get; set; } = "../Effects/SkinnedModel.fx";

        string sourceFolder;

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            sourceFolder = Path.GetDirectoryName(input.Identity.SourceFilename);
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            if (skeleton == null) throw new InvalidContentException("The asset has no skeleton.", input.Identity);

            // No limit on the bone count is checked here, unlike the XNA sample processor, which
            // throws when the skeleton has more bones than SkinnedEffect.MaxBones.
            IList<BoneContent> bones = MeshHelper.FlattenSkeleton(skeleton);
            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> hierarchy = new List<int>();
            Dictionary<string, int> boneIndex = new Dictionary<string, int>();
            foreach (BoneContent bone in bones)
            {
                boneIndex[bone.Name] = bindPose.Count;
                bindPose.Add(bone.Transform);
                inverseBindPose.Add(Matrix.Invert(bone.AbsoluteTransform));
                hierarchy.Add(bones.IndexOf(bone.Parent as BoneContent));
            }

            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            foreach (AnimationContentDictionary animations in new[] { input.Animations, skeleton.Animations })
                foreach (KeyValuePair<string, AnimationContent> animation in animations)
                    clips[animation.Key] = ReadClip(animation.Value, boneIndex);
            if (clips.Count == 0) throw new InvalidContentException("The asset has no animation.", input.Identity);

            ModelContent model = base.Process(input, context);
            model.Tag = new SkinningData(clips, bindPose, inverseBindPose, hierarchy);
            return model;
        }

        static AnimationClip ReadClip(AnimationContent animation, Dictionary<string, int> boneIndex)
        {
            List<Keyframe> keyframes = new List<Keyframe>();
            foreach (KeyValuePair<string, AnimationChannel> channel in animation.Channels)
            {
                int bone;
                // A channel for a bone outside the skeleton is silently skipped here, unlike the
                // XNA sample processor, which throws InvalidContentException for it.
                if (!boneIndex.TryGetValue(channel.Key, out bone)) continue;
                foreach (AnimationKeyframe key in channel.Value)
                    keyframes.Add(new Keyframe(bone, key.Time, key.Transform));
            }
            keyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            return new AnimationClip(animation.Duration, keyframes);
        }

        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            EffectMaterialContent skinned = new EffectMaterialContent();
            skinned.CompiledEffect = context.BuildAsset<EffectContent, CompiledEffectContent>(
                new ExternalReference<EffectContent>(Path.GetFullPath(Path.Combine(sourceFolder, SkinnedEffect))), "StubEffectProcessor");
            return base.ConvertMaterial(skinned, context);
        }
    }
}
