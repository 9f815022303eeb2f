/*
 * Runs a match of up to four players over ten bases found by the names "Base1" to "Base10", driven
 * by a server that supplies the player count, the player codes and names, and each player's
 * commands. Start reads the match code, Inici starts GetNumPlayers, and that chains
 * GetCodePlayers; the match begins only after both succeed. Update then repeats a cycle: count
 * down to refresh, check win and loss once, send one movement request per living player, then wait
 * before counting again. Each reply goes through traduirMoviment, which parses and validates it
 * before desplegarTropa spawns a unit; a win stores the winner and fades to scene 2.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour {
    public int numJugadors = 2;
    public int nInicial = 10;
    private string codi;
    private string[] codiJ;
    private string[] nomJ;
    private bool started;
    private string[] url = new string[4];
    /// <summary>
    /// Raw last server reply per player, indexed from 0; the size of 4 caps the match at four
    /// players.
    /// </summary>
    private string[] movJ = new string[4];
    /// <summary>
    /// Trailing part of the last command taken per player, used to drop a reply that repeats the
    /// previous one.
    /// </summary>
    private string[] lastM = new string[4];
    private bool checkWin;
    private bool executant;
    /// <summary>
    /// Time inside the current cycle; Update resets it one frame after reiniciar is set, so the
    /// rest of that frame still sees the old value.
    /// </summary>
    private float t;
    /// <summary>
    /// Never reset, so once it passes 5 seconds stats runs on every frame.
    /// </summary>
    private float t_r; //aquest no es reinicia per refresc
    public float refresh;
    /// <summary>
    /// Deferred reset: Update clears t at the start of the next frame and then clears this flag.
    /// </summary>
    private bool reiniciar;
    public UnityEngine.UI.Text countDown;
    public UnityEngine.UI.Text countDown2;
    public GameObject fade;
    public float fadeSpeed;
    private bool final = false;
    /// <summary>
    /// Entry i is true once player i+1 has no troops left in any base; such players are no longer
    /// polled.
    /// </summary>
    private bool[] deadList;

    public AudioClip audioMort;
    public AudioClip tictac;

    public Text[] nomsText;
    public Text[] perceText;
    public Text[] tropesText;
    public GameObject[] crowns;

    public GameObject[] hud;
    public GameObject barraNoti;
    /// <summary>
    /// Starting anchored position of the notification bar, restored at the start of each cycle
    /// before the bar slides up again.
    /// </summary>
    private Vector3 backup;

    /// <summary>
    /// One array per player colour, for players 1 to 4; the index is the unit kind: 0 for 'c', 1
    /// for 't', 2 for 'h'.
    /// </summary>
    public GameObject[] prefabsVermell = new GameObject[4];
    public GameObject[] prefabsBlau = new GameObject[4];
    public GameObject[] prefabsVerd = new GameObject[4];
    public GameObject[] prefabsGroc = new GameObject[4];

    public void soExplosio() {
        AudioSource.PlayClipAtPoint(audioMort, gameObject.transform.position);
    }
    private void soTempo() {
        AudioSource.PlayClipAtPoint(tictac, gameObject.transform.position);
    }
    /// <summary>
    /// Posts the match code p and player code j, stores the reply at movJ[i] and parses it at once.
    /// A failed request is only logged, so that player makes no move this cycle.
    /// </summary>
    IEnumerator GetMovement(string p, string j, int i) {
        WWWForm form = new WWWForm();
        form.AddField("codiJ", j);
        form.AddField("codiP", p);

        using (UnityWebRequest www = UnityWebRequest.Post("http://game-server.example/play/getMovement.php", form)) {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
                Debug.Log(www.error);
            else {
                string result = www.downloadHandler.text;
                Debug.Log("Moviment: " + result);
                movJ[i] = result;
                traduirMoviment(i);
            }
        }
    }
    IEnumerator GetNumPlayers() {
        Debug.Log("Llegint número de jugadors...");
        WWWForm form = new WWWForm();
        form.AddField("codi", codi);

        using (UnityWebRequest www = UnityWebRequest.Post("http://game-server.example/play/numJugadors.php", form)) {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
                Debug.Log(www.error);
            else {
                string result = www.downloadHandler.text;
                // Only the first character is read, as a single digit; a reply of "3" gives three
                // players, and the per-player arrays are sized from it.
                numJugadors = result[0] - '0';//convert char to int
                Debug.Log("Num jugadors = " + numJugadors.ToString());
                Debug.Log("CODI: " + codi);
                codiJ = new string[numJugadors];
                nomJ = new string[numJugadors];
                deadList = new bool[numJugadors];

                // Every base receives the player count before the HUD and stats are drawn; this
                // assumes exactly ten bases exist.
                for(int i = 1; i <= 10; i++) {
                    GameObject.Find("Base" + i.ToString()).GetComponent<Base>().baseInicial(numJugadors);
                }
                for (int i = 0; i < numJugadors; i++) {
                    hud[i].SetActive(true);
                }

                this.stats();

                // Names are requested only now because GetCodePlayers writes into codiJ and nomJ,
                // which were allocated just above.
                StartCoroutine(GetCodePlayers());
            }
        }
    }
    IEnumerator GetCodePlayers() {
        Debug.Log("Llegint noms...");
        WWWForm form = new WWWForm();
        form.AddField("codi", codi);

        using (UnityWebRequest www = UnityWebRequest.Post("http://game-server.example/play/codePlayers.php", form)) {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
                Debug.Log(www.error);
            else {
                string result = www.downloadHandler.text;
                Debug.Log("Jugadors: " + result);
                // The reply holds code and name pairs in player order separated by semicolons, so
                // "c1;N1;c2;N2" gives codiJ {"c1","c2"} and nomJ {"N1","N2"}.
                string[] s = result.Split(';');

                int j = 0;
                for (int i = 0; i < numJugadors * 2; i++) {
                    if (i % 2 == 0)
                        codiJ[j]=s[i];
                    else {
                        nomJ[j] = s[i];
                        j++;
                    }
                }

                for (int i = 0; i < nomJ.Length; i++) {
                    nomsText[i].text = nomJ[i];
                    Debug.Log("Jugador amb id: " + codiJ[i] + " amb nom: " + nomJ[i]);
                }
                Debug.Log("STARTEEEED!!!!");
                // This flag gates the whole timed cycle in Update.
                started = true;
                soTempo();
            }
        }
    }
    
    /// <summary>
    /// GetNumPlayers runs on its own, so deadList here is sized from the inspector value of
    /// numJugadors and is then replaced when the player count arrives.
    /// </summary>
    IEnumerator Inici() {

        Debug.Log("Iniciant...");
        StartCoroutine(GetNumPlayers());
        t = 0;
        t_r = 0;
        Time.timeScale = 1;
        deadList = new bool[numJugadors];
        for (int i = 0; i < numJugadors; i++) {
            deadList[i] = false;
        }
        yield return null;
    }
    /// <summary>
    /// A command has the form origin-destination-size followed by a trailing part; each base number
    /// has one or two digits, the size has one to three digits, and a size of "-" alone means all
    /// troops but one. For example, "10-4-60-k": mov[1] is not '-', so baseO=10 and p=3; mov[4] is
    /// '-', so baseD=4 and p=5; mov[7] is '-', so tamany=60 and p=8; m="k".
    /// </summary>
    private void traduirMoviment(int i/*codi del jugador del que es vol traduir el moviment*/) {
        string mov = movJ[i];
        Debug.Log(mov);
        // An empty reply or one starting with '-' means no command, and nothing happens.
        if (mov.Length > 0 && mov[0] != '-') {
            Debug.Log("Traduint moviment del jugador " + i.ToString() +" -> "+ movJ[i] );
            if (mov.Length > 0)
            {
                // From here on i is the 1-based player number used by Base.retJugador and
                // desplegarTropa; lastM still uses i-1.
                i += 1;
                int baseO = 0;
                int baseD = 0;
                int tamany = 0;
                int p = 0;
                char tipusT = 'a';
                if (mov[p + 1] == '-') {
                    baseO = mov[p] - '0';
                    p += 2;
                }
                else {
                    baseO = (mov[p] - '0') * 10 + (mov[p + 1] - '0');
                    p += 3;
                }
                if (mov[p + 1] == '-') {
                    baseD = mov[p] - '0';
                    p += 2;
                }
                else {
                    baseD = (mov[p] - '0') * 10 + (mov[p + 1] - '0');
                    p += 3;
                }
                if (mov[p] == '-') {
                    // A bare '-' sends the whole garrison of the origin base except one troop.
                    tamany = GameObject.Find("Base" + baseO.ToString()).GetComponent<Base>().retTropes() - 1;
                    Debug.Log((GameObject.Find("Base" + baseO.ToString()).GetComponent<Base>().retTropes() - 1).ToString());
                    p += 1;
                }
                else if (mov[p + 1] == '-') {
                    tamany = mov[p] - '0';
                    p += 2;
                }
                else if (mov[p + 2] == '-') {
                    tamany = (mov[p] - '0') * 10 + (mov[p + 1] - '0');
                    p += 3;
                }
                else {
                    tamany = (mov[p] - '0') * 100 + (mov[p + 1] - '0') * 10 + (mov[p + 2] - '0');
                    p += 4;
                }
                string m = "";
                for (; p < mov.Length; p++) {
                    m += mov[p].ToString();
                }
                Debug.Log("Solcitades " + tamany.ToString() + " de " + baseO.ToString() + " a " + baseD.ToString() + " per part de " + i.ToString());
                // lastM is updated before the checks below, so a command rejected once is also
                // skipped when the server repeats it.
                if (lastM[i-1] == m) {
                    Debug.Log("El jugador " + i.ToString() + " no ha fet cap moviment");
                    return;
                }
                else {
                    lastM[i - 1] = m;
                }
                // The origin base must belong to the player sending the command.
                if (i != GameObject.Find("Base" + baseO.ToString()).GetComponent<Base>().retJugador()) {
                    Debug.Log("Error: La base d'origen de la comanda del jugador " + i.ToString() + " no és seva!");
                    return;
                }
                if (baseO == baseD) {
                    Debug.Log("Error: La base d'origen de la comanda del jugador " + i.ToString() + " és la mateixa que la de desti!");
                    return;
                }
                // A request larger than the garrison is cut down to the garrison rather than
                // refused.
                if (tamany > GameObject.Find("Base" + baseO.ToString()).GetComponent<Base>().retTropes()) {
                    Debug.Log("Error: La base d'origen de la comanda del jugador " + i.ToString() + " no té suficients tropes!");
                    tamany = GameObject.Find("Base" + baseO.ToString()).GetComponent<Base>().retTropes();
                }
                // Adjacency is checked only for sizes under 100, because larger groups become 'h'
                // units that may target any base. For example, base 1 can reach only 2, 6 or 7,
                // and any other destination ends the method.
                if (tamany < 100) {//només cal comprovar baseO 1->2,6,7; ...quan es tracta de un desplegament respectiu d'unitats aèries
                    switch (baseO) {
                        case 1:
                            if (baseD == 2 || baseD == 6 || baseD == 7) {

                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 2:
                            if (baseD == 1 || baseD == 3 || baseD == 5 || baseD == 6) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 3:
                            if (baseD == 2 || baseD == 4 || baseD == 5) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 4:
                            if (baseD == 3 || baseD == 5 || baseD == 10) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 5:
                            if (baseD == 2 || baseD == 3 || baseD == 4 || baseD == 6 || baseD == 9 || baseD == 10) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 6:
                            if (baseD == 1 || baseD == 2 || baseD == 5 || baseD == 7 || baseD == 8 || baseD == 9) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 7:
                            if (baseD == 1 || baseD == 6 || baseD == 8) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 8:
                            if (baseD == 7 || baseD == 6 || baseD == 9) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 9:
                            if (baseD == 8 || baseD == 6 || baseD == 5 || baseD == 10)
                            {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        case 10:
                            if (baseD == 4 || baseD == 5 || baseD == 9) {
                            } else {
                                Debug.Log("Moviment il.legal");
                                return;
                            }
                            break;
                        default:
                            break;
                    }
                }
                // The unit kind follows from the size: 50 or less gives 'c', 51 to 99 gives 't',
                // 100 or more gives 'h'; the 60 from the example above gives 't'.
                if (tamany <= 50) {
                    tipusT = 'c';
                } else if (tamany > 50 && tamany < 100) {
                    tipusT = 't';
                } else if (tamany >= 100) {
                    tipusT = 'h';
                }
                desplegarTropa(i, baseO, baseD, tamany, tipusT);
            }
        }
    }
    public int players() {
        return numJugadors;
    }
    public int inicials() {
        return nInicial;
    }
    /// <summary>
    /// Test hooks with fixed commands; each one only spawns a unit if the base belongs to that
    /// player and holds enough troops.
    /// </summary>
    public void DebugButton() {
        this.desplegarTropa(1, 1, 10, 10, 'h');
    }
    public void DebugButton2() {
        this.desplegarTropa(2, 10, 1, 20, 'h');
    }
    /// <summary>
    /// Repeats the troop and ownership check, then chooses a prefab row by player and a column by
    /// kind, together with the spawn height alt. Any player number other than 1, 2 or 3 gets the
    /// yellow prefabs.
    /// </summary>
    public void desplegarTropa(int jugador, int baseOrigen, int baseDesti, int tamany, char tropa) {
        GameObject bO = GameObject.Find("Base" + baseOrigen.ToString());
        if (bO.GetComponent<Base>().retTropes() >= tamany && bO.GetComponent<Base>().retJugador() == jugador) {
            GameObject prefab;
            float alt = 7;
            int p = 0;
            if (tropa == 'c') {
                p = 0;
                alt = 42;
            } else if (tropa == 't') {
                p = 1;
                alt = 34;
            } else if (tropa == 'h') {
                p = 2;
                alt = 44f;
            }
            if (jugador == 1) {
                prefab = prefabsVermell[p];
            } else if (jugador == 2) {
                prefab = prefabsBlau[p];
            } else if (jugador == 3) {
                prefab = prefabsVerd[p];
            } else {
                prefab = prefabsGroc[p];
            }///en el cas que sigui 4 s'entendrà que es el 4 jugador
            // Troops leave the base as soon as the unit spawns, so the same troops cannot be sent
            // twice.
            bO.GetComponent<Base>().actTropes(-tamany);//resta directament al valor del numero de tropes actual
            Vector3 pO = new Vector3(bO.transform.position.x,alt, bO.transform.position.z);
            Vector3 pD = GameObject.Find("Base" + baseDesti.ToString()).transform.position;
            // The target is moved to the spawn height so that LookAt turns the unit without
            // tilting it.
            pD = new Vector3(pD.x,pO.y,pD.z);
            prefab = Instantiate(prefab);
            prefab.transform.position = pO;//a la posició de bO cal canviar la y a la que es necessiti

            prefab.transform.LookAt(pD);

            Debug.Log("Creant tropa del jugador " + jugador.ToString() + " de " + tamany.ToString() + " tropes i de tipus " + tropa.ToString());
            prefab.GetComponent<tropa>().iniciar(pD, baseDesti, jugador, tamany);
            prefab.GetComponent<tropa>().setTipus(tropa);
            prefab.GetComponent<tropa>().rotText();
        }else{
            Debug.Log("Error: no hi ha suficients tropes a la base " +baseOrigen.ToString()+" o la base no és del jugador "+jugador.ToString());
        }
    }
    /// <summary>
    /// Starts one request per living player; replies may arrive in any order, and each is parsed on
    /// its own.
    /// </summary>
    void GetIMou() {//començar a cridar peticions des de php
        for (int i = 0; i < numJugadors; i++) {
            if (!deadList[i]) {
                StartCoroutine(GetMovement(codi, codiJ[i], i));
            }
        }
    }

    /// <summary>
    /// Stores the winner's name and 0-based index for the end scene, and sets final so that Update
    /// starts the fade.
    /// </summary>
    void win(int i) {
        PlayerPrefs.SetString("winner", nomJ[i]);
        PlayerPrefs.SetInt("winnerNum", i);
        this.final = true;
    }

    /// <summary>
    /// Counts only troops sitting in bases, not units on the move; an owner of 0 means no player. A
    /// player whose count equals the total wins, so counts {0, 37} make index 1 the winner. If
    /// every count is zero, each player matches, and the last one stored is kept.
    /// </summary>
    void checkWinLose() {
        int[] tropes = new int[numJugadors];
        for (int i = 1; i <= 10; i++) { //10 bases
            int x = GameObject.Find("Base" + i.ToString()).GetComponent<Base>().retJugador(); //x es quin jugador sera el que sigui propietari d la base, i de la variable incrementa el numero de tropes sumant el que te aquest jugador
            if (x != 0) {
                tropes[x - 1] += GameObject.Find("Base" + i.ToString()).GetComponent<Base>().retTropes();
            }
        }
        int numTropesTotal = 0;
        for (int i = 0; i < numJugadors; i++) {
            numTropesTotal += tropes[i];
            Debug.Log("El jugador " + i.ToString() + " té " + tropes[i].ToString() + " tropes");
            // A player with no troops gets its HUD hidden and stops being polled in GetIMou.
            if (tropes[i] == 0) {
                hud[i].SetActive(false);
                deadList[i] = true;
            }
            
        }

        Debug.Log("Número de tropes totals: " + numTropesTotal.ToString());
        for (int i = 0; i < numJugadors; i++)
        {
            Debug.Log("tropes[i] == numTropesTotal " + tropes[i].ToString() + " == " + numTropesTotal.ToString());
            if (tropes[i] == numTropesTotal) {
                Debug.Log("player " + i.ToString() + " won");
                win(i);
            }
        }
    }

    /// <summary>
    /// The match code comes from PlayerPrefs under "codi"; the bar position is saved before the bar
    /// is hidden so each cycle can restore it.
    /// </summary>
    void Start() {
        Debug.Log("START");
        started = false;
        Debug.Log("b");
        codi = PlayerPrefs.GetString("codi");

        Debug.Log("c");
        StartCoroutine(Inici());
        Debug.Log("d");
        backup = barraNoti.GetComponent<RectTransform>().anchoredPosition;

        Debug.Log("e");
        barraNoti.SetActive(false);
    }

    /// <summary>
    /// Each owned base adds 10 percent, since there are ten bases, and its troops are added to its
    /// owner; three bases give 30%. Bases with owner 0 are skipped.
    /// </summary>
    public void stats() {
        float[] perce = new float[numJugadors];
        int[] tropes = new int[numJugadors];
        float maxP = 0f;
        for (int i = 0; i < numJugadors; i++) {
            perce[i] = 0;
            tropes[i] = 0;
        }

        for(int i = 1; i <= 10; i++) { //comprovar les bases que són d'un jugador  
            int jugador = GameObject.Find("Base" + i.ToString()).GetComponent<Base>().retJugador();
            if (jugador != 0 || jugador >= numJugadors) {
                tropes[jugador - 1] += GameObject.Find("Base" + i.ToString()).GetComponent<Base>().retTropes();
                perce[jugador - 1] += 10f;
            }
        }

        for (int i = 0; i < numJugadors; i++) {
            perceText[i].text = perce[i].ToString() + "%";
            tropesText[i].text = tropes[i].ToString();
            if (perce[i] >= maxP) {
                maxP = perce[i];
            }
        }

        // Every player tied at the highest percentage gets a crown, so several crowns can show at
        // once.
        for (int i = 0; i < numJugadors; i++) {
            if (perce[i] == maxP) {
                crowns[i].SetActive(true);
            } else {
                crowns[i].SetActive(false);
            }
        }

        // HUD slots beyond the player count stay hidden.
        for (int i = numJugadors; i < 4; i++) {
            hud[i].SetActive(false);
        }

    }

    /// <summary>
    /// While started is set, the cycle has two phases: a countdown while executant is false, then a
    /// wait while units travel.
    /// </summary>
    void Update() {
        if (reiniciar) {
            reiniciar = false;
            t = 0;
        }
        if (started) {
            if(t_r > 5) {
                this.stats();
            }
            if (!executant) {
                countDown2.text = "DEPLOYING IN";
                // t is exactly 0 only on the first frame after a reset, so this shows and
                // repositions the bar and plays the tick once per cycle.
                if (t == 0) {
                    barraNoti.SetActive(true);
                    barraNoti.GetComponent<RectTransform>().anchoredPosition = backup;
                    soTempo();
                }
                // Between 3 and 5 seconds the bar slides up at 60 units per second, and checkWin
                // makes checkWinLose run once in this window.
                if (t > 3 && t < 5) { //tick tack
                    barraNoti.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 60 * Time.deltaTime);
                    if (!checkWin) {
                        Debug.Log("Cheking Win");
                        this.checkWinLose();
                        checkWin = true;//nomes es comprova una vegada
                    }
                }
                // When the countdown ends, commands are requested and the wait phase starts; t is
                // reset on the next frame.
                if (t >= refresh) {
                    reiniciar = true;
                    this.GetIMou();
                    executant = true;
                }
                // With refresh 10 and t 2.3 the display reads (int)8.7, which is 8.
                countDown.text = ((int)(refresh - t + 1)).ToString();
            } else {
                checkWin = false; //reiniciar variable iteracio
                countDown2.text = "WAITING";
                countDown.text = "...";
                // Units get 7.5 seconds to reach their targets before the next countdown starts.
                if (t > 7.5f) {//esperar a que les tropes arribin
                    reiniciar = true;
                    executant = false;
                }
            }
        }
        t += Time.deltaTime;
        t_r += Time.deltaTime;

        // The fade starts at alpha 0 and rises by fadeSpeed per second; once it is opaque, scene 2
        // loads.
        if (this.final) {//fade i ja esta
            if (!fade.active) {
                fade.SetActive(true);
                Color a = fade.GetComponent<Image>().color;
                a.a = 0f;
                fade.GetComponent<Image>().color = a;
            }
            if (fade.GetComponent<Image>().color.a < 1f) {
                Color a = fade.GetComponent<Image>().color;
                a.a += Time.deltaTime * fadeSpeed;
                fade.GetComponent<Image>().color = a;
            }else {
                SceneManager.LoadScene(2);
            }
        }
    }
}
