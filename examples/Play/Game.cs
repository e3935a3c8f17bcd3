// The Unity host's part, on the Unity stand-in: builds scene 0 with blank placeholders for art,
// turns typed commands into mouse and key input for the player loop, and prints what a player
// would see. Start the engine server stand-in first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game
{
    private static readonly string[] markings = { "Hover", "Highlight", "Last1", "Last2", "King" };

    // a1 to h8, file by file, as the board's tiles are made.
    public static readonly string[] squares = "abcdefgh".SelectMany(file => "12345678".Select(rank => "" + file + rank)).ToArray();

    public GameObject board { get; private set; }
    public GameObject victoryScreen { get; private set; }
    public TextMeshPro text { get; private set; }
    public Animator paladin { get; private set; }

    public static void Main()
    {
        new Game().Run(Console.In, Console.Out);
    }

    public Game()
    {
        PlayerLoop.RegisterScene(0, BuildScene);
        SceneManager.LoadScene(0);
        Settle();
    }

    // One command a line until exit or the end of the input.
    public void Run(TextReader input, TextWriter output)
    {
        Print(output);
        string command;
        while (!Application.quitting && (command = input.ReadLine()) != null)
        {
            Do(command.Trim());
            Print(output);
        }
    }

    // A move such as e2e4 drags with the mouse; h, q, s, m, n and z press that key; exit clicks the
    // exit button.
    public void Do(string command)
    {
        if (command == "exit")
        {
            board.GetComponent<ChessBoard>().OnExitButton();
        }
        else if (command.Length == 1 && Enum.TryParse(command, true, out KeyCode key))
        {
            Input.PressKey(key);
            PlayerLoop.Frame();
        }
        else if (command.Length == 4)
        {
            Press(command.Substring(0, 2));
            Release(command.Substring(2));
        }
        Settle();
    }

    public void Hover(string square)
    {
        Camera camera = Camera.main;
        float pixelsPerUnit = camera.pixelHeight / (2 * camera.orthographicSize);
        Input.mousePosition = new Vector3(camera.pixelWidth / 2f + (square[0] - 'a' - 3.5f) * pixelsPerUnit, camera.pixelHeight / 2f + (square[1] - '1' - 3.5f) * pixelsPerUnit, 0);
        PlayerLoop.Frame();
    }

    // Presses on the square and waits until the legal moves have come.
    public void Press(string square)
    {
        Hover(square);
        Input.PressMouse();
        PlayerLoop.Frame();
        Settle();
    }

    public void Release(string square)
    {
        Hover(square);
        Input.ReleaseMouse();
        PlayerLoop.Frame();
    }

    // Runs frames until no request, coroutine or continuation is pending and the pieces stand still.
    public void Settle()
    {
        bool moving;
        do
        {
            Vector3[] before = Poses();
            PlayerLoop.Frame();
            Vector3[] after = Poses();
            moving = before.Length != after.Length || before.Zip(after, (a, b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) + Math.Abs(a.z - b.z)).Any(d => d > 1e-3);
            if (PlayerLoop.pending)
            {
                Thread.Sleep(1);
            }
        }
        while (PlayerLoop.pending || moving);
    }

    private Vector3[] Poses() => Pieces().SelectMany(p => new[] { p.transform.position, p.transform.localScale }).ToArray();

    public IEnumerable<ChessPiece> Pieces() =>
        Enumerable.Range(0, board.transform.childCount).Select(i => board.transform.GetChild(i).GetComponent<ChessPiece>()).Where(p => p != null);

    // The square a piece stands on, from its position; null for a piece off the board.
    public static string SquareOf(ChessPiece piece)
    {
        int x = (int)Math.Round(piece.transform.position.x + 3.5f), y = (int)Math.Round(piece.transform.position.z + 3.5f);
        return x >= 0 && x < 8 && y >= 0 && y < 8 && piece.transform.localScale.x > 0.5f ? "" + (char)('a' + x) + (y + 1) : null;
    }

    // Upper case for white, lower case for black, '.' for an empty square.
    public static char Letter(ChessPiece piece)
    {
        char letter = "PRNBQK"[(int)piece.type - 1];
        return piece.team == 0 ? letter : char.ToLower(letter);
    }

    public char PieceAt(string square) => Pieces().Where(p => SquareOf(p) == square).Select(Letter).DefaultIfEmpty('.').First();

    public IEnumerable<ChessPiece> Captured() => Pieces().Where(p => p.transform.localScale.x < 0.5f);

    // The tile's layer name; tiles are the board's first 64 children.
    public string Layer(string square)
    {
        int layer = board.transform.GetChild(Array.IndexOf(squares, square)).gameObject.layer;
        return markings.FirstOrDefault(m => LayerMask.NameToLayer(m) == layer) ?? "Tile";
    }

    public void Print(TextWriter output)
    {
        output.WriteLine(text.text.Replace("\r", ""));
        for (int rank = 8; rank >= 1; rank--)
        {
            output.WriteLine(rank + " " + string.Join(" ", "abcdefgh".Select(file => PieceAt("" + file + rank))));
        }
        output.WriteLine("  a b c d e f g h");
        output.WriteLine("Marked: " + string.Join(", ", squares.Where(s => Layer(s) != "Tile").Select(s => s + " " + Layer(s))));
        output.WriteLine("Captured: " + string.Join(" ", Captured().Select(Letter)));
        if (victoryScreen.activeSelf)
        {
            output.WriteLine(victoryScreen.transform.GetChild(0).gameObject.activeSelf ? "White wins" : "Black wins");
        }
        output.WriteLine("Paladin isMovingPiece: " + paladin.GetBool("isMovingPiece"));
    }

    // Scene 0 as the scene would hold it, with blank placeholders for art.
    private void BuildScene()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 10, 0);
        camera.AddComponent<Camera>();

        GameObject speaker = new GameObject("Audio") { tag = "Audio" };
        AudioManager audio = speaker.AddComponent<AudioManager>();
        Set(audio, "SFXSource", speaker.AddComponent<AudioSource>());
        foreach (string clip in new[] { "checkmate", "move", "capture", "startgame" })
        {
            Set(audio, clip, new AudioClip { name = clip });
        }

        GameObject character = new GameObject("Paladin") { tag = "Paladin" };
        paladin = character.AddComponent<Animator>();

        victoryScreen = new GameObject("Victory Screen");
        victoryScreen.SetActive(false);
        foreach (string winner in new[] { "White wins", "Black wins" })
        {
            GameObject child = new GameObject(winner);
            child.SetActive(false);
            child.transform.parent = victoryScreen.transform;
        }

        text = new GameObject("Text").AddComponent<TextMeshPro>();

        GameObject[] prefabs = Enum.GetValues<ChessPieceType>().Skip(1).Select(type =>
        {
            GameObject prefab = new GameObject(type.ToString());
            prefab.SetActive(false);
            prefab.AddComponent<MeshRenderer>();
            prefab.AddComponent<ChessPiece>();
            return prefab;
        }).ToArray();

        board = new GameObject("ChessBoard");
        board.SetActive(false);
        ChessBoard chessBoard = board.AddComponent<ChessBoard>();
        Set(chessBoard, "tileMaterial", new Material { name = "Tile" });
        Set(chessBoard, "victoryScreen", victoryScreen);
        Set(chessBoard, "textsimulate", text);
        Set(chessBoard, "prefabs", prefabs);
        Set(chessBoard, "teamMaterials", new[] { new Material { name = "White" }, new Material { name = "Black" } });
        Set(chessBoard, "TeamWhite", new Color32(240, 217, 181, 255));
        Set(chessBoard, "TeamBlack", new Color32(181, 136, 99, 255));
        Set(chessBoard, "skyBox", new Material { name = "Skybox" });
        chessBoard.animator = paladin;
        chessBoard.ac = character.AddComponent<AnimationCharacter>();
        board.SetActive(true);
    }

    // Fills a serialized field, as Unity's scene loading does.
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
