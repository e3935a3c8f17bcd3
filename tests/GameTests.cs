// Each job of ChessBoard, driven as a player drives it: scene 0 from the example's builder, its
// commands and frame loop, and the engine server stand-in in this process.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a fresh instance for each test and disposes it afterwards, so every test gets its
/// own Game and its own captured console text.
/// </summary>
public class GameTests : IDisposable
{
    private readonly TextWriter output = Console.Out;
    private readonly StringWriter speaker = new StringWriter();
    private readonly Game game;

    /// <summary>
    /// A static constructor runs once, before the first instance is built, so every test shares the
    /// one EngineServer started here.
    /// </summary>
    static GameTests() => EngineServer.Start();

    public GameTests()
    {
        // Console is redirected before the Game is built, so anything the game prints while
        // starting also lands in speaker, which the capture test searches.
        Console.SetOut(speaker);
        game = new Game();
    }

    /// <summary>
    /// Console.Out is process-wide; restoring it here is sound only because the assembly attribute
    /// turns off parallel tests.
    /// </summary>
    public void Dispose() => Console.SetOut(output);

    /// <summary>
    /// One character per square, in Game.squares order: each group of eight is a file from rank 1
    /// to 8, as the start position in StartSetsTheBoard shows ("RP....pr" is a1 to a8).
    /// </summary>
    private string Board() => string.Concat(Game.squares.Select(game.PieceAt));

    /// <summary>
    /// Results follow Game.squares order, so expected arrays such as { "e3", "e4" } must list
    /// squares file by file, rank upwards.
    /// </summary>
    private string[] Marked(string layer) => Game.squares.Where(s => game.Layer(s) == layer).ToArray();

    [Fact]
    public void StartSetsTheBoard()
    {
        // The board's children are its tiles and its pieces, so taking away the piece count leaves
        // the 64 tiles.
        Assert.Equal(64, game.board.transform.childCount - game.Pieces().Count());
        Color a1 = game.board.transform.GetChild(0).GetComponent<Renderer>().material.color;
        Color b1 = game.board.transform.GetChild(8).GetComponent<Renderer>().material.color;
        // Comparing the red channel checks that neighbouring tiles differ in colour, with a1 the
        // darker of the two.
        Assert.True(a1.r < b1.r);
        Assert.Equal(32, game.Pieces().Count());
        Assert.Equal("RP....prNP....pnBP....pbQP....pqKP....pkBP....pbNP....pnRP....pr", Board());
        Assert.Matches("Status: Playing\r\nDifficult: Hard\r\nTurn: Your turn", game.text.text);
    }

    [Fact]
    public void HoverMarksTheTileUnderTheMouse()
    {
        game.Hover("d4");
        Assert.Equal(new[] { "d4" }, Marked("Hover"));
    }

    [Fact]
    public void PickUpHighlightsTheLegalMovesOfAWhitePieceOnly()
    {
        // Pressing a black pawn must mark nothing; only the white pawn's press yields its two
        // pushes.
        game.Press("e7");
        Assert.Empty(Marked("Highlight"));
        game.Press("e2");
        Assert.Equal(new[] { "e3", "e4" }, Marked("Highlight"));
    }

    [Fact]
    public void MoveGetsTheBotsReplyAndItsLine()
    {
        game.Do("e2e4");
        Assert.Equal('P', game.PieceAt("e4"));
        Assert.Equal('.', game.PieceAt("e2"));
        // The bot's reply is found through its Last1 and Last2 marks rather than a fixed move, so
        // the test holds whatever the engine chooses.
        string from = Assert.Single(Marked("Last1")), to = Assert.Single(Marked("Last2"));
        Assert.Equal('.', game.PieceAt(from));
        Assert.True(char.IsLower(game.PieceAt(to)));
        Assert.Matches("Bot find best move: \"" + from + to + "\" time: \\d\\.\\d+\r\nDepth: \\d+ \r\n\"" + from + to + "\", \"[a-h]", game.text.text);
    }

    [Fact]
    public void WrongDropsPutThePieceBack()
    {
        string start = Board();
        // e2e5 is an illegal pawn move and e2e9 is off the board; the board must be unchanged
        // after both.
        game.Do("e2e5");
        game.Do("e2e9");
        Assert.Equal(start, Board());
        game.Do("e2e4");
        Assert.Equal('P', game.PieceAt("e4"));
    }

    [Fact]
    public void CaptureSetsThePieceAside()
    {
        game.Do("e2e4");
        game.Do("d2d4");
        Assert.Equal('p', game.PieceAt("d4"));
        // After d2d4 the bot's pawn has taken on d4, so the white pawn is the first piece set
        // aside.
        Assert.Equal("P", string.Concat(game.Captured().Select(Game.Letter)));
        Assert.Contains("capture", speaker.ToString());
        Assert.False(game.paladin.GetBool("isMovingPiece"));
        game.Do("d1d4");
        Assert.Equal("Pp", string.Concat(game.Captured().Select(Game.Letter)));
        // The most recently captured piece, the black pawn taken by the queen, is shrunk to a 0.3
        // scale.
        Assert.Equal(0.3f, game.Captured().Last().transform.localScale.x, 2);
        Assert.True(game.paladin.GetBool("isMovingPiece"));
    }

