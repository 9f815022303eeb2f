/*
 * Drives the start menu. crearCodi builds a six-letter code, shows it, posts it to a server
 * through the Upload coroutine and saves it in PlayerPrefs under "codi". comencarPartida proceeds
 * only once a code exists and turns on the fade overlay. Update then raises the overlay's alpha
 * each frame and loads scene 1 once it is opaque. Start resets the overlay to transparent black
 * and slows game time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;
using UnityEngine.Networking;

public class menu : MonoBehaviour
  {
    public Text codiPartida;
    private string codi="";
    public GameObject fade;
    public float fadeSpeed;
    private bool inici;


    IEnumerator Upload(string str)
    {
        WWWForm form = new WWWForm();
        form.AddField("codi", str);

        using (UnityWebRequest www = UnityWebRequest.Post("http://game.example/play/newGame.php", form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Success!");
                string responseText = www.downloadHandler.text;
                Debug.Log("Received: " + responseText);
            }
        }
    }

    private void escriuCodi(string codi)
    {



        codiPartida.text=codi;
    }
    
    public void crearCodi()
    {
        char[] cadenaAleatoria = new char[6];
        
        for (int i = 0; i < 6; i++)
        {
            // The integer Random.Range excludes its upper bound, so each char is 65 to 90, the
            // ASCII uppercase letters A to Z.
            cadenaAleatoria[i] = (char)Random.Range(65, 91);
        }

        string codi = new string(cadenaAleatoria);
        Debug.Log("Codi generat: "+codi);
        escriuCodi(codi);
        this.codi=codi;
        // The upload runs alongside the next lines and its result is only logged, so the code is
        // shown and stored whether or not the post succeeds.
        StartCoroutine(Upload(codi));
        PlayerPrefs.SetString("codi", codi);
        


    }

    public void comencarPartida(){
        // codi starts empty and is set only by crearCodi, so the fade cannot begin before a code
        // has been made.
        if (codi!="")
        {
            fade.SetActive(true);
            inici=true;
            Debug.Log("Loading...");
        }    
    }

    void startGame(){
        SceneManager.LoadScene(1);
    }
    void Start()
    {
        //Configurar l'efecte fade
        Color c=Color.black;
        c.a=0;
        fade.GetComponent<Image>().color=c;
        inici=false;
        fade.SetActive(false);
        // The scale shrinks Time.deltaTime, so the fade in Update grows alpha by 0.3 times
        // fadeSpeed per real second; Time.timeScale is global and stays in effect after the scene
        // loads.
        Time.timeScale=0.3f;
    }

    // Update is called once per frame
    void Update()
    {
        if(inici){
            if (fade.GetComponent<Image>().color.a<1)              //Efecte fade
            {
                Color c=fade.GetComponent<Image>().color;   

                c.a+=Time.deltaTime * fadeSpeed ;
                fade.GetComponent<Image>().color=c;
                // Returning here means the scene loads on the first frame that finds alpha at 1 or
                // more.
                return;
            }
            startGame();
        }

    }

  }
