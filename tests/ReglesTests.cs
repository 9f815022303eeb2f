// The rules that the jobs rest on: the order parser and its refusals, the unit type by size, the
// base's fight, and helicopters ignoring adjacency.
using System.Linq;
using Xunit;
using static Joc;

/// <summary>
/// Each test starts its own game through Partida, so no test rests on what another left on the
/// server or in the scene.
/// </summary>
public class ReglesTests
{
    // Player, destination and troops of each unit on its way.
    static string Enviades() => string.Join(" ", Tropes.OrderBy(t => t.jugador).Select(t => $"{t.jugador}:{t.returnDest()}x{t.retTropes()}"));

    [Fact]
    public void OrdersReadOneAndTwoDigitBasesAndEveryFormOfCount()
    {
        var (codi, jugadors) = Partida(4);
        // Counts 07 and 005 come out as 7 and 5, and player 2's empty count still sends a unit of
        // 9.
        Ordres(codi, jugadors, "1-2-5-a", "10-9--b", "3-4-07-c", "8-9-005-d");
        Ronda();
        Assert.Equal("1:2x5 2:9x9 3:4x7 4:9x5", Enviades());
        FinsQue(() => Tropes.Length == 0);
        // Player 1 repeats its earlier order word for word and is the one left out, while player
        // 2's order with a new last field still goes.
        Ordres(codi, jugadors, "1-2-5-a", "10-9--e");
        Ronda();
        Assert.Equal(2, Assert.Single(Tropes).jugador);
    }

    [Fact]
    public void OrdersAreRefusedOrCutDown()
    {
        var (codi, jugadors) = Partida(4);
        // Only player 1's order goes as written: player 2's from base 10 to itself and player 3's
        // are refused, and player 4's 50 is cut to 10.
        Ordres(codi, jugadors, "1-2-3-a", "10-10-5-a", "3-10-5-a", "8-9-50-a");
        Ronda();
        Assert.Equal("1:2x3 4:9x10", Enviades());
        Assert.Equal(0, Base(8).retJugador());
        FinsQue(() => Tropes.Length == 0);
        // Player 1's repeated order and player 2's order from base 1 leave nothing, so only player
        // 3's goes.
        Ordres(codi, jugadors.Take(3).ToArray(), "1-2-3-a", "1-2-5-b", "3-2-5-b");
        Ronda();
        Assert.Equal("3:2x5", Enviades());
    }

    [Fact]
    public void TheUnitGoesBySizeAndHelicoptersIgnoreAdjacency()
    {
        var (codi, jugadors) = Partida(2);
        // At 0.05 seconds a frame, 20000 frames allow up to 1000 seconds of play for base 1 to
        // reach 100.
        FinsQue(() => Base(1).retTropes() >= 100 && Gestor.countDown2.text == "DEPLOYING IN", 20000);
        Ordres(codi, jugadors, "1-10-100-a", "10-9-51-a");
        Ronda();
        Assert.Equal(new[] { "helicopterVermell(Clone)", "tancBlau(Clone)" }, Tropes.OrderBy(t => t.jugador).Select(t => t.gameObject.name));
    }

    [Fact]
    public void ABaseFallsToMoreAttackersHoldsAgainstFewerAndEmptiesOnATie()
    {
        Partida(4);
        // Waiting for growth keeps the counts fixed while the units fight.
        DespresDeCreixer();
        Gestor.desplegarTropa(1, 1, 3, 5, 'c');
        Gestor.desplegarTropa(2, 10, 3, 12, 'c');
        Gestor.desplegarTropa(4, 8, 1, 10, 'c');
        FinsQue(() => Base(3).retTropes() == 10);
        Assert.Equal(3, Base(3).retJugador());
        FinsQue(() => Tropes.Length == 0);
        // The 12 attackers against base 3's 10 leave player 2 holding it with 12 - 10 = 2.
        Assert.Equal((2, 2), (Base(3).retJugador(), Base(3).retTropes()));
        Assert.Equal((0, 0), (Base(1).retJugador(), Base(1).retTropes()));
    }
}
