// One test for each job in ../shared/jobs.md, through the scripts as the host joins them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Joc;
using Object = UnityEngine.Object;

public class FeinesTests
{
    /// <summary>
    /// Looked up again on each use, so it becomes null once the menu scene is unloaded, which
    /// FinsQue at 783 relies on.
    /// </summary>
    static menu Menu => Object.FindObjectOfType<menu>();

    [Fact]
    public void MenuOpensWithTheFadeHiddenAndTimeSlowed()
    {
        Carregar(0);
        Frames(1);
        Assert.False(Menu.fade.activeSelf);
        Assert.Equal(new Color(0, 0, 0, 0), Menu.fade.GetComponent<Image>().color);
        // Time.timeScale is a static that scene loads never reset, so the slowed value stays in
        // force for every later scene and test.
        Assert.Equal(0.3f, Time.timeScale);
    }

    [Fact]
    public void CreatingACodeShowsStoresAndPostsIt()
    {
        Carregar(0);
        Frames(1);
        Menu.crearCodi();
        Frames(2);
        string codi = Menu.codiPartida.text;
        // Six capital letters, and PlayerPrefs keeps them so later scenes can read the code.
        Assert.Matches("^[A-Z]{6}$", codi);
        Assert.Equal(codi, PlayerPrefs.GetString("codi"));
        // The stub server's join.php gives 404 text for an unknown game and digits otherwise, so a
        // numeric answer proves newGame.php was posted with this code.
        Assert.Matches("^[0-9]+$", Post("join.php", "codi", codi, "nom", "ANNA"));
    }

    [Fact]
    public void StartingLoadsTheGameOnlyOnceACodeExists()
    {
        Carregar(0);
        Frames(1);
        Menu.comencarPartida();
        // Without a code, twenty frames pass and the fade never starts.
        Frames(20);
        Assert.False(Menu.fade.activeSelf);
        Menu.crearCodi();
        Menu.comencarPartida();
        // Waits until the fade is fully opaque or the menu is gone; the menu must still exist
        // then, because LoadScene only takes effect at the end of a frame.
        FinsQue(() => Menu == null || Menu.fade.GetComponent<Image>().color.a >= 1);
        Assert.NotNull(Menu);
        Frames(1);
        Assert.NotNull(Gestor);
    }

    [Theory]
    [InlineData(2)]
    [InlineData(4)]
    public void SetUpGivesEachPlayerABaseAndAPanel(int n)
    {
        Partida(n);
        int[] propietaris = Enumerable.Range(1, 10).Select(i => Base(i).retJugador()).ToArray();
        // Two players hold bases 1 and 10; four also hold 3 (player 3) and 8 (player 4), the other
        // corners of the ring.
        Assert.Equal(n == 2 ? new[] { 1, 0, 0, 0, 0, 0, 0, 0, 0, 2 } : new[] { 1, 0, 3, 0, 0, 0, 0, 4, 0, 2 }, propietaris);
        // Base 1 starts with 10 troops.
        Assert.Equal("A (10)", Base(1).textTropes.text);
        Assert.Equal(Color.cyan, Base(10).textTropes.color);
        Assert.Equal("J" + n, Gestor.nomsText[n - 1].text);
        Assert.Equal(n, Gestor.hud.Count(h => h.activeSelf));
    }

    [Fact]
    public void ARoundFetchesEveryPlayersOrder()
    {
        var (codi, jugadors) = Partida(2);
        Assert.Equal("DEPLOYING IN", Gestor.countDown2.text);
        // Countdown shows a whole number from 1 to 10.
        Assert.Matches("^([1-9]|10)$", Gestor.countDown.text);
        Ordres(codi, jugadors, "1-2-5-a", "10-9-3-a");
        Ronda();
        Assert.Equal("...", Gestor.countDown.text);
        // Each of the two orders yields exactly one unit, owned by its player.
        Assert.Equal(new[] { 1, 2 }, Tropes.Select(t => t.jugador).OrderBy(j => j));
        FinsQue(() => Gestor.barraNoti.activeSelf);
        float y = Gestor.barraNoti.GetComponent<RectTransform>().anchoredPosition.y;
        // The notification bar first appears, then its y rises above where it was first seen.
        FinsQue(() => Gestor.barraNoti.GetComponent<RectTransform>().anchoredPosition.y > y);
    }

    [Fact]
    public void ALegalOrderSendsItsUnitWithTheTroops()
    {
        var (codi, jugadors) = Partida(2);
        Ordres(codi, jugadors, "1-2-5-a");
        Ronda();
        tropa t = Assert.Single(Tropes);
        Assert.Equal("cotxeVermell(Clone)", t.gameObject.name);
        Assert.Equal(5, t.retTropes());
        Assert.Equal(2, t.returnDest());
        // Base 1 had 10, so sending 5 leaves 5.
        Assert.Equal(5, Base(1).retTropes());
    }

    [Fact]
    public void ArrivingTroopsTakeAnEmptyBaseThenReinforceIt()
    {
        Partida(2);
        DespresDeCreixer();
        Gestor.desplegarTropa(1, 1, 2, 5, 'c');
        FinsQue(() => Tropes.Length == 0);
        // An empty base goes to the first arrival, with 5 troops; a second, friendly arrival of 3
        // gives 5 + 3 = 8.
        Assert.Equal((1, 5), (Base(2).retJugador(), Base(2).retTropes()));
        Gestor.desplegarTropa(1, 1, 2, 3, 'c');
        FinsQue(() => Tropes.Length == 0);
        Assert.Equal((1, 8), (Base(2).retJugador(), Base(2).retTropes()));
    }

