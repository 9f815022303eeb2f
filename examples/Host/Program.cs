// Example host: does the part of the Unity editor and engine that the game's scripts don't hold. It
// builds the three scenes in code (what the scene files would hold: the objects the scripts find by
// name and the inspector fields), loads scene 0, runs the frames in real time and turns typed lines into
// the button clicks. Missing art is a blank placeholder: no meshes, the sounds are bare AudioClips.
using System;
using Object = UnityEngine.Object;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Escenes
{
    static readonly string[] colors = { "Vermell", "Blau", "Verd", "Groc" };

    public static void Registrar()
    {
        Engine.RegisterScene(0, Menu);
        Engine.RegisterScene(1, Joc);
        Engine.RegisterScene(2, Final);
    }

    static T Objecte<T>(string nom, GameObject pare = null) where T : Component, new()
    {
        var o = new GameObject(nom);
        o.transform.parent = pare?.transform;
        return o.AddComponent<T>();
    }

    static void Menu()
    {
        menu m = Objecte<menu>("Menu");
        m.codiPartida = Objecte<Text>("codiPartida");
        m.fade = Objecte<Image>("fade").gameObject;
        m.fadeSpeed = 1f;
    }

    // A unit prefab: tropa with its own count label, a motor sound and a collider.
    static GameObject Unitat(string nom, float velocitatMax, GameObject explosio)
    {
        tropa t = Objecte<tropa>(nom);
        t.velocitatMax = velocitatMax;
        t.acceleracio = 10f;
        t.acceleracioFrenada = 30f;
        t.txtTropa = Objecte<TextMesh>("textTropa", t.gameObject).gameObject;
        t.explosio = explosio;
        t.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "motor" };
        t.gameObject.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        return Engine.Prefab(t.gameObject);
    }

    static void Joc()
    {
        Manager m = Objecte<Manager>("Main Camera");
        m.transform.position = new Vector3(60, 120, -100);
        m.transform.LookAt(new Vector3(60, 0, 0));
        m.refresh = 10f;
        m.fadeSpeed = 1f;
        m.countDown = Objecte<Text>("countDown");
        m.countDown2 = Objecte<Text>("countDown2");
        m.fade = Objecte<Image>("fade").gameObject;
        m.audioMort = new AudioClip { name = "explosio" };
        m.tictac = new AudioClip { name = "tictac" };
        m.barraNoti = Objecte<RectTransform>("barraNoti").gameObject;
        m.barraNoti.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -200);
        m.hud = new GameObject[4];
        m.nomsText = new Text[4];
        m.perceText = new Text[4];
        m.tropesText = new Text[4];
        m.crowns = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            m.hud[i] = new GameObject("hud" + (i + 1));
            m.nomsText[i] = Objecte<Text>("nom" + (i + 1), m.hud[i]);
            m.perceText[i] = Objecte<Text>("percentatge" + (i + 1), m.hud[i]);
            m.tropesText[i] = Objecte<Text>("tropes" + (i + 1), m.hud[i]);
            m.crowns[i] = Objecte<Text>("corona" + (i + 1), m.hud[i]).gameObject;
            m.crowns[i].GetComponent<Text>().text = "*";
        }

        GameObject explosio = Objecte<Light>("explosio").gameObject;
        explosio.AddComponent<WFX_LightFlicker>().time = 0.1f;
        Engine.Prefab(explosio);
        GameObject[][] prefabs = colors.Select(c => new[] {
            Unitat("cotxe" + c, 12f, explosio), Unitat("tanc" + c, 10f, explosio), Unitat("helicopter" + c, 30f, explosio), null }).ToArray();
        (m.prefabsVermell, m.prefabsBlau, m.prefabsVerd, m.prefabsGroc) = (prefabs[0], prefabs[1], prefabs[2], prefabs[3]);

        // The outer ring 1-2-3-4-10-9-8-7 with 6 and 5 inside: the bases that Manager.traduirMoviment lets
        // a ground unit go between are neighbours.
        float[,] llocs = { { 0, 40 }, { 40, 40 }, { 80, 40 }, { 120, 40 }, { 90, 0 }, { 30, 0 }, { 0, -40 }, { 40, -40 }, { 80, -40 }, { 120, -40 } };
        for (int i = 1; i <= 10; i++)
        {
            Base b = Objecte<Base>("Base" + i);
            b.transform.position = new Vector3(llocs[i - 1, 0], 0, llocs[i - 1, 1]);
            b.manager = m.gameObject;
            b.numBase = i;
            b.tempsSpawn = 12f;
            b.incrementTropes = 5;
            b.textTropes = Objecte<TextMesh>("textBase", b.gameObject);
            b.gameObject.AddComponent<Collider>().size = new Vector3(10, 100, 10);
        }
    }

    static void Final()
    {
        final f = Objecte<final>("Final");
        f.endText = Objecte<Text>("endText");
        f.tanks = colors.Select(c => Unitat("tanc" + c, 10f, null)).ToArray();
    }

    // What the screen shows: the active texts by object name.
    public static string Pantalla() => string.Join(Environment.NewLine,
        Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name + ": " + t.text).Concat(
        Object.FindObjectsOfType<TextMesh>().Select(t => (t.transform.parent == null ? "" : t.transform.parent.gameObject.name + "/") + t.gameObject.name + ": " + t.text)));
}

public static class Program
{
    public static void Main()
    {
        Escenes.Registrar();
        SceneManager.LoadScene(0);
        var linies = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string linia;
            while ((linia = Console.ReadLine()) != null)
                linies.Enqueue(linia.Trim());
            linies.Enqueue("sortir");
        }) { IsBackground = true }.Start();
        Console.WriteLine("Ordres: codi, comencar, debug1, debug2, menu, pantalla, sortir");

        var rellotge = Stopwatch.StartNew();
        double abans = 0;
        while (true)
        {
            // One click a frame; the screen is printed after the frame, once a scene load has taken effect.
            Thread.Sleep(20);
            bool clic = linies.TryDequeue(out string ordre);
            switch (ordre)
            {
                case "sortir": return;
                case "codi": Object.FindObjectOfType<menu>()?.crearCodi(); break;
                case "comencar": Object.FindObjectOfType<menu>()?.comencarPartida(); break;
                case "debug1": Object.FindObjectOfType<Manager>()?.DebugButton(); break;
                case "debug2": Object.FindObjectOfType<Manager>()?.DebugButton2(); break;
                case "menu": Object.FindObjectOfType<final>()?.returnMenu(); break;
            }
            double ara = rellotge.Elapsed.TotalSeconds;
            Engine.Frame((float)(ara - abans));
            abans = ara;
            if (clic)
                Console.WriteLine("--- pantalla ---" + Environment.NewLine + Escenes.Pantalla() + Environment.NewLine + "---");
        }
    }
}
