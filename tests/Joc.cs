// The tests' way into the game: the real game server stand-in on 127.0.0.1 (http_proxy points the
// scripts' URLs at it), the scenes that examples/Host builds, and frames of a fixed step that wait on
// nothing but the server's answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Joc
{
    static readonly HttpClient servidor;

    static Joc()
    {
        WebApplication app = Servidor.Crear(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
        app.Start();
        Environment.SetEnvironmentVariable("http_proxy", app.Urls.First());
        servidor = new HttpClient { BaseAddress = new Uri(app.Urls.First() + "/play/") };
        Escenes.Registrar();
    }

    public static string Post(string pagina, params string[] camps)
    {
        var form = new FormUrlEncodedContent(camps.Chunk(2).Select(c => new KeyValuePair<string, string>(c[0], c[1])));
        return servidor.PostAsync(pagina, form).Result.Content.ReadAsStringAsync().Result;
    }

    // Each player's next order, in the players' order.
    public static void Ordres(string codi, string[] jugadors, params string[] moviments)
    {
        for (int i = 0; i < moviments.Length; i++)
            Post("move.php", "codiP", codi, "codiJ", jugadors[i], "moviment", moviments[i]);
    }

    public static void Carregar(int escena)
    {
        SceneManager.LoadScene(escena);
        Frames(1);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            while (Engine.Waiting)
                Thread.Sleep(1);
            Engine.Frame(0.05f);
        }
    }

    public static void FinsQue(Func<bool> condicio, int maxim = 6000)
    {
        for (int i = 0; i < maxim && !condicio(); i++)
            Frames(1);
        Assert.True(condicio());
    }

    // A game of n players J1..Jn on the server, started in scene 1 with its code in PlayerPrefs, as the
    // menu leaves it; answers the game's code and the players' codes.
    public static (string codi, string[] jugadors) Partida(int n)
    {
        string codi = new string(Enumerable.Range(0, 6).Select(_ => (char)System.Random.Shared.Next('A', 'Z' + 1)).ToArray());
        Post("newGame.php", "codi", codi);
        string[] jugadors = Enumerable.Range(1, n).Select(i => Post("join.php", "codi", codi, "nom", "J" + i)).ToArray();
        PlayerPrefs.SetString("codi", codi);
        Carregar(1);
        FinsQue(() => Gestor.nomsText[n - 1].text == "J" + n);
        Frames(1);
        return (codi, jugadors);
    }

    public static Manager Gestor => Object.FindObjectOfType<Manager>();
    public static Base Base(int i) => GameObject.Find("Base" + i).GetComponent<Base>();
    public static tropa[] Tropes => Object.FindObjectsOfType<tropa>();

    // Waits for the next round's orders to be fetched and carried out.
    public static void Ronda()
    {
        FinsQue(() => Gestor.countDown2.text == "DEPLOYING IN");
        FinsQue(() => Gestor.countDown2.text == "WAITING");
    }

    // Waits until the bases have just grown, so that what follows has tempsSpawn seconds without growth.
    public static void DespresDeCreixer()
    {
        int abans = Base(1).retTropes();
        FinsQue(() => Base(1).retTropes() > abans);
    }
}
