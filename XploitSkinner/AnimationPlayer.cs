using System;
using Microsoft.Xna.Framework;

namespace XploitSkinner
{
    /// <summary>
    /// Plays one AnimationClip of a SkinningData and gives the bone matrices that skin its mesh.
    /// </summary>
    public class AnimationPlayer
    {
        private readonly SkinningData skinningData;
        private AnimationClip currentClip;
        private TimeSpan currentTime;
        private readonly Matrix[] boneTransforms, worldTransforms, skinTransforms;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[boneTransforms.Length];
            skinTransforms = new Matrix[boneTransforms.Length];
        }

        /// <summary>Starts the clip at time zero, from the bind pose.</summary>
        public void StartClip(AnimationClip clip)
        {
            currentClip = clip;
            currentTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Moves the clip to time (added to the current time when relative), wrapping at its
        /// Duration, and poses the skeleton there with rootTransform under the root bone.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (relativeToCurrentTime)
                time += currentTime;
            if (time >= currentClip.Duration)
                time = TimeSpan.FromTicks(time.Ticks % currentClip.Duration.Ticks);
            currentTime = time;

            // Each bone takes its latest keyframe at or before the time; a bone with none keeps
            // its bind pose.
            skinningData.BindPose.CopyTo(boneTransforms);
            foreach (Keyframe keyframe in currentClip.Keyframes)
            {
                if (keyframe.Time > currentTime)
                    break;
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }

            // Parents come before children, so each parent's absolute transform is ready.
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
