// Stand-in for the Spine runtime's TrackEntry, Animation and Event: an animation played on a track, named after its animation.
using System;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry next;

        internal TrackEntry(Animation animation, bool loop, float delay) {
            Animation = animation;
            Loop = loop;
            Delay = delay;
            TimeScale = 1f;
        }

        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float Time { get; set; }
        public float TimeScale { get; set; }

        public override string ToString() {
            return Animation.Name;
        }
    }

    /// <summary>
    /// Without skeleton data every animation lasts the same fixed time.
    /// </summary>
    public class Animation
    {
        public const float FixedDuration = 1f;

        public Animation(string name) {
            Name = name;
            Duration = FixedDuration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }

        public override string ToString() {
            return Name;
        }
    }

    public class Event
    {
        public Event(string name, float time) {
            Name = name;
            Time = time;
        }

        public string Name { get; private set; }
        public float Time { get; private set; }

        public override string ToString() {
            return Name;
        }
    }
}
