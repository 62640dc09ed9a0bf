/*
 * Asset of level-building settings: camera and wall offsets, the height range, wall and front
 * prefabs, per-range section settings, and groups of section layout text files.
 */
using System;
using UnityEngine;

public class Sections : ScriptableObject {
    public float cameraOffsetZ;
    public int fallGameOver;
    public int maxHeight;
    public int minHeight;
    public float wallScale;
    public float wallOffsetZ;
    public GameObject[] walls;
    public Fronts fronts;
    public SectionSettings[] sectionSettings;
    public SectionsGroup[] AllSections;

    /// <summary>
    /// Serializable lets Unity save these nested classes inside the asset and edit them in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class Fronts {
        public GameObject[] prefabs;
        public int percent;
    }

    [Serializable]
    public class SectionSettings {
        public int from;
        public int to;
        public int levelHeight;
        public int[] sectionsArray;
        public int[] percentsArray;
        public int bulletRow;
    }

    [Serializable]
    public class SectionsGroup {
        public TextAsset[] sectionsType;
    }
}
