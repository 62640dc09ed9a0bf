using UnityEngine;

public class SectionReader : MonoBehaviour
{
    [SerializeField]
    TextAsset section;
    // Start is called before the first frame update
    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    void Start()
    {
        // Logs the whole text of the assigned asset; fails if section is unassigned.
        Debug.Log(section.text);
    }
}
