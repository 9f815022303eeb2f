using UnityEngine;

public class tropa : MonoBehaviour {

    private float velocitat = 2f;
    private Vector3 objectiuPos;
    private int desti;
    private char tipus = 't';
    public int tropes = 15;
    public float velocitatMax = 2f;
    public float acceleracio = 2f;
    bool altura; //bool que diu si ja ha arribat a una certa altura
    public float alturaVolHelicopter = 35f;
    public bool espera;           //booleans comprovació llista d'espera: espera que venen mentres estàs frenant i s'acoplen al final
    public bool frenant;          //és per si venen pel darrere del enemic i han d'esperar a que estigui aturat per atacar-lo di de seguida al frenar
    private float tCreacio; //s'afegeix a les tropes al llistat del TC per assignar-li la seva posició
    public AudioSource audio;
    public int jugador;

    public float acceleracioFrenada;
    public float t;                       //variable per controlar el temps i executar passos del codi segons temps
    public float tempsFrenada;

    public GameObject txtTropa;             //cal enllaçar els components de la tropa amb els que toquin
    public GameObject explosio;
    private GameObject enemic;
    private bool isdead = false;

    public void actTropes(int i) {
        tropes = i;
        txtTropa.GetComponent<TextMesh>().text = tropes.ToString();
    }
    public void actJugador(int i) {
        jugador = i;    
    }
    public int retTropes() {
        return tropes;
    }
    public void setDesti(int i) {
        desti = i;
    }
    public int returnDest() {
        return desti;
    }
    public void setTipus(char c) {
        tipus = c;
    }
    public float retTime() {
        return tCreacio;
    }
    public void rotText(){
        txtTropa.transform.rotation = GameObject.Find("Main Camera").transform.rotation;
    }
    public void iniciar(Vector3 d/*posicio de desti*/, int idD, int j/*id del jugador*/, int tamany) {
        gameObject.SetActive(true);
        objectiuPos = d;
        desti = idD;
        jugador = j;
        tropes = tamany;
        txtTropa.GetComponent<TextMesh>().text = tamany.ToString();
        if(jugador == 1) {
            txtTropa.GetComponent<TextMesh>().color = new Color(1, 0, 0);
        }else if(jugador == 2) {
            txtTropa.GetComponent<TextMesh>().color = new Color(0, 1, 1);
        }else if (jugador == 3) {
            txtTropa.GetComponent<TextMesh>().color = new Color(0f,1f,0f);
        }else {
            txtTropa.GetComponent<TextMesh>().color = new Color(1, 1, 0);
        }
        gameObject.tag = j.ToString();
        Debug.Log("Creada tropa del jugador " + j.ToString() + " de tamany " + tamany.ToString() + " amb desti la base num: " + idD.ToString());
    }
    void OnTriggerEnter(Collider other) {
        Debug.Log("Vehicle ha colisionat");
        if (tipus == 'h') {
            string tag = other.gameObject.tag;
            if (tag == "1" || tag == "2" || tag == "3" || tag == "4") {
                this.tropes = 0;
                other.GetComponent<tropa>().actTropes(0);
            }
        }
        if (!espera && !frenant) {  //no es espera tal cual, si ja frena pq n'ha arribat una de pel mig donar-li pas de nou
            string tag = other.gameObject.tag;
            if (tag == "1" || tag == "2" || tag == "3" || tag == "4") {//comprovació colisions amb altres unitats
                Debug.Log("Colisió d'unitats detectada amb tag = " + tag);
                if (tag != jugador.ToString()) {         //comprovació collisió amb altres jugadors
                    frenant = true;                      //per que el primer que arribi endarrerit no frena, i el seguent es posa a la cua
                    enemic = other.gameObject; 
                }
                else {
                    if (other.GetComponent<tropa>().retTime() < tCreacio) {//gestor d'acoblament, per que el segon que ha arribat no faci pails, simplement s'acobla a la cua
                        frenant = true;//es posen a frenar per acletxar el temps
                        espera = true; //es crea una cua amb els booleans espera per que acabin sempre en linea, no en paral·lel
                    }
                }
            }
        }
    }
    void Start() {
        tCreacio = Time.timeSinceLevelLoad;
        altura = false;
        espera = false; //evita que no comencin a destruint-se al moment de trobarse i continuin per continuar destruintse després i poder anar donant pas
        frenant = false;//mateix procediment
        velocitat = 0;
        audio = GetComponent<AudioSource>();
        audio.Play();
    }
    void terrestre() { // funcionament unitats terrestres

        if(tropes <= 0 && !isdead) {
            isdead = true;
            Debug.Log("Hem mort!");
            GameObject exp = Instantiate(explosio);
            if(tipus == 't') {
                exp.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                exp.transform.localScale = new Vector3(10, 10, 10);
            }
            else if (tipus == 'c') {
                exp.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                exp.transform.localScale = new Vector3(8f, 8f, 8f);
            }
            GameObject.Find("Main Camera").GetComponent<Manager>().soExplosio();
            Destroy(gameObject);
        }

        if (frenant && !isdead) {
            if (velocitat > 0) {
                velocitat -= acceleracioFrenada * Time.deltaTime;
            }
            else {//velocitat finalment és = 0//s'inicien els càlculs
                if (!espera && enemic != null) {
                    int i = enemic.GetComponent<tropa>().retTropes();
                    enemic.GetComponent<tropa>().actTropes(i - tropes);                        //tropes[enemic] - tropa[jaobjecte]
                    this.actTropes(tropes - i);                                                //tropes[t] = tropes[t] - tropes[enemic]
                    enemic.GetComponent<tropa>().frenant = false;                              //el combat compta per als dos: l'enemic no el repeteix
                    frenant = false;
                }
                else {
                    frenant = false;
                    espera = false;
                }
            }
        }

        if (!espera && !isdead) {
            if (velocitat < velocitatMax) {
                velocitat += acceleracio * Time.deltaTime;
            }
            else {
                velocitat = velocitatMax;
            }
            Vector3 movement = transform.forward*Time.deltaTime*velocitat;
            movement.y = 0;
            gameObject.transform.position += movement;
        }
    }
    void aeri() { //funcionament unitats aèries                             
        if (tropes <= 0) {
            Debug.Log("Hem mort!");
            GameObject exp = Instantiate(explosio);
            Debug.Log("Creant explosio");
            exp.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
            exp.transform.localScale = new Vector3(10, 10, 10);
            GameObject.Find("Main Camera").GetComponent<Manager>().soExplosio();
            Debug.Log("Eliminant gameobject");
            Destroy(gameObject);
        }
        if (velocitat < velocitatMax) {
            velocitat += acceleracio*Time.deltaTime;
        }
        else {
            velocitat = velocitatMax;
        }
        if (gameObject.transform.position.y < alturaVolHelicopter) {
            Vector3 movement = transform.up * Time.deltaTime * velocitat;
            movement.x = 0;
            movement.z = 0;
            gameObject.transform.position += movement;
        }
        else {
            if (altura == false) {
                altura = true;
                velocitat = 0;
            }
            Vector3 movement = transform.forward * Time.deltaTime * velocitat;
            movement.y = 0;
            gameObject.transform.position += movement;
        }
    }
    void Update() {
        if (tipus == 'h') {
            this.aeri();
        } else {
            this.terrestre();
        }
    }
}
