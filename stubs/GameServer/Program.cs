// Stand-in for the game's PHP server (not part of this repository, and not rebuilt): games kept in
// memory by code, form posts answered in plain text. newGame, numJugadors, codePlayers and getMovement
// are what the game asks; join and move are for the players' own devices. Listens where --urls says.
Servidor.Crear(args).Run();

public static class Servidor
{
    class Jugador
    {
        public string codiJ, nom, moviment;
    }

    public static WebApplication Crear(string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        var partides = new Dictionary<string, List<Jugador>>();
        int seguent = 0;

        // Each call runs under one lock on the games, with the posted form.
        void Post(string pagina, Func<IFormCollection, IResult> resposta) =>
            app.MapPost("/play/" + pagina, async (HttpRequest r) =>
            {
                IFormCollection form = await r.ReadFormAsync();
                lock (partides)
                    return resposta(form);
            });
        List<Jugador> Partida(IFormCollection form, string camp) => partides.GetValueOrDefault(form[camp].ToString());

        Post("newGame.php", form =>
        {
            partides[form["codi"]] = new List<Jugador>();
            return Results.Text("OK");
        });
        Post("numJugadors.php", form => Results.Text((Partida(form, "codi")?.Count ?? 0).ToString()));
        Post("codePlayers.php", form =>
            Results.Text(string.Concat((Partida(form, "codi") ?? new List<Jugador>()).Select(j => j.codiJ + ";" + j.nom + ";"))));
        Post("getMovement.php", form =>
            Results.Text(Partida(form, "codiP")?.Find(j => j.codiJ == form["codiJ"])?.moviment ?? "-"));
        Post("join.php", form =>
        {
            List<Jugador> jugadors = Partida(form, "codi");
            if (jugadors == null)
                return Results.Text("no such game", statusCode: 404);
            if (jugadors.Count == 4)
                return Results.Text("game full", statusCode: 409);
            var jugador = new Jugador { codiJ = (++seguent).ToString(), nom = form["nom"] };
            jugadors.Add(jugador);
            return Results.Text(jugador.codiJ);
        });
        Post("move.php", form =>
        {
            Jugador jugador = Partida(form, "codiP")?.Find(j => j.codiJ == form["codiJ"]);
            if (jugador == null)
                return Results.Text("no such player", statusCode: 404);
            jugador.moviment = form["moviment"];
            return Results.Text("OK");
        });
        return app;
    }
}
