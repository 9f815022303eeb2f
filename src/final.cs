/*
 * Shows the end screen: reads the winner's name and index that Manager stored in PlayerPrefs,
 * shows the name, and places a still copy of that player's tank at a fixed pose with its movement
 * and sound turned off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class final : MonoBehaviour {
    public Text endText;
    public GameObject[] tanks;

    public void returnMenu() {
        Debug.Log("returning to menu");
        SceneManager.LoadScene(0); //poso 0 perqe es l'escena del menu!!
    }

    void Start() {
        string winner = PlayerPrefs.GetString("winner");
        int winnerNum = PlayerPrefs.GetInt("winnerNum");

        endText.text = winner+" IS THE CUBE CONQUEROR";
        // winnerNum is the 0-based player index, so tanks must be ordered by player.
        GameObject a = Instantiate(tanks[winnerNum]);
        a.GetComponent<tropa>().enabled = false;
        a.transform.position = new Vector3(88.49f, 1.2f, 28.33f);//posicio dels tanks del menú
        a.transform.localRotation = Quaternion.Euler(12.123739f, 240.3596f, 0.7409635f);
        a.transform.localScale = new Vector3(0.13f, 0.13f, 0.13f);
        a.GetComponent<AudioSource>().enabled = false;
        GameObject.Find("textTropa").SetActive(false);
    }

    void Update() {
        
    }
}
