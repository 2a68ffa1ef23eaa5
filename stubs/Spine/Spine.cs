// Stand-in for Spine (spine-csharp 3.6 runtime): plain animation state, skeleton and skins; no skeleton art ships,
// so every animation lasts PlaceholderDuration and the placeholder skeleton makes up slots as they are asked for.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public static float PlaceholderDuration = 0.5f;

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here; Spine throws when the skeleton data has no such
            // animation.
            var entry = new TrackEntry { AnimationName = animationName, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            tracks.TryGetValue(trackIndex, out TrackEntry entry);
            return entry;
        }

        /// <summary>
        /// Poses nothing: true just when a track was ever set, where Spine applies the tracks to
        /// the skeleton.
        /// </summary>
        public bool Apply(Skeleton skeleton)
        {
            return tracks.Count > 0;
        }

        internal void Update(float dt)
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                TrackEntry entry = pair.Value;
                float before = entry.TrackTime;
                entry.TrackTime += dt;
                int ends = entry.Loop
                    ? (int)(entry.TrackTime / PlaceholderDuration) - (int)(before / PlaceholderDuration)
                    : (before < PlaceholderDuration && entry.TrackTime >= PlaceholderDuration ? 1 : 0);
                // A handler may replace the track; the replaced entry fires no more.
                for (int i = 0; i < ends && GetCurrent(pair.Key) == entry; i++)
                {
                    entry.RaiseComplete();
                }
            }
        }
    }

    public class TrackEntry
    {
        public string AnimationName { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal void RaiseComplete()
        {
            Complete?.Invoke(this);
        }
    }

    public class Skeleton
    {
        public Skin Skin { get; set; }
        public SkeletonData Data => SkeletonData.Placeholder;

        /// <summary>
        /// Empty here; Spine resets every slot to its setup pose.
        /// </summary>
        public void SetSlotsToSetupPose()
        {
        }

        public int FindSlotIndex(string slotName)
        {
            return Data.FindSlotIndex(slotName);
        }
    }

    public class SkeletonData
    {
        internal static readonly SkeletonData Placeholder = new SkeletonData();

        readonly Dictionary<string, int> slots = new Dictionary<string, int>();
        readonly Skin template = new Skin("template") { fillsBlanks = true };
        readonly Skin defaultSkin = new Skin("default") { fillsBlanks = true };

        public int FindSlotIndex(string slotName)
        {
            if (!slots.TryGetValue(slotName, out int index))
            {
                // Spine returns -1 for an unknown slot.
                slots[slotName] = index = slots.Count;
            }
            return index;
        }

        public Skin FindSkin(string skinName)
        {
            return skinName == "template" ? template : skinName == "default" ? defaultSkin : null;
        }
    }

    public class Skin
    {
        internal bool fillsBlanks;

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Dictionary<(int slotIndex, string name), Attachment> Attachments { get; } =
            new Dictionary<(int slotIndex, string name), Attachment>();

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            Attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            // Spine gives null for a missing attachment; the template and default skins here make
            // one up.
            if (!Attachments.TryGetValue((slotIndex, name), out Attachment attachment) && fillsBlanks)
            {
                AddAttachment(slotIndex, name, attachment = new Attachment(name));
            }
            return attachment;
        }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
