/*
 * Holds a player's shield as three sprite indices: shape, imprint and emblem. The defaults are 0,
 * 0 and -1. GetPlayerShield turns the indices into four sprites loaded from Resources folders
 * named by each index.
 */
using UnityEngine;

namespace Rhombus {
    [System.Serializable]
    public class PlayerShield {
        public PlayerShield ( ) {
            Shield = Imprint = 0;
            Emblem = -1;
        }

        public int Shield { get; set; }
        public int Imprint { get; set; }
        public int Emblem { get; set; }

        /// <summary>
        /// Expects at least three entries, in the order shape, imprint, emblem.
        /// </summary>
        public void SetPlayerShield (int[] shield) {
            Shield = shield[0];
            Imprint = shield[1];
            Emblem = shield[2];
        }

        /// <summary>
        /// The shape index is used twice, once for the filled sprite and once for the hollow one.
        /// Resources.Load leaves a slot null when no sprite exists at that path.
        /// </summary>
        public Sprite[] GetPlayerShield ( ) {
            var sprites = new Sprite[4];
            sprites[0] = Resources.Load < Sprite > ("Textures/Shields/Shape/" + Shield);
            sprites[1] = Resources.Load < Sprite > ("Textures/Shields/Shape-Hollow/" + Shield);
            sprites[2] = Resources.Load < Sprite > ("Textures/Shields/Imprint/" + Imprint);
            sprites[3] = Resources.Load < Sprite > ("Textures/Shields/Emblem/" + Emblem);

            return sprites;
        }
    }
}
