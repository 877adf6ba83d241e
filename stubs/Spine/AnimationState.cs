// Stand-in for the Spine runtime's AnimationState: tracks of queued animations of a fixed length, with start, end, complete and event callbacks.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;
        public event EventDelegate Event;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private float timeScale = 1f;

        public float TimeScale {
            get { return timeScale; }
            set { timeScale = value; }
        }

        public TrackEntry GetCurrent(int trackIndex) {
            if (trackIndex < 0 || trackIndex >= tracks.Count) {
                return null;
            }
            return tracks[trackIndex];
        }

        /// <summary>
        /// Replaces what the track plays: the current entry ends, anything queued is dropped and
        /// the new entry starts at once.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
            TrackEntry entry = new TrackEntry(new Animation(animationName), loop, 0f);
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null) {
                current.next = null;
            }
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues an animation after the last one on the track. A delay of 0 or less means
        /// "when the previous one ends" (plus the delay); with an empty track it starts at once.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
            TrackEntry last = GetCurrent(trackIndex);
            while (last != null && last.next != null) {
                last = last.next;
            }
            if (delay <= 0f) {
                delay = last != null ? delay + last.Animation.Duration : 0f;
            }
            TrackEntry entry = new TrackEntry(new Animation(animationName), loop, delay);
            if (last == null) {
                SetCurrent(trackIndex, entry);
            }
            else {
                last.next = entry;
            }
            return entry;
        }

        public void ClearTrack(int trackIndex) {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) {
                return;
            }
            if (End != null) {
                End(this, trackIndex);
            }
            if (GetCurrent(trackIndex) == current) {
                tracks[trackIndex] = null;
            }
        }

        /// <summary>
        /// Advances every track by delta seconds: Complete at the end of each pass, then the
        /// queued entry takes over, or a finished one-shot clears its track.
        /// </summary>
        public void Update(float delta) {
            delta *= timeScale;
            for (int i = 0; i < tracks.Count; i++) {
                TrackEntry current = tracks[i];
                if (current == null) {
                    continue;
                }
                float duration = current.Animation.Duration;
                float lastTime = current.Time;
                float time = lastTime + delta * current.TimeScale;
                current.Time = time;

                bool completed = current.Loop
                    ? duration > 0f && (int)(time / duration) > (int)(lastTime / duration)
                    : lastTime < duration && time >= duration;
                if (completed && Complete != null) {
                    Complete(this, i, duration > 0f ? (int)(time / duration) : 1);
                }
                if (tracks[i] != current) {
                    continue;
                }

                TrackEntry next = current.next;
                if (next != null) {
                    if (time >= next.Delay) {
                        next.Time = time - next.Delay;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.Loop && time >= duration) {
                    ClearTrack(i);
                }
            }
        }

        private void SetCurrent(int trackIndex, TrackEntry entry) {
            while (tracks.Count <= trackIndex) {
                tracks.Add(null);
            }
            TrackEntry current = tracks[trackIndex];
            if (current != null && End != null) {
                End(this, trackIndex);
            }
            tracks[trackIndex] = entry;
            if (Start != null) {
                Start(this, trackIndex);
            }
        }
    }
}
