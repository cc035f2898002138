/*
 * Shows the terms panel until the PlayerPrefs key "Saved" holds a value above 0. AcceptButton sets
 * it to 1, so the panel stays hidden on later starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TermsAndConditionCanvas : MonoBehaviour {
    [SerializeField] private GameObject Mainobj;

    private void Start() {
        if (!PlayerPrefs.HasKey("Saved")) PlayerPrefs.SetInt("Saved", 0);
        if (PlayerPrefs.GetInt("Saved") > 0) Mainobj.SetActive(false);
        else {
            Mainobj.SetActive(true);
        }
    }

    public void AcceptButton() {
        Debug.Log("Terms Accepted.......");
        PlayerPrefs.SetInt("Saved", 1);
    }
}