    [Fact]
    public void EnemyUnitsThatMeetFightAndTheSmallerExplodes()
    {
        Partida(2);
        Gestor.desplegarTropa(2, 10, 1, 4, 'c');
        Gestor.desplegarTropa(1, 1, 10, 9, 'c');
        FinsQue(() => Tropes.Length == 1);
        tropa t = Tropes[0];
        // 9 against 4 leaves the player 1 unit with 9 - 4 = 5.
        Assert.Equal((1, 5), (t.jugador, t.retTropes()));
        Assert.NotNull(Object.FindObjectOfType<WFX_LightFlicker>());
        // A unit braking for an enemy that another unit destroys first drives on with its own troops.
        Partida(2);
        Gestor.desplegarTropa(2, 10, 1, 4, 'c');
        Gestor.desplegarTropa(1, 1, 10, 6, 'c');
        Frames(6);
        Gestor.desplegarTropa(1, 1, 10, 3, 'c');
        FinsQue(() => Tropes.Length == 2 && Tropes.All(u => !u.frenant));
        // 6 against 4 leaves 2, and the later unit keeps its 3.
        Assert.Equal(new[] { 2, 3 }, Tropes.Select(u => u.retTropes()).OrderBy(n => n));
    }

    [Fact]
    public void OwnedBasesGrowAndEmptyOnesDont()
    {
        Partida(2);
        DespresDeCreixer();
        // Base 10 started at 10; one growth of incrementTropes 5 gives 15, while unowned base 5
        // stays at 0.
        Assert.Equal(15, Base(10).retTropes());
        Assert.Equal(0, Base(5).retTropes());
    }

    [Fact]
    public void TheScoreboardShowsSharesTroopsAndTheLeadersCrown()
    {
        Partida(2);
        // One base of ten each is 10%; on this tie the crown shows for the second player.
        Assert.Equal(new[] { "10%", "10%" }, Gestor.perceText.Take(2).Select(t => t.text));
        Assert.True(Gestor.crowns[1].activeSelf);
        Gestor.desplegarTropa(1, 1, 2, 5, 'c');
        FinsQue(() => Tropes.Length == 0);
        // Taking base 2 gives player 1 two bases of ten, 20%, and the crown.
        Assert.Equal(new[] { "20%", "10%" }, Gestor.perceText.Take(2).Select(t => t.text));
        // Troop total is base 1's troops plus the 5 left in base 2.
        Assert.Equal(Base(1).retTropes() + 5 + "", Gestor.tropesText[0].text);
        Assert.Equal(new[] { true, false }, Gestor.crowns.Take(2).Select(c => c.activeSelf));
        Assert.False(Gestor.hud[2].activeSelf);
        // A base emptied by a departure no longer counts, before the unit arrives anywhere.
        Gestor.desplegarTropa(1, 2, 1, 5, 'c');
        // Base 2 held exactly 5, so the departure empties it and the share falls back to 10% while
        // the unit still travels.
        FinsQue(() => Gestor.perceText[0].text == "10%");
        Assert.NotEmpty(Tropes);
    }

    [Fact]
    public void APlayerWithoutTroopsIsOutAndTheLastOneWins()
    {
        Partida(2);
        Gestor.desplegarTropa(2, 10, 1, 10, 'c');
        FinsQue(() => !Gestor.hud[1].activeSelf);
        // The winner is stored by name and by zero-based player index.
        Assert.Equal(("J1", 0), (PlayerPrefs.GetString("winner"), PlayerPrefs.GetInt("winnerNum")));
        FinsQue(() => Object.FindObjectOfType<final>() != null);
    }

    [Fact]
    public void TheEndScreenNamesTheWinnerAndShowsTheirTank()
    {
        // Set before loading; the stub's PlayerPrefs last for the whole process.
        PlayerPrefs.SetString("winner", "J3");
        PlayerPrefs.SetInt("winnerNum", 2);
        Carregar(2);
        Frames(5);
        Assert.Equal("J3 IS THE CUBE CONQUEROR", GameObject.Find("endText").GetComponent<Text>().text);
        tropa tanc = Assert.Single(Tropes);
        // winnerNum 2 picks the third tank of Escenes.Final's colour order Vermell, Blau, Verd,
        // Groc.
        Assert.Equal("tancVerd(Clone)", tanc.gameObject.name);
        Assert.False(tanc.enabled || tanc.GetComponent<AudioSource>().enabled || tanc.txtTropa.activeSelf);
        Assert.Equal(new Vector3(88.49f, 1.2f, 28.33f), tanc.transform.position);
        Object.FindObjectOfType<final>().returnMenu();
        Frames(1);
        Assert.NotNull(Menu);
    }

    [Fact]
    public void TheExplosionsLightFlickers()
    {
        Partida(2);
        Object.Instantiate(Gestor.prefabsVermell[0].GetComponent<tropa>().explosio);
        Light llum = null;
        // The first light found is kept, so every frame reads the same component.
        bool[] estats = Enumerable.Range(0, 6).Select(_ => { Frames(1); llum ??= Object.FindObjectOfType<Light>(); return llum.enabled; }).ToArray();
        Assert.Equal(new[] { false, false, true, true, false, false }, estats);
    }

    [Fact]
    public void DebugButtonsSendHelicoptersWhenTheBaseAllows()
    {
        Partida(2);
        Gestor.DebugButton2();
        Gestor.DebugButton();
        tropa t = Assert.Single(Tropes);
        // Base 1's whole 10 troops leave by helicopter for base 10.
        Assert.Equal(("helicopterVermell(Clone)", 10, 10), (t.gameObject.name, t.retTropes(), t.returnDest()));
    }
}
