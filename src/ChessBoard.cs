/*
 * Runs a chess game in which the player moves the white pieces with the mouse and a bot, answered
 * by a local HTTP server, plays black. A press on a white piece asks the server for that piece's
 * legal target squares, which are kept as a text list in json_click and highlighted. MoveTo
 * accepts only squares found in that list, so the bot's moves and simulated moves first set the
 * list to the one target square. After each move PushMove reports it to the server and asks for
 * check and checkmate; after a player move the bot's search is requested, decoded by decodestr and
 * played on the board. The bot's predicted line can be stepped forward and back in a simulate mode
 * that works from a snapshot taken by copyData and put back by quitSimulate.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// Keeps the board as an 8 by 8 array of pieces indexed [x, y], next to a matching array of tile
/// objects. Each tile's layer shows its highlight state: Tile, Hover, Highlight, King, Last1 or
/// Last2. Squares are numbered x + y * 8, with white starting on rows 0 and 1.
/// </summary>
public class ChessBoard : MonoBehaviour
{    
    [Header("Art stuff")]
    [SerializeField] private Material tileMaterial;
    [SerializeField] private GameObject victoryScreen;

    /// <summary>
    /// Edge length of a tile in world units; every position from GetCenterTile and the capture
    /// stacks scales with it.
    /// </summary>
    [SerializeField] private float tileSize = 1.0f;
    /// <summary>
    /// Height of tiles and pieces; GenerateAllTiles adds the board's own height to it once, so
    /// later reads are a world height.
    /// </summary>
    [SerializeField] private float yOffset = 0.2f;
    /// <summary>
    /// Folded into bounds, which every tile and piece position subtracts, so it shifts the whole
    /// board.
    /// </summary>
    [SerializeField] private Vector3 boardCenter = Vector3.zero;

    /// <summary>
    /// Scale given to captured pieces when they are moved into the stacks beside the board.
    /// </summary>
    [SerializeField] private float deathSize = 0.3f;
    /// <summary>
    /// Gap between captured pieces in a stack; a side's nth capture sits n gaps along.
    /// </summary>
    [SerializeField] private float deathSpacing = 0.4f;

    /// <summary>
    /// Height above the drag plane at which a held piece follows the mouse.
    /// </summary>
    [SerializeField] private float dragOffset = 1f;

    /// <summary>
    /// Status panel, rebuilt by updateMyText after each change of turn, prediction or simulate
    /// step.
    /// </summary>
    [SerializeField] private TextMeshPro textsimulate;

    
    

    [Header("Prefabs & Materials")]
    [SerializeField] private GameObject[] prefabs;
    /// <summary>
    /// Indexed by team, 0 for white and 1 for black, when a piece is spawned.
    /// </summary>
    [SerializeField] private Material[] teamMaterials;

    // Color and background

    [Header("Change color and background")]

    [SerializeField] private Color32 TeamWhite;
    /// <summary>
    /// Tile colors: GenerateSingleTile paints squares with an even x + y, such as (0,0), with
    /// TeamBlack and the others with TeamWhite.
    /// </summary>
    [SerializeField] private Color32 TeamBlack;
    /// <summary>
    /// Assigned to the render settings on every Update.
    /// </summary>
    [SerializeField] private Material skyBox;

    // layout
    private ChessPiece[,] chessPieces;
    /// <summary>
    /// White piece picked up by the mouse; set on press and cleared on release, whether or not the
    /// move was accepted.
    /// </summary>
    private ChessPiece currentlyDragging;
    private List<Vector2Int> availableMoves = new List<Vector2Int>();
    /// <summary>
    /// Captured pieces in capture order; the last entry is the one MoveTo revives when stepping
    /// back in simulate mode.
    /// </summary>
    private List<ChessPiece> deadWhites = new List<ChessPiece>();
    private List<ChessPiece> deadBlacks = new List<ChessPiece>();
    private const int TILE_COUNT_X = 8;
    private const int TILE_COUNT_Y = 8;
    /// <summary>
    /// Tile objects matching chessPieces by [x, y]; their colliders are what the mouse ray hits.
    /// </summary>
    private GameObject[,] tiles;
    private Camera currentCamera;
    /// <summary>
    /// Tile under the mouse, or (-1,-1) when the mouse is over no tile.
    /// </summary>
    private Vector2Int currentHover;
    /// <summary>
    /// Offset subtracted from every tile and piece position so the board sits centered on its
    /// transform; set in GenerateAllTiles.
    /// </summary>
    private Vector3 bounds;
    /// <summary>
    /// True while white, the player, is to move; MoveTo flips it on every move it accepts.
    /// </summary>
    private bool isWhiteTurn;

     // Audio

     public AudioManager audio;

    // Animation
    public Animator animator;
    public AnimationCharacter ac;
    /// <summary>
    /// Animator found by tag in Awake; MoveTo sets its isMovingPiece flag when a black piece is
    /// captured.
    /// </summary>
    public Animator character;

    // json
    private string json_click = "";
    /// <summary>
    /// Format for the status panel with seven slots: status, difficulty, turn, best move, the first
    /// six moves of the line, the simulated part of the line, and the step hints.
    /// </summary>
    public string textupdate = "Status: {0}\r\nDifficult: {1}\r\nTurn: {2}\r\n{3} \r\n{4} \r\n{5} \r\n{6}\r\n"; 



    // check mate

    private bool in_check = false;
    /// <summary>
    /// Both are set from the server's replies after each pushed move; while in_check is true, the
    /// hover and release code keep marking the king's tile.
    /// </summary>
    private bool check_mate = false;


    // bot moves stuff
    private int from_bot = -1;
    /// <summary>
    /// Squares of the move being applied by goBestMove or moveSimu, or -1 when there is none.
    /// </summary>
    private int to_bot = -1;
    /// <summary>
    /// Squares of the last move, marked with the Last1 and Last2 layers; -1 means no move yet, and
    /// nothing is marked.
    /// </summary>
    private int fromlast = -1;
    private int tolast = -1;


    /// <summary>
    /// Difficulty sent with each search request; the text shows 1 as Hard, 2 as Normal and 3 as
    /// Easy. Being static, it keeps its value across scene loads until OnResetButtom sets it back
    /// to 1.
    /// </summary>
    public static int type = 1;

    /// <summary>
    /// Latest decoded search result; it is replaced by a new instance on each search and on reset,
    /// which also ends simulate mode.
    /// </summary>
    JSONdata botdatamoves = new JSONdata();

  


    // clone data of chessboard
    private ChessPiece[,] chessPieces_copy;
    /// <summary>
    /// Snapshot written by copyData when simulate mode starts and read back by quitSimulate.
    /// </summary>
    private bool in_check_copy = false;
    private bool check_mate_copy = false;
    private int from_bot_copy = -1;
    private int to_bot_copy = -1;
    private int fromlast_copy = -1;
    private int tolast_copy = -1;
    private List<ChessPiece> deadBlacks_copy;
    private List<ChessPiece> deadWhites_copy;

    /// <summary>
    /// Bot search result as decodestr leaves it, plus the simulate-mode state used to step through
    /// it.
    /// </summary>
    public class JSONdata
    {
        /// <summary>
        /// True while the board shows the simulated line; mouse input on tiles is ignored then.
        /// </summary>
        public bool readySimulate = false;
        public bool hasData = false;
        /// <summary>
        /// Set while a search request is pending, so updateMyText shows the bot thinking.
        /// </summary>
        public bool thinking = false;
        /// <summary>
        /// Number of moves in the decoded line, the limit for stepping forward.
        /// </summary>
        public int length = 0;
        /// <summary>
        /// The line as from/to square pairs, one row per move, with room for 64 rows.
        /// </summary>
        public int[,] movessq = new int[64, 2];
        /// <summary>
        /// Squares of the move the bot plays on the real board.
        /// </summary>
        public int movefrom = -1;
        public int moveto = -1;
        /// <summary>
        /// Next row of movessq that a forward step plays; it starts at 1, so row 0 is never
        /// replayed, and the step keys keep it at 1 or more.
        /// </summary>
        public int moveindex = 1;
        /// <summary>
        /// Search time as text, cut to at most four characters.
        /// </summary>
        public string time = "";
        /// <summary>
        /// The line as move text, shown in the status panel.
        /// </summary>
        public String[] movesuci = new String[64];

    }

    /// <summary>
    /// Order matters here: the audio manager is fetched before any piece is placed because
    /// PositionSinglePiece plays a sound, and tiles are generated before pieces because
    /// GenerateAllTiles sets the bounds and yOffset that piece positions use.
    /// </summary>
    private void Awake()
    {
        isWhiteTurn = true;
        audio = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        this.character = GameObject.FindGameObjectWithTag("Paladin").GetComponent<Animator>();
        
        GenerateAllTiles(tileSize, TILE_COUNT_X, TILE_COUNT_Y);


        SpawnAllPieces();
        PositionAllPieces();

        // Api
        resetApi();

        this.botdatamoves = new JSONdata();

        this.textsimulate.text = this.updateMyText();



    }



    /// <summary>
    /// Handles keys first, then the mouse. H resets, Q loads scene 0, S enters simulate mode, M and
    /// N step the line forward and back, and Z leaves simulate mode. A ray against the tile layers
    /// then finds the square under the cursor, tracks hover, starts a drag on a white piece, and on
    /// release asks MoveTo to play the move.
    /// </summary>
    private void Update() // key pressed thing for idk
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            OnResetButtom();
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            SceneManager.LoadScene(0);
            Cursor.lockState = CursorLockMode.None;
        }

        // The snapshot is taken only on the player's turn with a prediction loaded, which lets
        // quitSimulate always hand the turn back to white, and not again in simulate mode, where
        // it would keep the simulated board.
        if (Input.GetKeyDown(KeyCode.S) && this.botdatamoves.hasData && this.isWhiteTurn && !this.botdatamoves.readySimulate)
        {
            // The snapshot is taken before readySimulate is set, since every step and quitSimulate
            // depend on it.
            audio.PlaySFX(audio.checkmate);
            this.copyData();
            this.botdatamoves.readySimulate = true;
            this.textsimulate.text = this.updateMyText();



        }

        // A forward step stops once moveindex reaches the line's length; a backward step stops at
        // 1, the first replayed row.
        if (Input.GetKeyDown(KeyCode.M) && this.botdatamoves.readySimulate && this.botdatamoves.moveindex < this.botdatamoves.length)
        {
            this.moveSimulateNext();
            

        }

        if (Input.GetKeyDown(KeyCode.N) && this.botdatamoves.readySimulate && this.botdatamoves.moveindex > 1)
        {

            this.moveSimulatePre();
        }

        if (Input.GetKeyDown(KeyCode.Z) && this.botdatamoves.readySimulate)
        {
            audio.PlaySFX(audio.checkmate);
            this.quitSimulate();

        }






        // Update the Skybox
        RenderSettings.skybox = skyBox;
        
        // Camera.main is looked up until found; the frame in which it is first found does no mouse
        // work.
        if (!currentCamera)
        {
            currentCamera = Camera.main;
            return;
        }


        RaycastHit info;
        Ray ray = currentCamera.ScreenPointToRay(Input.mousePosition);
        // Row-major index of the pressed square, used only to ask for that square's legal moves.
        int from_square = -1;

        // The mask covers every layer a tile can be given, so a tile can still be hit whatever
        // highlight it shows.
        if (Physics.Raycast(ray, out info, 100, LayerMask.GetMask("Tile", "Hover", "Highlight", "King", "Last1","Last2")))
        {
            // Get the indexes of the tile i've hit
            
            Vector2Int hitPosition = LookupTileIndex(info.transform.gameObject);

            // In simulate mode the cursor neither hovers nor starts a drag, so the board can
            // change only through the step keys.
            if (this.botdatamoves.readySimulate)
            {
                return;
            }

            // If we're hovering a tile after not hovering any tiles
            if (currentHover == -Vector2Int.one)
            {
                // The last-move and king marks are laid down first and Hover last, so the hovered
                // tile shows Hover even if it is one of those squares.
                this.lastHightLight();
                if(this.in_check == true)
                {
                    this.king_alert();
                }
                currentHover = hitPosition;
                tiles[hitPosition.x, hitPosition.y].layer = LayerMask.NameToLayer("Hover");
                Console.Write("Click: " + currentHover);
            }


            // if we already was hovering a tile, change the previous
            if (currentHover != hitPosition)
            {
                



                // The tile being left goes back to Highlight if it is a legal target of the held
                // piece, or to plain Tile otherwise. The last-move and king marks are then laid
                // down again, because that reset can clear them.
                int square = currentHover.x + currentHover.y * TILE_COUNT_X;
                tiles[currentHover.x, currentHover.y].layer = jsonContain(square) ? LayerMask.NameToLayer("Highlight") : LayerMask.NameToLayer("Tile");
                currentHover = hitPosition;
                if (this.in_check == true)
                {
                    this.king_alert();
                }
                this.lastHightLight();
               
                if (jsonContain(square))
                {
                    tiles[this.currentHover.x, this.currentHover.y].layer = LayerMask.NameToLayer("Highlight");
                }

                tiles[hitPosition.x, hitPosition.y].layer = LayerMask.NameToLayer("Hover");

                
                Console.Write("Click: " + currentHover);
            }



            // If we press down on the mouse
            if (Input.GetMouseButtonDown(0))
            {
                // Only a white piece on white's turn can be picked up. GetMove is not awaited, so
                // json_click fills in shortly after the press.
                if (chessPieces[hitPosition.x, hitPosition.y] != null)
                {
                    if (chessPieces[hitPosition.x, hitPosition.y].team == 0 && isWhiteTurn)
                    {
                        currentlyDragging = chessPieces[hitPosition.x, hitPosition.y];
                        // Example: the tile at (4,1) gives 1 * 8 + 4 = 12.
                        from_square = hitPosition.y * TILE_COUNT_X + hitPosition.x;
                        GetMove("http://127.0.0.1:8000/legalmovesfromsq/" + from_square);
                    }
                }
            }



            // If we're releasing the mouse button
            if (currentlyDragging != null && Input.GetMouseButtonUp(0))
            {
                // Saved before MoveTo, which changes the piece's coordinates when it accepts the
                // move.
                Vector2Int previousPosition = new Vector2Int(currentlyDragging.currentX, currentlyDragging.currentY);


                // MoveTo refuses any square missing from json_click, so an illegal drop leaves the
                // board as it was and the branch below sends the piece back.
                MoveTo(currentlyDragging, hitPosition.x, hitPosition.y, false);
                int to_square = hitPosition.x + hitPosition.y * TILE_COUNT_X;
                int from_square_drag = previousPosition.x + previousPosition.y * TILE_COUNT_X;

                if (this.jsonContain(to_square))
                {
                    // promote to queen
                    if (this.currentlyDragging.type == ChessPieceType.Pawn && this.currentlyDragging.currentY == 7)
                    {
                       
                        // The pawn is parked far off the board at tile (200, 200) rather than
                        // destroyed, and a white queen takes its slot; this path promotes only to
                        // a queen.
                        chessPieces[this.currentlyDragging.currentX, this.currentlyDragging.currentY].SetPosition(GetCenterTile(200, 200));
                        chessPieces[this.currentlyDragging.currentX, this.currentlyDragging.currentY] = SpawnSinglePiece(ChessPieceType.Queen, 0);
                        chessPieces[this.currentlyDragging.currentX, this.currentlyDragging.currentY].SetPosition(GetCenterTile(this.currentlyDragging.currentX, this.currentlyDragging.currentY));
                        PositionSinglePiece(this.currentlyDragging.currentX, this.currentlyDragging.currentY);
                    }
                    // Castling moves the rook over the king too, loaded into json_click as the bot's
                    // is, and the turn that its MoveTo flips is flipped back.
                    if (this.currentlyDragging.type == ChessPieceType.King && Math.Abs(to_square - from_square_drag) == 2)
                    {
                        // Example: a king from 4 to 6 gives rook_from 7 and rook_to 5; a king from
                        // 4 to 2 gives rook_from 0 and rook_to 3.
                        int rook_from = to_square > from_square_drag ? to_square + 1 : to_square - 2;
                        int rook_to = (from_square_drag + to_square) / 2;
                        this.json_click = "[" + rook_to + "]";
                        MoveTo(chessPieces[rook_from % TILE_COUNT_X, rook_from / TILE_COUNT_X], rook_to % TILE_COUNT_X, rook_to / TILE_COUNT_X, false);
                        isWhiteTurn = !isWhiteTurn;
                    }
                    this.currentlyDragging = null;

                    // Reported with bot false, so the checkmate query that follows also starts the
                    // bot's search.
                    PushMove(from_square_drag, to_square, false);
                }
                else
                {
                    // A refused drop puts the piece back on its own tile.
                    currentlyDragging.SetPosition(GetCenterTile(previousPosition.x, previousPosition.y));
                    currentlyDragging = null;
                }

                // With json_click empty, MoveTo accepts nothing until the next press loads new
                // targets, and tiles the cursor leaves are no longer restored to Highlight.
                this.json_click = "";
                RemoveHighlightTiles();
                if (this.in_check == true)
                {
                    this.king_alert();
                }
            }
        }
        else
        {

            // highight
            if (currentHover != -Vector2Int.one)
            {
                // Leaving the board restores the last hovered tile the same way as moving from one
                // tile to another.
                int square = currentHover.x + currentHover.y * TILE_COUNT_X;

                tiles[currentHover.x, currentHover.y].layer = jsonContain(square) ? LayerMask.NameToLayer("Highlight") : LayerMask.NameToLayer("Tile");
                currentHover = -Vector2Int.one;
                if (this.in_check == true)
                {
                    this.king_alert();
                }
            }

            // Releasing off the board cancels the drag and puts the piece back, since there is no
            // tile to move to.
            if (currentlyDragging && Input.GetMouseButtonUp(0))
            {
                currentlyDragging.SetPosition(GetCenterTile(currentlyDragging.currentX, currentlyDragging.currentY));
                currentlyDragging = null;
                RemoveHighlightTiles();
                this.json_click = "";
            }
            // check key mate

            if (this.in_check == true)
            {
                this.king_alert();
            }


        }

        // If we're dragging a piece
        if (currentlyDragging)
        {
            // The ray is cut with a level plane at piece height, and the piece is lifted
            // dragOffset above that point so it floats over the board while held.
            Plane horizontalPlane = new Plane(Vector3.up, Vector3.up * yOffset);
            float distance = 0.0f;
            if (horizontalPlane.Raycast(ray, out distance))
            {
                currentlyDragging.SetPosition(ray.GetPoint(distance) + Vector3.up * dragOffset);
            }
        }
    }


    /// <summary>
    /// Each square is turned back into [x, y]: square 21 gives x = 21 % 8 = 5 and y = 21 / 8 = 2.
    /// Nothing is marked before the first move or after a reset sets both to -1.
    /// </summary>
    public void lastHightLight()
    {
        if (this.fromlast != -1 && this.tolast != -1)
        {
            int from_Lastx = fromlast % TILE_COUNT_X;

            int from_Lasty = fromlast / TILE_COUNT_X;
            int to_Lastx = tolast % TILE_COUNT_X;

            int to_Lasty = tolast / TILE_COUNT_X;

            tiles[from_Lastx, from_Lasty].layer = LayerMask.NameToLayer("Last1");
            tiles[to_Lastx, to_Lasty].layer = LayerMask.NameToLayer("Last2");
        }
    }

    /// <summary>
    /// The list is bracketed and comma-separated. The four patterns match the square as the only,
    /// first, last or a middle entry, so digits inside another number never match: in "[12,20,28]",
    /// 20 matches through ",20," but 2 matches nothing. An empty list matches nothing.
    /// </summary>
    public bool jsonContain(int square)
    {
        // contain int square in json click
        if (this.json_click.Contains("[" + square + "]") || this.json_click.Contains("[" + square + ",") || this.json_click.Contains("," + square + "]") || this.json_click.Contains("," + square + ","))
        {
            return true;
        }
        return false;
    }



    // ========================================
    //               Api structure             
    // ========================================

    // Use this method for using Get Request
    public async void resetApi()
    {
        // Asks the server for a new game; callers do not await it, so the board is rebuilt before
        // the reply arrives.
        await GetRequest("http://127.0.0.1:8000/new");
    }

    /// <summary>
    /// Runs after each pushed move. The turn has already flipped by then, so a mate found on
    /// white's turn means black won. Only after a player move (bot false) does it start the bot's
    /// search, and it does so whatever the mate result.
    /// </summary>
    public async void loadCheckMate(bool bot)
    {

        // A failed request, which gives null, reads as no checkmate.
        this.check_mate = bool.Parse(await GetRequest("http://127.0.0.1:8000/ischeckmate") ?? "false");
        if (this.check_mate == true)
        {
            // check don mat
            if (this.isWhiteTurn)
            {
                // black win
                CheckMate(1);
            }
            else
            {
                // while win
                CheckMate(0);
            }
        }
        if (!bot)
        {
            this.goBestMove(type);
        }
    }


    // simulate moves 

    public void moveSimulateNext()
    {
        // from chessboard U can run simulate
        this.from_bot = botdatamoves.movessq[botdatamoves.moveindex, 0];
        // Plays row moveindex of the line through moveSimu, marks it as the last move and advances
        // moveindex. Example: the first step after S plays row 1 and leaves moveindex at 2.
        this.to_bot = botdatamoves.movessq[botdatamoves.moveindex, 1];
        RemoveHighlightTiles();
        this.moveSimu(false);

        this.fromlast = this.from_bot;
        this.tolast = this.to_bot;
        lastHightLight();
        this.botdatamoves.moveindex = this.botdatamoves.moveindex + 1;

        // MoveTo inside moveSimu has already flipped the turn for this move, so this flip restores
        // the value from before the step. Since simulate mode starts on white's turn, updateMyText
        // keeps showing the line.
        this.isWhiteTurn = !this.isWhiteTurn;

        this.textsimulate.text = this.updateMyText();


    }

    public void moveSimulatePre()
    {
        // Undoes the row just before moveindex by swapping its squares, so moveSimu carries the
        // piece from the row's target back to its origin. Passing pre as true lets MoveTo revive a
        // piece captured there. Example: at moveindex 3, row 2 is undone, moveindex becomes 2, and
        // row 1 becomes the marked last move.
        this.botdatamoves.moveindex = this.botdatamoves.moveindex - 1;
        this.to_bot = botdatamoves.movessq[botdatamoves.moveindex, 0];
        this.from_bot = botdatamoves.movessq[botdatamoves.moveindex, 1];
        RemoveHighlightTiles();
        this.moveSimu(true);
        this.from_bot = botdatamoves.movessq[botdatamoves.moveindex - 1, 0];
        this.to_bot = botdatamoves.movessq[botdatamoves.moveindex - 1, 1];
        this.fromlast = this.from_bot;
        this.tolast = this.to_bot;
        lastHightLight();

        // As in moveSimulateNext, this cancels the flip made by MoveTo.
        this.isWhiteTurn = !this.isWhiteTurn;

        this.textsimulate.text = this.updateMyText();


    }

    /// <summary>
    /// Applies the move in from_bot and to_bot without asking the server. json_click is set to the
    /// one target square so MoveTo accepts it, and pre is passed to MoveTo so that stepping back
    /// revives a capture.
    /// </summary>
    public void moveSimu(bool pre)
    {
        int from_squarex = this.from_bot % TILE_COUNT_X;

        int from_squarey = this.from_bot / TILE_COUNT_X;
        int to_squarex = this.to_bot % TILE_COUNT_X;

        int to_squarey = this.to_bot / TILE_COUNT_X;
        ChessPiece piece = this.chessPieces[from_squarex, from_squarey];


        this.chessPieces[from_squarex, from_squarey].SetPosition(this.GetCenterTile(to_squarex, to_squarey));

        this.json_click = "[" + this.to_bot + "]";
        this.MoveTo(piece, to_squarex, to_squarey,pre);

        // A king moving two files is castling. Going forward, the king lands on file 2 or 6 and
        // the rook from that corner moves next to it. Going back, the king leaves file 2 or 6 and
        // the rook returns from file 3 or 5 to its corner.
        if (piece.type == ChessPieceType.King && Math.Abs(to_squarex - from_squarex) == 2)
        {
            if (to_squarex == 2)
            {

                ChessPiece rook = this.chessPieces[0, to_squarey];
                rook.SetPosition(this.GetCenterTile(3, to_squarey));
                this.json_click = "[" + (to_squarey * TILE_COUNT_X + 3) + "]";
                this.MoveTo(rook, 3, to_squarey, pre);


            }
            else if (to_squarex == 6)
            {
                ChessPiece rook = this.chessPieces[7, to_squarey];

                rook.SetPosition(GetCenterTile(5, to_squarey));
                this.json_click = "[" + (to_squarey * TILE_COUNT_X + 5) + "]";
                this.MoveTo(rook, 5, to_squarey, pre);

            }
            // Stepping back over castling takes the rook back to its corner.
            else if (from_squarex == 2)
            {
                this.json_click = "[" + (to_squarey * TILE_COUNT_X) + "]";
                this.MoveTo(this.chessPieces[3, to_squarey], 0, to_squarey, false);
            }
            else if (from_squarex == 6)
            {
                this.json_click = "[" + (to_squarey * TILE_COUNT_X + 7) + "]";
                this.MoveTo(this.chessPieces[5, to_squarey], 7, to_squarey, false);
            }
            // Castling is one move, so the turn that the rook's MoveTo flipped is flipped back.
            this.isWhiteTurn = !this.isWhiteTurn;
        }

        // The line holds both sides' moves, so a pawn of either team that reaches its last rank
        // becomes a queen of its team.
        if (piece.type == ChessPieceType.Pawn && (to_squarey == 0 || to_squarey == 7))
        {

            // The pawn is parked off the board and its slot is given to the new queen;
            // quitSimulate can still bring the pawn back from the snapshot.
            piece.SetPosition(this.GetCenterTile(200, 200));
            
            this.chessPieces[to_squarex, to_squarey] = SpawnSinglePiece(ChessPieceType.Queen, piece.team);
            this.chessPieces[to_squarex, to_squarey].SetPosition(this.GetCenterTile(to_squarex, to_squarey));
            PositionSinglePiece(to_squarex, to_squarey);
        }
        // Resetting the tile layers also clears the last-move marks, which the stepping methods
        // lay down again afterwards.
        this.RemoveHighlightTiles();
        this.json_click = "";
    }

    /// <summary>
    /// Puts the board back to the snapshot from copyData. Pieces return to their saved squares at
    /// full scale, the flags and last move are restored, and both capture stacks are rebuilt and
    /// laid out again.
    /// </summary>
    public void quitSimulate()
    {
        this.RemoveHighlightTiles();
        // A queen promoted during the line is in no snapshot, so it is destroyed, not left standing.
        foreach (ChessPiece piece in this.chessPieces.Cast<ChessPiece>().Concat(this.deadBlacks).Concat(this.deadWhites))
        {
            // A piece is kept if it is in the saved board or in either saved capture list.
            if (piece != null && !this.chessPieces_copy.Cast<ChessPiece>().Contains(piece) && !this.deadBlacks_copy.Contains(piece) && !this.deadWhites_copy.Contains(piece))
            {
                Destroy(piece.gameObject);
            }
        }
        for (int x = 0; x < TILE_COUNT_X; x++)
        {
            for (int y = 0; y < TILE_COUNT_Y; y++)
            {
                // Coordinates are rewritten as well, because MoveTo reads currentX and currentY
                // and the simulated moves changed them.
                this.chessPieces[x, y] = this.chessPieces_copy[x,y];
                if(this.chessPieces[x, y] != null)
                {
                    this.chessPieces[x, y].SetPosition(GetCenterTile(x, y));
                    this.chessPieces[x, y].SetScale(Vector3.one);
                    this.chessPieces[x, y].currentX = x;
                    this.chessPieces[x, y].currentY = y;
                    
                }
            }
        }
        // assign lay last to write on the chessboard
        this.in_check = this.in_check_copy;
        this.check_mate = this.check_mate_copy;
        this.from_bot= this.from_bot_copy;
        this.to_bot = this.to_bot_copy;
        this.fromlast = this.fromlast_copy;
        this.tolast = this.tolast_copy;

        // The lists are refilled in saved order. Each piece's place in a stack depends on the
        // count at the moment it is added, so this matches where MoveTo first put it.
        this.deadBlacks.Clear();
        this.deadWhites.Clear();

        foreach (ChessPiece piece in this.deadBlacks_copy)
        {
            this.deadBlacks.Add(piece);
            piece.SetScale(Vector3.one * deathSize);
            piece.SetPosition(
                new Vector3(-1 * tileSize, 0.17f, (TILE_COUNT_Y + 0.55f) * tileSize) - bounds +
                new Vector3(tileSize / 2, 0, tileSize / 2) + (Vector3.back * deathSpacing) * deadBlacks.Count);
       
        }
        foreach (ChessPiece piece in this.deadWhites_copy)
        {
            this.deadWhites.Add(piece);
            piece.SetScale(Vector3.one * deathSize);
            piece.SetPosition(
                new Vector3(TILE_COUNT_X * tileSize, 0.18f, -1.7f * tileSize) - bounds +
                new Vector3(tileSize / 2, 0, tileSize / 2) + (Vector3.forward * deathSpacing) * deadWhites.Count);
        }


        this.audio.PlaySFX(this.audio.move);
        this.lastHightLight();
        this.isWhiteTurn = true;
        
        this.botdatamoves.readySimulate = false;
        this.textsimulate.text = this.updateMyText();

    }

    /// <summary>
    /// Resets moveindex to 1, the first row to replay, and saves the board, flags, last move and
    /// capture lists. The copies are new containers, so later moves do not change them, but they
    /// hold the live piece objects; that is why quitSimulate also resets each piece's position and
    /// scale.
    /// </summary>
    public void copyData()
    {
        this.botdatamoves.moveindex = 1;
        this.chessPieces_copy = new ChessPiece[TILE_COUNT_X, TILE_COUNT_Y];
        for (int x =0; x < TILE_COUNT_X; x++)
        {
            for (int y = 0; y < TILE_COUNT_Y; y++)
            {
                this.chessPieces_copy[x, y] = this.chessPieces[x, y];

            }
        }

        this.in_check_copy = this.in_check;
        this.check_mate_copy = this.check_mate;
        this.from_bot_copy = this.from_bot;
        this.to_bot_copy = this.to_bot;
        this.fromlast_copy = this.fromlast;
        this.tolast_copy = this.tolast;
        this.deadBlacks_copy = new List<ChessPiece>();
        this.deadWhites_copy = new List<ChessPiece>();

        foreach (ChessPiece piece in this.deadBlacks) {
            this.deadBlacks_copy.Add(piece);
        }
        foreach (ChessPiece piece in this.deadWhites)
        {
            this.deadWhites_copy.Add(piece);
        }

    }

    /// <summary>
    /// Parses the search reply into a new JSONdata. The reply must have at least four '|'-separated
    /// fields: the line as square numbers, the line as move text, the best move's two squares, and
    /// the search time. Each field's wrapping is removed by a fixed character count, so the reply's
    /// layout must match exactly.
    /// </summary>
    public void decodestr(String result)
    {
        // decode string here

        this.botdatamoves = new JSONdata();
        String[] fields = result.Split('|');
        string move = fields[0];
        string movemore = fields[1];
        string bestMove = fields[2];
        string time = fields[3];



        // Drops the field's last three characters and then every bracket, leaving comma-separated
        // square numbers.
        move = move.Substring(0, move.Length - 3);

        move = move.Replace("[","");
        move = move.Replace("]", "");

        string[] numbersMove = move.Split(',');

        int a = 0;

        int b = 1;

        // Numbers are paired in order into rows: "1,2,3,4" gives rows (1,2) and (3,4); an odd last
        // number is ignored.
        for (int i = 1; i <= numbersMove.Length / 2; i++)
        {

            botdatamoves.movessq[i - 1, 0] = int.Parse(numbersMove[a]);
            botdatamoves.movessq[i - 1, 1] = int.Parse(numbersMove[b]);

            a += 2;
            b += 2;
        }



        //movemore

        Debug.Log("[["+movemore.Substring(3 , movemore.Length -6));

        // Cuts three characters from each end before splitting; each item is kept as text, and the
        // count of items becomes the line's length.
        string[] morestr = movemore.Substring(3, movemore.Length - 6).Split(',');

        int lengthMore = 0;

        foreach (string uci in morestr)
        {
            botdatamoves.movesuci[lengthMore] = uci;
            lengthMore ++;
           
        }

        this.botdatamoves.length = lengthMore;
        Debug.Log("====" + lengthMore);

        // Cuts two leading characters and one trailing character, leaving the from and to squares
        // as two comma-separated numbers.
        string[] bestSquares = bestMove.Substring(2 , bestMove.Length - 3).Split(',');
        this.botdatamoves.movefrom = int.Parse(bestSquares[0]);
        this.botdatamoves.moveto = int.Parse(bestSquares[1]);
        this.botdatamoves.hasData = true;
        // The time is cut the same way, then kept to at most four characters for display.
        time = time.Substring(2, time.Length - 3);
        if (time.Length > 4)
        {
            time = time.Substring(0, 4);
        }
        this.botdatamoves.time = time;


    }


    // update text in chess board

    public String updateMyText()
    {

        // Builds the status text from the difficulty, the simulate state, the side to move and the
        // bot's prediction. The prediction and simulate parts appear only on white's turn with
        // data loaded; on black's turn only the thinking notice can appear. Difficulty values
        // other than 1 to 3 read as Easy.
        String diff = "Easy";
        String status = "Playing";
        if (type == 1)
        {
            diff = "Hard";
        }
        else if (type == 2)
        {
            diff = "Normal";
        }
        else if (type == 3)
        {
            diff = "Easy";
        }
        if (this.botdatamoves.readySimulate == true)
        {
            status = "On Simulate mode";
        }
        String turn = "Your turn";
        String bestMoveStr = "";
        String moreStr = "";
        String simulateStr = "Simulate moves now: ";
        String nextStr = "";
        String prevStr = "";


        if (!isWhiteTurn)
        {
            // bot interaction
            turn = "Bot turn";
            if (this.botdatamoves.thinking)
            {
                bestMoveStr = "Bot is thinking...";
            }
            simulateStr = "";

        }
        else
        {

            // player interaction
            turn = "Your turn";
            if (botdatamoves.hasData)
            {
                bestMoveStr = "Bot find best move: " + this.botdatamoves.movesuci[0] + " time: " + this.botdatamoves.time + "\r\nDepth: " + this.botdatamoves.length;

                int more = 0;
                Debug.Log(this.botdatamoves.movesuci.Length);
                // Always lists the first six entries; entries past the line's length are null and
                // add only the separator.
                for (int i = 0; i < 6; i++)
                {
                    string uci = this.botdatamoves.movesuci[i];
                    moreStr = moreStr + uci + ", ";
                    // The simulated part shows as many entries as moveindex, up to six: at
                    // moveindex 3 it shows entries 0 to 2.
                    if (botdatamoves.readySimulate && more < this.botdatamoves.moveindex)
                    {

                        simulateStr = simulateStr + uci + " > ";
                        more += 1;
                    }
                }
                if (botdatamoves.readySimulate)
                {
                    Debug.Log("so sanh: " + this.botdatamoves.moveindex + " - " + this.botdatamoves.length);
                    if (this.botdatamoves.moveindex < this.botdatamoves.length)
                    {
                        nextStr += " Press m to go next ->";
                    }
                    if (this.botdatamoves.moveindex > 1)
                    {
                        prevStr += "<- Press n to back previous ";
                    }
                }
                else
                {
                    simulateStr = "";
                }
            }
            else
            {
                simulateStr = "";
            }

        }

        Debug.Log(" next " + nextStr);

        return string.Format(textupdate, status, diff, turn, bestMoveStr, moreStr, simulateStr, prevStr + "\r\n" + nextStr);
       
    }

    /// <summary>
    /// Clears the last prediction and sets thinking so the text shows the bot thinking during the
    /// search. A reply of "[]", or a failed request, leaves the board unchanged.
    /// </summary>
    public async void goBestMove(int type)
    {
        // reset bot move data to start
        this.from_bot = -1;
        // The prediction is cleared and thinking is set before the request, so the panel shows the
        // bot thinking while the search runs.
        this.to_bot = -1;
        this.botdatamoves = new JSONdata();
        this.botdatamoves.thinking = true;

        // show simulate
        this.textsimulate.text = this.updateMyText();

        // The type parameter, not the static field, is what gets sent as the difficulty.
        string json_click_bot = await GetRequest("http://127.0.0.1:8000/searchbestmove/" + type) ?? "[]";
        Debug.Log("wait search json " + json_click_bot);
        if (json_click_bot != "[]")
        {
            // decode string 
            this.decodestr(json_click_bot);

            // test decode json
            Debug.Log("Best move: " + this.botdatamoves.movefrom + this.botdatamoves.moveto);





            // move chessboard

            this.from_bot = this.botdatamoves.movefrom;
            // The bot's move is applied like a simulated step, with json_click set to its one
            // target square. Unlike moveSimu, only a pawn reaching row 0, black's last rank, is
            // promoted.
            this.to_bot = this.botdatamoves.moveto;

            int from_squarex = this.from_bot % TILE_COUNT_X;

            int from_squarey = this.from_bot / TILE_COUNT_X;
            int to_squarex = this.to_bot % TILE_COUNT_X;

            int to_squarey = this.to_bot / TILE_COUNT_X;
       
            ChessPiece piece = this.chessPieces[from_squarex, from_squarey];

            this.chessPieces[from_squarex, from_squarey].SetPosition(this.GetCenterTile(to_squarex, to_squarey));

            this.json_click = "[" + this.to_bot + "]"; 
            this.MoveTo(piece, to_squarex, to_squarey,false);
            
            if (piece.type == ChessPieceType.King && Math.Abs(to_squarex - from_squarex) == 2)
            {
                if (to_squarex == 2)
                {
                    
                    ChessPiece rook = this.chessPieces[0, to_squarey];
                    rook.SetPosition(this.GetCenterTile(3, to_squarey));
                    this.json_click = "[" + (to_squarey * TILE_COUNT_X + 3) + "]";
                    this.MoveTo(rook, 3, to_squarey,false);


                }
                else if (to_squarex == 6)
                {
                    ChessPiece rook = this.chessPieces[7, to_squarey];

                    rook.SetPosition(GetCenterTile(5, to_squarey));
                    this.json_click = "[" + (to_squarey * TILE_COUNT_X + 5) + "]";
                    this.MoveTo(rook, 5, to_squarey,false);

                }
                // Castling is one move, so the turn that the rook's MoveTo flipped is flipped back.
                this.isWhiteTurn = !this.isWhiteTurn;
            }

            if (piece.type == ChessPieceType.Pawn && to_squarey == 0)
            {
                // The pawn is parked off the board, and a black queen is spawned into its slot.
                piece.SetPosition(this.GetCenterTile(200, 200));
                
                chessPieces[to_squarex, to_squarey] = SpawnSinglePiece(ChessPieceType.Queen, 1);
                this.chessPieces[to_squarex, to_squarey].SetPosition(this.GetCenterTile(to_squarex, to_squarey));
                PositionSinglePiece(to_squarex, to_squarey,false);
            }
            // update text board
            this.textsimulate.text = this.updateMyText();

            // bot true keeps loadCheckMate from starting another search, so the turn passes back
            // to the player.
            PushMove(this.from_bot,this.to_bot,true);

            RemoveHighlightTiles();
            this.json_click = "";
            

        }
    }


    /// <summary>
    /// Marks the tile of the king whose side is to move with the King layer and stops at the first
    /// match. Callers run it after layer resets, because RemoveHighlightTiles and the hover code
    /// overwrite that tile.
    /// </summary>
    public void king_alert()
    {
        
        foreach (var piece in chessPieces)
        {
            int team = this.isWhiteTurn ? 0 : 1;
            if (piece != null)
            {
                
                    if (piece.type == ChessPieceType.King && piece.team == team)
                    {
                        this.tiles[piece.currentX, piece.currentY].layer = LayerMask.NameToLayer("King");
                        Debug.Log("king alert");
                        return;
                    }
            
                }
            }
        }


    /// <summary>
    /// Runs after each pushed move. The turn has already flipped, so the king that king_alert marks
    /// belongs to the side now to move.
    /// </summary>
    public async void loadInCheck()
    {
        // A failed request, which gives null, reads as no check.
        this.in_check = bool.Parse(await GetRequest("http://127.0.0.1:8000/incheck") ?? "false");

        if (this.in_check == true)
        {
            this.audio.PlaySFX(this.audio.checkmate);
            this.king_alert();
        }
    }

    // Api method to get the legal moves
    public async void GetMove(string uri)
    {

        // json_click is emptied before the request, so no drop is accepted against the previous
        // piece's targets while the reply is pending.
        this.json_click = "";

        string result = await GetRequest(uri);
        Debug.Log("Request completed, result: " + result);
        this.json_click = result ?? "[]";

        // "[]" means the piece has no legal moves, or the request failed, and nothing is highlighted.
        if (json_click != "[]"){
            Debug.Log(json_click);
            // Brackets are trimmed and the entries split on commas; each number n lights tile (n %
            // 8, n / 8), so 20 lights (4, 2).
            string[] numbers = json_click.Trim('[', ']').Split(',');
            foreach (string str in numbers) {
                Debug.Log("String array:" + str);
                int num;
                if (!int.TryParse(str.Trim(), out num))
                {
                    Debug.LogError("Invalid number: " + str);
                }

                HighlightTiles(num % TILE_COUNT_X, num / TILE_COUNT_X);
    
            }
        }
        
    }
    /// <summary>
    /// Records and marks the move locally first, then reports it to the server and asks for check
    /// and checkmate. Those two calls are async void and return at their first wait, so the text
    /// below is written before their replies arrive; loadCheckMate decides later whether the bot
    /// searches.
    /// </summary>
    public async void PushMove(int from, int to,bool bot)
    {
        this.fromlast = from;
        this.tolast = to;
        RemoveHighlightTiles();
        lastHightLight();

        string result = await GetRequest("http://127.0.0.1:8000/pushmove?from_square=" + from + "&to_square=" + to);

        this.loadInCheck();
        this.loadCheckMate(bot);
        
        Debug.Log("Push completed, result: " + result);

        this.lastHightLight();
        
        this.textsimulate.text = this.updateMyText();

    }
    // Helper method to handle asynchronous GET requests
    // async get json 
    private async Task<string> GetRequest(string uri)
    {
        // Create a TaskCompletionSource to return a result asynchronously
        TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

        // Start the coroutine
        StartCoroutine(RequestCoroutine(uri, tcs));

        // Await the result
        return await tcs.Task;
    }

    // Coroutine to perform the GET request
    private IEnumerator RequestCoroutine(string uri, TaskCompletionSource<string> tcs)
    {
        // Completes the task that GetRequest awaits, with the response body on success or null on
        // any failure. GetMove and goBestMove turn null into "[]", and the check queries turn it
        // into "false".
        UnityWebRequest webRequest = UnityWebRequest.Get(uri);

        yield return webRequest.SendWebRequest();

        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("Request failed: " + webRequest.error);
            tcs.SetResult(null); // Return null if request failed
        }
        else
        {
            tcs.SetResult(webRequest.downloadHandler.text); // Return the response body
            Debug.Log("request log: " + webRequest.downloadHandler.text);
        }
    }


    // End pi structure

    // Generate board
    private void GenerateAllTiles(float tileSize, int tileCountX, int tileCountY)
    {
        // Adding the board's height makes yOffset a world height; only Awake calls this, so the
        // addition happens once.
        yOffset += transform.position.y;
        // Example with tileSize 1: bounds is (4, 0, 4) plus boardCenter, so the tiles span -4 to 4
        // on x and z, shifted by minus boardCenter.
        bounds = new Vector3((tileCountX / 2) * tileSize, 0, (tileCountX / 2) * tileSize) + boardCenter;

        tiles = new GameObject[tileCountX, tileCountY];
        for (int x = 0; x < tileCountX; x++)
            for (int y = 0; y < tileCountY; y++)
                tiles[x, y] = GenerateSingleTile(tileSize, x, y);
    }
    /// <summary>
    /// Builds one tile as a flat quad at height yOffset, named by its coordinates and parented to
    /// the board.
    /// </summary>
    private GameObject GenerateSingleTile(float tileSize, int x, int y)
    {
        GameObject tileObject = new GameObject(string.Format("X:{0}, Y:{1}", x, y));
        tileObject.transform.parent = transform;

        Mesh mesh = new Mesh();
        tileObject.AddComponent<MeshFilter>().mesh = mesh;
        tileObject.AddComponent<MeshRenderer>().material = tileMaterial;

        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(x * tileSize, yOffset, y * tileSize) - bounds;
        vertices[1] = new Vector3(x * tileSize, yOffset, (y + 1) * tileSize) - bounds;
        vertices[2] = new Vector3((x + 1) * tileSize, yOffset, y * tileSize) - bounds;
        vertices[3] = new Vector3((x + 1) * tileSize, yOffset, (y + 1) * tileSize) - bounds;

        // Triangles (0,1,2) and (1,3,2) cover the quad, wound so their normal points up.
        int[] tris = new int[] { 0, 1, 2, 1, 3, 2 };
        mesh.vertices = vertices;
        mesh.triangles = tris;
        mesh.RecalculateNormals();

        tileObject.layer = LayerMask.NameToLayer("Tile");
        // This collider is what the mouse ray in Update hits.
        tileObject.AddComponent<BoxCollider>();

        if ((x + y) % 2 == 0)
        {
            tileObject.GetComponent<Renderer>().material.color = TeamBlack;
        }
        else
        {
            tileObject.GetComponent<Renderer>().material.color = TeamWhite;
        }

        return tileObject;
    }

    // Spawning the pieces
    private void SpawnAllPieces()
    {
        // Fills a new array with the standard start: white on rows 0 and 1, black on rows 7 and 6,
        // queens on file 3 and kings on file 4. It only creates the pieces; PositionAllPieces then
        // places them.
        chessPieces = new ChessPiece[TILE_COUNT_X, TILE_COUNT_Y];
        int white = 0;
        int black = 1;
        // White team
        chessPieces[0, 0] = SpawnSinglePiece(ChessPieceType.Rook, white);
        chessPieces[1, 0] = SpawnSinglePiece(ChessPieceType.Knight, white);
        chessPieces[2, 0] = SpawnSinglePiece(ChessPieceType.Bishop, white);
        chessPieces[3, 0] = SpawnSinglePiece(ChessPieceType.Queen, white);
        chessPieces[4, 0] = SpawnSinglePiece(ChessPieceType.King, white);
        chessPieces[5, 0] = SpawnSinglePiece(ChessPieceType.Bishop, white);
        chessPieces[6, 0] = SpawnSinglePiece(ChessPieceType.Knight, white);
        chessPieces[7, 0] = SpawnSinglePiece(ChessPieceType.Rook, white);
        for (int i = 0; i < TILE_COUNT_X; i++)
            chessPieces[i, 1] = SpawnSinglePiece(ChessPieceType.Pawn, white);
            

        // Black team
        chessPieces[0, 7] = SpawnSinglePiece(ChessPieceType.Rook, black);
        chessPieces[1, 7] = SpawnSinglePiece(ChessPieceType.Knight, black);
        chessPieces[2, 7] = SpawnSinglePiece(ChessPieceType.Bishop, black);
        chessPieces[3, 7] = SpawnSinglePiece(ChessPieceType.Queen, black);
        chessPieces[4, 7] = SpawnSinglePiece(ChessPieceType.King, black);
        chessPieces[5, 7] = SpawnSinglePiece(ChessPieceType.Bishop, black);
        chessPieces[6, 7] = SpawnSinglePiece(ChessPieceType.Knight, black);
        chessPieces[7, 7] = SpawnSinglePiece(ChessPieceType.Rook, black);
        for (int i = 0; i < TILE_COUNT_X; i++)
            chessPieces[i, 6] = SpawnSinglePiece(ChessPieceType.Pawn, black);
    }
    private ChessPiece SpawnSinglePiece(ChessPieceType type, int team)
    {
        // Prefabs are looked up by the piece type's numeric value minus one, so the array must be
        // ordered by that value.
        ChessPiece piece = Instantiate(prefabs[(int)type - 1], transform).GetComponent<ChessPiece>();
        
        piece.type = type;
        piece.team = team;
        piece.GetComponent<MeshRenderer>().material = teamMaterials[team];

        return piece;
    }

    // Position of the board x axis y axis

    private void PositionAllPieces()
    {
        for (int x = 0; x < TILE_COUNT_X; x++)
            for (int y = 0; y < TILE_COUNT_Y; y++)
                if (chessPieces[x, y] != null)
                    PositionSinglePiece(x, y, true);
    }
    /// <summary>
    /// Syncs the piece's stored coordinates with its array slot, which MoveTo relies on, then moves
    /// it there and plays a sound. The first call with no saved firstTime key plays the start sound
    /// and saves the key; every later call, in this run or a later one, plays the move sound.
    /// </summary>
    private void PositionSinglePiece(int x, int y, bool force = false)
    {
        chessPieces[x, y].currentX = x;
        chessPieces[x, y].currentY = y;
        chessPieces[x, y].SetPosition(GetCenterTile(x, y), force);
        if (PlayerPrefs.HasKey("firstTime"))
        {
            this.audio.PlaySFX(this.audio.move);
            PlayerPrefs.SetInt("firstTime", 1);
        }
        else
        {
            this.audio.PlaySFX(this.audio.startgame);
            PlayerPrefs.SetInt("firstTime", 0);
        }

    }

    // get position file and layer
    private Vector3 GetCenterTile(int x, int y)
    {
        // Center of tile (x, y): with tileSize 1 and bounds (4, 0, 4), tile (0,0) is at (-3.5,
        // yOffset, -3.5). Callers pass (200, 200) to send a piece far off the board.
        return new Vector3(x * tileSize, yOffset, y * tileSize) - 
            bounds + 
            new Vector3(tileSize / 2, 0, tileSize / 2);
    }
    // highlight the file when click 
    private void HighlightTiles(int x, int y)
    {
        tiles[x, y].layer = LayerMask.NameToLayer("Highlight");
    }

    /// <summary>
    /// Resets every tile to the plain layer, which also clears hover, king and last-move marks, so
    /// callers lay those down again afterwards.
    /// </summary>
    private void RemoveHighlightTiles()
    {
        for (int x = 0; x < TILE_COUNT_X; x++)
		{
			for (int y = 0; y < TILE_COUNT_Y; y++)
			{
				tiles[x,y].layer = LayerMask.NameToLayer("Tile");

			}
		}
    }
    /// <summary>
    /// team is the winner, 0 for white and 1 for black, and it picks which child of the victory
    /// screen is shown.
    /// </summary>
    private void CheckMate(int team)
    {
        this.audio.PlaySFX(this.audio.checkmate);
        DisplayVictory(team);
    }
    private void DisplayVictory(int winningTeam)
    {
        victoryScreen.SetActive(true);
        victoryScreen.transform.GetChild(winningTeam).gameObject.SetActive(true);
    }

    /// <summary>
    /// Restarts the game. It hides the victory screen, clears move and bot state, sets the
    /// difficulty back to 1, asks the server for a new game, destroys every piece on the board and
    /// in the capture stacks, and spawns a new set. The new JSONdata also ends simulate mode
    /// without restoring the snapshot.
    /// </summary>
    public void OnResetButtom()
    {
        victoryScreen.transform.GetChild(0).gameObject.SetActive(false);
        victoryScreen.transform.GetChild(1).gameObject.SetActive(false);
        victoryScreen.SetActive(false);
        //starting
        currentlyDragging = null;
        availableMoves = new List<Vector2Int>();
        this.json_click = "";
        this.in_check = false;
        this.check_mate = false;
        this.from_bot = -1;
        this.to_bot = -1;
        this.fromlast = -1;
        this.tolast = -1;
        type = 1;

        // reset bot datastate

        resetApi();
        this.botdatamoves = new JSONdata();
        this.textsimulate.text = this.updateMyText();

        for (int x = 0; x < TILE_COUNT_X; x++)
        {

            for (int y = 0; y < TILE_COUNT_Y; y++)
            {
        
                if (chessPieces[x, y] != null)
                {
                    Destroy(chessPieces[x, y].gameObject);
                }

                chessPieces[x, y] = null;
            }
        }


        for (int i = 0; i < deadWhites.Count; i++)
        {
            Destroy(deadWhites[i].gameObject);
        }
        for (int i = 0; i < deadBlacks.Count; i++)
        {
            Destroy(deadBlacks[i].gameObject);
        }

        deadWhites.Clear();
        deadBlacks.Clear();

        // Highlights are cleared before respawning, and the turn goes to white last.
        RemoveHighlightTiles();
        SpawnAllPieces();
        PositionAllPieces();
        isWhiteTurn = true;

    }
    public void OnExitButton()
    {
        Application.Quit();
    }
    
    

    // Operations
    private bool ContainsValidMove(ref List<Vector2Int> moves, Vector2 pos)
    {
        // Linear search for pos among moves, matching exact x and y.
        for (int i = 0; i < moves.Count; i++)
            if (moves[i].x == pos.x && moves[i].y == pos.y)
                return true;
        return false;
    }

    /// <summary>
    /// Linear search for the tile object the ray hit; (-1,-1) means it is not a board tile.
    /// </summary>
    private Vector2Int LookupTileIndex(GameObject hitInfo)
    {
        for (int x = 0; x < TILE_COUNT_X; x++)
            for (int y = 0; y < TILE_COUNT_Y; y++)
                if (tiles[x, y] == hitInfo)
                    return new Vector2Int(x, y);
        return -Vector2Int.one; // Invalid
    }

    /// <summary>
    /// Moves cp to (x, y) if that square is in json_click, handling en passant, captures and, when
    /// reback is true, the return of a captured piece. It then flips the turn and returns true. It
    /// returns false, moving nothing and keeping the turn, when the square is not listed or holds a
    /// piece of cp's own team.
    /// </summary>
    public bool MoveTo(ChessPiece cp, int x, int y,bool reback)
    {
        int square = x + y * TILE_COUNT_X;
        if (!this.jsonContain(square)) { 
            return false;
        }
        ChessPiece otherPiece = null;
        Vector2Int previousPosition = new Vector2Int(cp.currentX, cp.currentY);

        // reback death stack
        if (reback)
        {

            // When stepping back, the other side's most recent capture is revived only if it was
            // taken on the square cp is leaving. A captured piece keeps its board coordinates, so
            // comparing them finds it, and otherPiece places it on cp's old square below. Example:
            // a black knight taken on (3,4) returns there when the white piece on (3,4) steps
            // back.
            if (cp.team == 1)
            {
                if (deadWhites.Count > 0)
                {
                    ChessPiece d = deadWhites[deadWhites.Count - 1];
                    if (d.currentX == cp.currentX && d.currentY == cp.currentY)
                    {
                        deadWhites.Remove(d);
                        d.SetScale(Vector3.one);
                        d.SetPosition(GetCenterTile(d.currentX, d.currentY));

                        otherPiece = d;
                        
                    }
                }

            }
            else if (cp.team == 0)
            {
                if (deadBlacks.Count > 0)
                {
                    ChessPiece d = deadBlacks[deadBlacks.Count - 1];
                    if (d.currentX == cp.currentX && d.currentY == cp.currentY)
                    {
                        deadBlacks.Remove(d);
                        d.SetScale(Vector3.one);
                        d.SetPosition(GetCenterTile(d.currentX, d.currentY));

                        otherPiece = d;

                    }
                }
            }
        }

        // En passant: a pawn that moves aside onto an empty square takes the pawn beside the square
        // it left.
        if (!reback && cp.type == ChessPieceType.Pawn && x != previousPosition.x && chessPieces[x, y] == null)
        {
            // Example: a white pawn going from (4,4) to (3,5) with a black pawn on (3,4) moves
            // that pawn into the (3,5) slot, so the capture code below takes it.
            chessPieces[x, y] = chessPieces[x, previousPosition.y];
            chessPieces[x, previousPosition.y] = null;
        }

        // If we're offsided and hit another piece
        if (chessPieces[x, y] != null)
        {
            ChessPiece ocp = chessPieces[x, y];

            // Landing on a piece of cp's own team is refused.
            if (cp.team == ocp.team)
            {
                return false;
                // If its the enemy team
            }
            else
            {
                if (ocp.team == 0)
                {
                    // Taking a king ends the game at once in favor of the capturing side.
                    if (ocp.type == ChessPieceType.King)
                    {
                        CheckMate(1);
                    }

                    // Captured white pieces are shrunk and lined up beside the board, each one
                    // deathSpacing further along +z; captured black pieces go on the other side,
                    // along -z.
                    deadWhites.Add(ocp);
                    audio.PlaySFX(audio.capture);
                    ocp.SetScale(Vector3.one * deathSize);
                    ocp.SetPosition(new Vector3(TILE_COUNT_X * tileSize, 0.18f, -1.7f * tileSize) - bounds +
                        new Vector3(tileSize / 2, 0, tileSize / 2) +
                        (Vector3.forward * deathSpacing) * deadWhites.Count);
                }
                else
                {
                    if (ocp.type == ChessPieceType.King)
                    {
                        CheckMate(0);
                    }


                    deadBlacks.Add(ocp);
                    audio.PlaySFX(audio.capture);
                    this.character.SetBool("isMovingPiece", true);
                    ocp.SetScale(Vector3.one * deathSize);
                    ocp.SetPosition(
                        new Vector3(-1 * tileSize, 0.17f, (TILE_COUNT_Y + 0.55f) * tileSize) - bounds +
                        new Vector3(tileSize / 2, 0, tileSize / 2) + (Vector3.back * deathSpacing) * deadBlacks.Count);
                }
            }

        }

        // The old square gets otherPiece, which is null except when a step back revived a capture.
        chessPieces[x, y] = cp;
        chessPieces[previousPosition.x, previousPosition.y] = otherPiece;
        PositionSinglePiece(x, y);

        isWhiteTurn = !isWhiteTurn;

      

        return true;
    }

    

  
}
