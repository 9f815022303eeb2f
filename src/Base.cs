/*
 * Holds one base's owner and troop count and shows them as a coloured label such as "C (12)".
 * baseInicial must be called first: it stores the player count, gives starting troops to bases 1,
 * 10, 3 and 8 depending on how many play, and enables Update. From then on, Update adds
 * incrementTropes every tempsSpawn seconds while the base is owned. Arriving troop objects whose
 * destination equals numBase reinforce or attack the base and are then destroyed. Every label
 * update also calls stats on the Manager attached to Main Camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class Base : MonoBehaviour
{
  public GameObject manager;
  public int numBase;
  public int jugador;
  int nJugadors;
  int tropes;
  public TextMesh textTropes;
  float timer;
  public float tempsSpawn;
  public int incrementTropes;
  string[] lletres;
  bool iniciat;

  /// <summary>
  /// Owners 1 to 4 map to red, cyan, green and yellow; 0 or any other value gives white.
  /// </summary>
  void actualitzarColor()
  {
    if (jugador==1)
    {
      textTropes.color=Color.red;
      return;
    }
    if (jugador==2)
    {
      textTropes.color=Color.cyan;
      return;
    }
    if (jugador==3)
    {
      textTropes.color=Color.green;
      return;
    }
    if (jugador==4)
    {
      textTropes.color=new Color(1f,1f,0f);
      return;
    }
    textTropes.color=Color.white;
  }

  public int retJugador()
  {
    return jugador;
  }
  public int retTropes()
  {
    return tropes;
  }
  public void actTropes(int i)
  {
    tropes=tropes+i;
    actualitzarText();
    // A base that reaches exactly zero troops becomes owner 0, which also stops Update from adding
    // troops to it.
    if (tropes==0)
    {
      actJugador(0);
    }
  }

  public void actJugador(int i){
    jugador=i;
    actualitzarColor();
  }

  void actualitzarText()
  {
    textTropes.text=lletres[numBase]+" ("+tropes.ToString()+")";
    GameObject.Find("Main Camera").GetComponent<Manager>().stats();
  }


  void OnTriggerEnter(Collider other)
  {
    Debug.Log(other.GetComponent<tropa>().returnDest()+" == "+ numBase);
    if (other.GetComponent<tropa>().returnDest()== numBase)
    {

      Debug.Log("Colisió detectada");
      int jugatrop=other.gameObject.GetComponent<tropa>().jugador;
      int tropesTrop=other.gameObject.GetComponent<tropa>().tropes;

      // On a friendly or unowned base the troops are added. An empty base is first taken by the
      // arriving player, and its spawn timer restarts.
      if (jugatrop==jugador || jugador==0)
      {
        Debug.Log("Base "+numBase+" ha rebut tropes aliades");
        if (tropes==0)
        {
          timer=0;
          actJugador(jugatrop);
        }
        actTropes(tropesTrop);

      }
      else{
        Debug.Log("Base "+numBase+" ha rebut tropes enemigues del jugador "+jugatrop);
        tropes-=tropesTrop;
        // Example: 5 defenders hit by 8 leaves tropes at -3. actTropes(6) makes it 3, the
        // attacker's surplus, and the base changes owner.
        if (tropes<0)
        {
          timer=0;
          actTropes(-2*tropes);
          actJugador(jugatrop);
        }
        else if (tropes==0){
          // An exact tie leaves the base with no troops and owner 0.
          actJugador(0);
        }
      }
      actualitzarText();
      Destroy(other.gameObject);
    }


  }

  public void baseInicial(int i){
    nJugadors=i;
    iniciat=true;
    iniBase();
  }
  void iniBase()
  {
    Vector3 posicioBase=GameObject.Find("Base"+numBase.ToString()).transform.position;
    // Reflecting the camera position through the base gives a point on the far side, so LookAt
    // turns the label's forward axis away from the camera.
    Vector3 posicioCam=2*this.gameObject.transform.position-GameObject.Find("Main Camera").transform.position;
    textTropes.transform.LookAt(new Vector3(posicioBase.x,posicioCam.y,posicioCam.z));
    textTropes.transform.localRotation=Quaternion.Euler(70,textTropes.transform.rotation.eulerAngles.y,textTropes.transform.rotation.eulerAngles.z);
    // Slot 0 stays unset; numBase 1 to 10 gives the labels A to J.
    lletres=new string[11];
    lletres[1]="A";
    lletres[2]="B";
    lletres[3]="C";
    lletres[4]="D";
    lletres[5]="E";
    lletres[6]="F";
    lletres[7]="G";
    lletres[8]="H";
    lletres[9]="I";
    lletres[10]="J";

    if (numBase==1)
    {
      jugador=1;
      tropes=manager.GetComponent<Manager>().inicials();
    }
    else if (numBase==10)
    {
      jugador=2;
      tropes=manager.GetComponent<Manager>().inicials();
    }
    // With three players base 3 also starts owned, and with four players base 8 does too.
    if (nJugadors>2){
      if (numBase==3)
      {
        jugador=3;
        tropes=manager.GetComponent<Manager>().inicials();
      }
      if (nJugadors>3)
      {
        if (numBase==8)
        {
          jugador=4;
          tropes=manager.GetComponent<Manager>().inicials();
        }
      }
    }
    actualitzarColor();
    actualitzarText();
  }

  // Start is called before the first frame update
  void Start(){}

  // Update is called once per frame
  void Update()
  {
    
    if (iniciat==true)
    {
      timer+=Time.deltaTime;
      // The timer keeps running on unowned bases, but they never grow. Captures reset it to 0, so
      // growth waits a full interval.
      if (timer>=tempsSpawn && jugador!=0)
      {
        timer=0;
        tropes+=incrementTropes;
        actualitzarText();
        actualitzarColor();
      }
    }
  }
}