    [Fact]
    public void EnPassantTakesThePassedPawn()
    {
        // After the bishop is given away, the bot answers e4e5 with d7d5, past the pawn on e5.
        game.Do("e2e4");
        game.Do("f1a6");
        game.Do("e4e5");
        game.Do("e5d6");
        // Taking e5d6 en passant must empty d5, where the passed black pawn stood, not d6.
        Assert.Equal('.', game.PieceAt("d5"));
        Assert.Contains('p', game.Captured().Select(Game.Letter));
    }

    [Fact]
    public void CastlingMovesTheRookToo()
    {
        // The bot's line after g1f3 is c8g4, e1g1, e8g8, and it castles after e1g1 too.
        foreach (string move in new[] { "d2d4", "c2c4", "b1c3", "e2e3", "f1d3", "g1f3" })
        {
            game.Do(move);
        }
        // The king-side squares of both sides; ".RK..rk." means e1 and h1 are empty, the rook is
        // on f1 and the king on g1, and the same for black.
        string[] kingSides = { "e1", "f1", "g1", "h1", "e8", "f8", "g8", "h8" };
        string played = Board();
        game.Do("s");
        game.Do("m");
        Assert.Contains("Turn: Your turn", game.text.text);
        game.Do("m");
        Assert.Equal(".RK..rk.", string.Concat(kingSides.Select(game.PieceAt)));
        game.Do("n");
        game.Do("n");
        // Two n steps undo the two m steps, giving back the position from before simulate mode.
        Assert.Equal(played, Board());
        game.Do("z");
        game.Do("e1g1");
        // Simulate mode and back lays the pieces out again from the board's grid.
        game.Do("s");
        game.Do("z");
        Assert.Equal(".RK..rk.", string.Concat(kingSides.Select(game.PieceAt)));
        game.Press("a2");
        Assert.Equal(new[] { "a3", "a4" }, Marked("Highlight"));
    }

    [Fact]
    public void BotMatesAfterF3AndG4()
    {
        game.Do("f2f3");
        game.Do("g2g4");
        Assert.Equal('q', game.PieceAt("h4"));
        // Only e1 carries the King layer, marking the white king that is mated.
        Assert.Equal(new[] { "e1" }, Marked("King"));
        Assert.True(game.victoryScreen.activeSelf);
        // The victory screen shows its second child, not its first, after the bot's mate.
        Assert.False(game.victoryScreen.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(game.victoryScreen.transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void SimulateStepsThroughTheLineAndLeavesTheBoardAsItWas()
    {
        string text = game.text.text;
        game.Do("s");
        // Before any move, S changes nothing in the status text.
        Assert.Equal(text, game.text.text);
        game.Do("e2e4");
        string played = Board();
        game.Do("s");
        Assert.StartsWith("Status: On Simulate mode", game.text.text);
        // The second quoted move in the text is the one the first m plays: with "g1f3", g1 must be
        // empty and f3 occupied.
        string next = Regex.Matches(game.text.text, "\"(\\w+)\"")[1].Groups[1].Value;
        game.Do("m");
        Assert.Equal('.', game.PieceAt(next.Substring(0, 2)));
        Assert.NotEqual('.', game.PieceAt(next.Substring(2, 2)));
        // A second S in simulate mode keeps the snapshot taken by the first.
        game.Do("s");
        game.Do("n");
        Assert.Equal(played, Board());
        while (game.text.text.Contains("Press m to go next"))
        {
            game.Do("m");
        }
        string end = Board();
        // At the end of the line, a further m leaves the board as it is.
        game.Do("m");
        Assert.Equal(end, Board());
        game.Do("z");
        Assert.Equal(played, Board());
        Assert.StartsWith("Status: Playing", game.text.text);
    }

    [Fact]
    public void ResetStartsAnew()
    {
        string start = Board();
        game.Do("f2f3");
        game.Do("g2g4");
        game.Do("h");
        // H after a mate restores the start position, hides the victory screen and lets a white
        // piece be picked again.
        Assert.Equal(start, Board());
        Assert.False(game.victoryScreen.activeSelf);
        game.Press("e2");
        Assert.Equal(new[] { "e3", "e4" }, Marked("Highlight"));
    }

    [Fact]
    public void QuitLoadsSceneZeroAndExitEndsTheLoop()
    {
        GameObject board = game.board;
        string start = Board();
        game.Do("e2e4");
        game.Do("q");
        // Quitting loads scene 0 again, which builds a new board object in the starting position.
        Assert.NotSame(board, game.board);
        Assert.Equal(start, Board());
        game.Run(new StringReader("exit\ne2e4\n"), TextWriter.Null);
        Assert.True(Application.quitting);
        // The e2e4 after exit is not played, so the board stays at the start.
        Assert.Equal(start, Board());
    }
}
