using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// One section layout: "group N", "height H", "star x y", "bullet x y" and object rows
// "name kind x y z rx ry rz f4 f5 f6" (positions from the bottom of the wall it stands on).
public class Section {
    public int sectionIndex;
    public float sectionHeight;
    public int posY;
    public Vector2 starPos;
    public List<Vector3> bulletPos = new List<Vector3>();
    public Vector3 curBulletPos;
    public List<object[]> sectionObjects = new List<object[]>();
    public List<ObjectController> activeObjects = new List<ObjectController>();

    public Section(TextAsset layout) {
        foreach (string line in layout.text.Split('\n')) {
            string[] w = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (w.Length < 2 || w[0].StartsWith("#")) {
                continue;
            }
            if (w[0] == "group") {
                sectionIndex = int.Parse(w[1]);
            } else if (w[0] == "height") {
                sectionHeight = F(w[1]);
            } else if (w[0] == "star") {
                starPos = new Vector2(F(w[1]), F(w[2]));
            } else if (w[0] == "bullet") {
                bulletPos.Add(new Vector3(F(w[1]), F(w[2]), 0));
            } else {
                sectionObjects.Add(new object[] { w[0], int.Parse(w[1]), new Vector3(F(w[2]), F(w[3]), F(w[4])),
                    new Vector3(F(w[5]), F(w[6]), F(w[7])), F(w[8]), F(w[9]), F(w[10]) });
            }
        }
    }

    static float F(string s) {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public void DisactivateSection() {
        for (int i = 0; i < activeObjects.Count; i++) {
            activeObjects[i].busy = false;
            activeObjects[i].gameObject.SetActive(false);
        }
        activeObjects.Clear();
    }
}
