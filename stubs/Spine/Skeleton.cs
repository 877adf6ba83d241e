// Stand-in for the Spine runtime's Skeleton and Skin: the skin in use and the flip flags.
using System;

namespace Spine
{
    public class Skin
    {
        public Skin(string name) {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString() {
            return Name;
        }
    }

    public class Skeleton
    {
        public Skin Skin { get; set; }
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }

        /// <summary>
        /// There is no skeleton data to look the skin up in, so any name gives a skin of that name;
        /// null takes the skin off.
        /// </summary>
        public void SetSkin(string skinName) {
            Skin = skinName == null ? null : new Skin(skinName);
        }

        public void SetSkin(Skin newSkin) {
            Skin = newSkin;
        }
    }
}
