// Stand-in for spine-unity's SkeletonRenderer and SkeletonAnimation: a component holding a skeleton and an animation state that advances every frame.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Spine
{
    public class SkeletonRenderer : MonoBehaviour
    {
        // Kept beside the component rather than in a field, so that every copy made by
        // Instantiate gets its own skeleton, as in Unity.
        private static readonly ConditionalWeakTable<SkeletonRenderer, Skeleton> skeletons =
            new ConditionalWeakTable<SkeletonRenderer, Skeleton>();

        public Skeleton skeleton {
            get { return skeletons.GetValue(this, delegate (SkeletonRenderer key) { return new Skeleton(); }); }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        private static readonly ConditionalWeakTable<SkeletonAnimation, AnimationState> states =
            new ConditionalWeakTable<SkeletonAnimation, AnimationState>();

        public float timeScale = 1f;

        public AnimationState state {
            get { return states.GetValue(this, delegate (SkeletonAnimation key) { return new AnimationState(); }); }
        }

        public virtual void Update() {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}

namespace Spine.Unity
{
    // Bus imports this namespace; the components themselves live in Spine.
    internal static class NamespacePlaceholder
    {
    }
}
