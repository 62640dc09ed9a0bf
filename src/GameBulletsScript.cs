using UnityEngine;
using UnityEngine.UI;

// The bullets left, shown above the gun when few are left.
public class GameBulletsScript : MonoBehaviour {
    [SerializeField] GameObject node;
    [SerializeField] Text countText;
    [SerializeField] int showBelow = 4;

    public void BulletsCountChanged(int count) {
        node.SetActive(count < showBelow);
        countText.text = count.ToString();
    }
}
