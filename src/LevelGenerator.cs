/*
 * Spawns a level's exit and three stars from the prefabs in maps as children of this object, then
 * moves them into place. CreateExit must come before CorrectExit, and CreateStars before
 * CorrectStar, because the later calls use the exitTR and stars fields. CreateExit also sets the
 * shared finish material back to exitColor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour {
    public Maps maps;
    public List<Transform> levelObjects = new List<Transform>();
    public bool giraOnLevel;
    public Material levelFinish;
    public Color finishColor = Color.green;
    [SerializeField] Color exitColor = Color.white;

    Transform exitTR;
    Star[] stars;

    [Serializable]
    public class Maps {
        public Coin coin;
        public Bullet bullet;
        public Star star;
        public Mover mover_2, mover_3, mover_4;
        public Rotator rotator_2, rotator_3, rotator_4;
        public Rotator rotator2_2, rotator2_3, rotator2_4;
        public Jumper jumper;
        public Flipper fliper;
        public Balk balk;
        public GameObject exit;
    }

    public void CreateExit(float y) {
        exitTR = Instantiate(maps.exit, transform).transform;
        levelFinish.color = exitColor;
        CorrectExit(y);
    }

    public void CorrectExit(float y) {
        exitTR.position = new Vector3(0, y, 0);
    }

    public void CreateStars() {
        stars = new Star[3];
        for (int i = 0; i < stars.Length; i++) {
            stars[i] = Instantiate(maps.star, transform);
            // Stars start hidden; CorrectStar places one, marks it busy and shows it.
            stars[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// i must be 0, 1 or 2, the indexes CreateStars allocates.
    /// </summary>
    public void CorrectStar(float x, float y, int i) {
        stars[i].objTR.position = new Vector3(x, y, 0);
        stars[i].busy = true;
        stars[i].gameObject.SetActive(true);
    }
}
