using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XploitSkinner
{
    /// <summary>
    /// What a skinned model carries in its Tag: its clips by name and its skeleton. Bone indices
    /// run parents first, and SkeletonHierarchy holds each bone's parent index, -1 for the root.
    /// </summary>
    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }

        /// <summary>Each bone's rest transform, relative to its parent.</summary>
        public List<Matrix> BindPose { get; private set; }

        /// <summary>The inverse of each bone's absolute rest transform.</summary>
        public List<Matrix> InverseBindPose { get; private set; }

        public List<int> SkeletonHierarchy { get; private set; }

        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
                            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }
    }

    public class AnimationClip
    {
        public TimeSpan Duration { get; private set; }

        /// <summary>In time order.</summary>
        public List<Keyframe> Keyframes { get; private set; }

        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }
    }

    public class Keyframe
    {
        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }

        /// <summary>The bone's transform relative to its parent at Time.</summary>
        public Matrix Transform { get; private set; }

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}
