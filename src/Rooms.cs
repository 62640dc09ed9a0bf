/*
 * Colours the room's shared materials from colour sets. ColorPreset1 to 5 apply presets 0 to 4 and
 * remember the index, the zero-patrons, finish and tutor sets apply without changing it, and
 * ColorReturnPreset applies the remembered preset again.
 */
using System;
using UnityEngine;

public class Rooms : ScriptableObject {
    public int sceneSetups = 5;
    // The room's materials (walls, fronts, background); each colour set holds one colour per material.
    public Material[] materials;
    public ColorSet[] presets;
    public ColorSet zeroPatrons;
    public ColorSet finish;
    public ColorSet tutor;
    /// <summary>
    /// Starts at 0, so ColorReturnPreset before any preset call applies presets[0].
    /// </summary>
    int current;

    [Serializable]
    public class ColorSet {
        public Color[] colors;
    }

    public void ColorPreset1() { SetPreset(0); }

    public void ColorPreset2() { SetPreset(1); }

    public void ColorPreset3() { SetPreset(2); }

    public void ColorPreset4() { SetPreset(3); }

    public void ColorPreset5() { SetPreset(4); }

    public void ColorZeroPatronsPreset() { Apply(zeroPatrons); }

    public void ColorFinishPreset() { Apply(finish); }

    public void ColorTutorPreset() { Apply(tutor); }

    public void ColorReturnPreset() { Apply(presets[current]); }

    void SetPreset(int i) {
        current = i;
        Apply(presets[i]);
    }

    void Apply(ColorSet set) {
        for (int i = 0; i < materials.Length; i++) {
            // Colours match materials by index; each set needs at least as many colours as there
            // are materials, and any extra colours are ignored.
            materials[i].color = set.colors[i];
        }
    }
}
