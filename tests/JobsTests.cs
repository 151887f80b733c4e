using System;
using System.IO;
using System.Linq;
using SaveTheDragon;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// One test a job of ../shared/JOBS.md, on the engine's stand-in, joined as the example joins the game.
public class JobsTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so the caught output piles up over every Cena
	/// within one test, and Tocou also sees the sounds of earlier runs in it.
	/// </summary>
	readonly StringWriter consola = new StringWriter ();
	GameManager jogo;
	/// <summary>
	/// Looked up on each use, since every level load makes a new hero.
	/// </summary>
	DragonScript heroi => Object.FindObjectOfType<DragonScript> ();

	// The example's scene; a layout takes the place of the first level file.
	void Cena (string nivel = null)
	{
		Console.SetOut (consola);
		PlayerLoop.NewScene ();
		new GameObject ("SoundManager").AddComponent<SoundManager> ();
		jogo = new GameObject ("GameManager").AddComponent<GameManager> ();
		if (nivel != null)
			jogo.criarNivel (nivel);
		// Awake has already loaded level 1 from Resources, and criarNivel replaces it. Destroy
		// only takes effect at the end of a frame, so this frame has to run before heroi can find
		// the single DragonScript left; it also runs every behaviour's Start.
		PlayerLoop.Run (Time.deltaTime);
	}

	void Andar (string nivel, float segundos)
	{
		Cena (nivel);
		heroi.Move ();
		// Run plays round(segundos / 0.02) frames, so 2.5 s is 125 frames.
		PlayerLoop.Run (segundos);
	}

	/// <summary>
	/// Matches on world position through the stub's tolerant Vector3 ==, so it finds only a tile
	/// resting at z 0 on the cell's (column, -row) point. Menu tools sit at x = colunas + 1 and
	/// never match a cell.
	/// </summary>
	GameObject Tile (int linha, int coluna) => Object.FindObjectsOfType<TileScript> ().Select (t => t.gameObject)
		.Where (t => t.transform.position == jogo.getBoardCoordenadasAtPosition (linha, coluna)).FirstOrDefault ();
	string Tag (int linha, int coluna) => jogo.getBoardTagAtPosition (linha, coluna);
	bool Tocou (string som) => consola.ToString ().Contains ("sound: " + som);
	/// <summary>
	/// The tests read 0 while the hero walks, 1 with a win, 2 with a loss and 3 while it waits.
	/// </summary>
	int Tipo => heroi.GetComponent<Animator> ().GetInteger ("tipo");

	// The mouse as the example moves it: pressed on the tile, dragged to (x, y) on the screen, let go.
	static void Arrastar (GameObject tile, float x, float y)
	{
		tile.SendMessage ("OnMouseDown");
		// With the camera at z -10, ScreenToWorldPoint turns screen (x, y) into world (x, y, -10),
		// and DragDrop puts z back. So (x, y) is the world point: (1, -2) is row 2, column 1.
		Input.mousePosition = new Vector3 (x, y, 0);
		tile.SendMessage ("OnMouseDrag");
		tile.SendMessage ("OnMouseUp");
	}

	/// <summary>
	/// The mouse doesn't move, so OnMouseUp finds the tile where it was pressed and takes this as a
	/// click.
	/// </summary>
	static void Clicar (GameObject tile)
	{
		tile.SendMessage ("OnMouseDown");
		tile.SendMessage ("OnMouseUp");
	}

	/// <summary>
	/// q and -q give the same rotation, so the absolute dot product is compared with 1 to three
	/// places.
	/// </summary>
	static void MesmaRotacao (Quaternion a, Quaternion b) => Assert.Equal (1, Math.Abs (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 3);

	// The arrow a tile's picture shows, from its turn about z.
	static string Seta (GameObject tile) => "tile" + new[] {"Right", "Up", "Left", "Down"} [Mathf.RoundToInt (tile.transform.eulerAngles.z / 90) % 4];

	[Fact]
	public void LevelStartLoadsTheFirstLevelFile ()
	{
		Cena ();
		Assert.Equal ("tileStart", Tag (0, 0));
		Assert.Equal (new Vector3 (0, 0, -1), heroi.getDragonPosition ());
		MesmaRotacao (Quaternion.Euler (0, 90, -90), heroi.transform.rotation);
		Assert.True (Tocou ("GetReady"));
		Assert.All (jogo.ferramentas, f => Assert.True (f.activeSelf));
		Assert.Equal (jogo.energyBar.valueMax, jogo.energyBar.valueCurrent);
	}

	[Fact]
	public void GoWalksAndTheEnergyBarFollowsTheEnergy ()
	{
		Andar ("right\nStart Right Right Right Right\nUp", 2.5f);
		Assert.True (Tocou ("OnMyWay"));
		Assert.True (heroi.getDragonPosition ().x > 1);
		// At 0.5 s a point, 2.5 s of walking takes 5 points: 100 - 5 = 95.
		Assert.Equal (95, jogo.energyBar.valueCurrent);
		// One more frame lets EnergyBar.Update write 95 / 100 = 0.95 into the image.
		PlayerLoop.Run (Time.deltaTime);
		Assert.Equal (0.95f, jogo.energyBar.image.fillAmount, 3);
	}

	[Fact]
	public void ArrowsTurnTheHeroAndScore ()
	{
		Andar ("right\nStart Right Down\n. Up Left\nUp", 8);
		// World (1, -1) is row 1, column 1, the Up tile.
		Assert.Equal (new Vector3 (1, -1, -1), heroi.getDragonPosition ());
		MesmaRotacao (Quaternion.Euler (-90, 0, 0), heroi.transform.rotation);
		Assert.Equal (40, jogo.pontos);
	}

	[Fact]
	public void SpawnDirectionLaysArrowsAhead ()
	{
		Andar ("right\nStart SpawnDown\n. .\n. .\nUp", 2.5f);
		// The arrows run down column 1 from the spawn tile at row 0. Rows 1 and 2 take one each,
		// and colocarSeta stops at row 3, which is off the three-row board, so two tiles are
		// placed.
		Assert.Equal (new[] {"tileDown", "tileDown"}, new[] {Tag (1, 1), Tag (2, 1)});
		// criarTile turns Down by -90 degrees, which eulerAngles reads as 270, index 3 in Seta.
		Assert.Equal ("tileDown", Seta (Tile (2, 1)));
		Assert.Equal (2, jogo.totalColocados);
		Assert.Equal (10, jogo.pontos);
		Assert.True (Tocou ("Spawn"));
	}

	[Fact]
	public void SpeedTilesStepInClamps ()
	{
		Andar ("right\nStart Lebre Lebre Lebre Lebre Lebre Right\nUp", 8);
		Assert.Equal (1.8f, heroi.velocidade, 3);
		Andar ("right\nStart Caracol Caracol Caracol Right\nUp", 12);
		Assert.Equal (0.2f, heroi.velocidade, 3);
		Assert.True (Tocou ("Bonus"));
	}

	[Fact]
	public void BombDestroysTheLooseTilesAround ()
	{
		Cena ("right\nStart Bomb Right\n. . .\nUp Up");
		// colocarTile takes a placed tool out of ferramentas, so on the next line index 0 is the
		// second Up tool.
		Arrastar (jogo.ferramentas [0], 0, -1);
		Arrastar (jogo.ferramentas [0], 1, -1);
		heroi.Move ();
		PlayerLoop.Run (2);
		// The two loose tiles beside the Bomb cell go, while the Right tile from the layout is
		// fixed and stays.
		Assert.Equal (new[] {"none", "none", "tileRight"}, new[] {Tag (1, 0), Tag (1, 1), Tag (0, 2)});
		Assert.True (Tocou ("Bomb"));
	}

	[Fact]
	public void GrowAndShrinkScaleTheHero ()
	{
		Andar ("right\nStart Grow Shrink Shrink Right Right\nUp", 5.5f);
		// One grow and two shrinks of 0.25 each: 1 + 0.25 - 0.5 = 0.75.
		Assert.Equal (new Vector3 (0.75f, 0.75f, 0.75f), heroi.transform.localScale);
		Assert.True (Tocou ("GrowDragon") && Tocou ("ShrinkDragon"));
	}

	[Fact]
	public void RotateSwaysTheCameraThenReturns ()
	{
		Andar ("right\nStart Rotate Right Right Right Right\nUp", 2);
		// Here balancarCamera is partway through its three-second swing; the next Run passes its
		// end, where the camera goes back to its start.
		Assert.NotEqual (new Vector3 (0, 0, -10), Camera.main.transform.position);
		Assert.True (Tocou ("CameraSinCos"));
		PlayerLoop.Run (3);
		Assert.Equal (new Vector3 (0, 0, -10), Camera.main.transform.position);
	}

	[Fact]
	public void RodarTilesSpinsTheTilesAroundWithTheirTags ()
	{
		Cena ("right\nUp Right Down\nStart RodarTiles Exit\nLeft . Right\nUp");
		// (1, -2) is the one empty cell, row 2, column 1, so all eight cells around RodarTiles
		// hold a tile.
		Arrastar (jogo.ferramentas [0], 1, -2);
		string[] antes = {Tag (0, 0), Tag (0, 1), Tag (0, 2), Tag (2, 0), Tag (2, 1), Tag (2, 2)};
		heroi.Move ();
		PlayerLoop.Run (3.4f);
		string[] depois = {Tag (0, 0), Tag (0, 1), Tag (0, 2), Tag (2, 0), Tag (2, 1), Tag (2, 2)};
		Assert.All (antes.Zip (depois), par => Assert.NotEqual (par.First, par.Second));
		Assert.Equal (depois, new[] {Tile (0, 0), Tile (0, 1), Tile (0, 2), Tile (2, 0), Tile (2, 1), Tile (2, 2)}.Select (Seta));
		// Vector2 here is (column, row): the layout's corner tile stays fixed, and the tool placed
		// at row 2, column 1 stays loose.
		Assert.True (jogo.isFixoAtPosition (new Vector2 (0, 0)));
		Assert.False (jogo.isFixoAtPosition (new Vector2 (1, 2)));
		Assert.True (Tocou ("RotateTile"));
	}

	[Fact]
	public void SpawnSlidesArrowsOutFromTheHero ()
	{
		Andar ("right\nStart Spawn .\n. . .\nUp", 1.8f);
		// The one tile between rows 0 and 1 is still sliding down from the hero.
		GameObject novo = Object.FindObjectsOfType<TileScript> ().Select (t => t.gameObject).Single (t => t.transform.position.y < 0 && t.transform.position.y > -1);
		Arrastar (novo, 1, -1);
		// Dragging it mid-slide leaves it on its way.
		Assert.True (novo.transform.position.y > -1);
		PlayerLoop.Run (0.5f);
		Assert.Equal (3, jogo.totalColocados);
		Assert.Equal (Seta (novo), Tag (1, 1));
		// A spawned tile is loose, so it can move on to row 1, column 2, and that empties its old
		// cell.
		Arrastar (novo, 2, -1);
		Assert.Equal (new[] {"none", Seta (novo)}, new[] {Tag (1, 1), Tag (1, 2)});
		Assert.True (Tocou ("Spawn"));
	}

	[Fact]
	public void MoreTimeAndLessTimeChangeTheEnergy ()
	{
		Andar ("right\nStart LessTime MoreTime Right\nUp", 1.8f);
		Assert.InRange (jogo.energyBar.valueCurrent, 40, 50);
		PlayerLoop.Run (1.7f);
		Assert.InRange (jogo.energyBar.valueCurrent, 90, 100);
	}

	[Fact]
	public void ExitWinsOnlyWithNoFootprintLeft ()
	{
		// With the Exit ahead of the Footprint, reaching the Exit doesn't win, though the
		// footprint is collected later.
		Andar ("right\nStart Exit Footprint Right\nUp", 3.5f);
		Assert.NotEqual (1, Tipo);
		Assert.Equal (0, jogo.getTotalFootprints ());
		Assert.True (Tocou ("Torre"));

		// Here the footprint comes first, so the Exit wins.
		Andar ("right\nStart Footprint Exit\nUp", 3.5f);
		Assert.Equal (1, Tipo);
		Assert.True (Tocou ("LevelCompleted"));
		Assert.False (jogo.ferramentas [0].activeSelf);
		// After 3.6 s more, level 2 has loaded from its file, and its tag at (0, 2) is checked.
		PlayerLoop.Run (3.6f);
		Assert.Equal (2, jogo.nivel);
		Assert.Equal ("tileTeleport2", Tag (0, 2));

		// Marks the output so far, so the check below sees only the sounds that come after this
		// win.
		int ouvido = consola.ToString ().Length;
		jogo.win ();
		PlayerLoop.Run (0.1f);
		// isVitoria turns true only when carregarNivel finds no file for the new level number.
		Assert.True (jogo.isVitoria ());
		Assert.DoesNotContain ("GetReady", consola.ToString ().Substring (ouvido));
		MesmaRotacao (Quaternion.identity, heroi.transform.rotation);
	}

	[Fact]
	public void KeyOpensLocksAndClosedLockOrSkullLoses ()
	{
		Andar ("right\nStart Key Lock Exit\nUp", 2);
		// The Key at column 1 runs abrirLock, which retags the Lock ahead.
		Assert.Equal ("tileLockAberto", Tag (0, 2));
		PlayerLoop.Run (3.2f);
		Assert.Equal (1, Tipo);
		Assert.True (Tocou ("Chave"));
		foreach (string perigo in new[] {"Lock", "Skull"}) {
			Andar ($"right\nStart {perigo} Exit\nUp", 2);
			Assert.Equal (2, Tipo);
		}
	}

	[Fact]
	public void TeleportsJumpToEachOther ()
	{
		foreach (string nivel in new[] {"right\nStart Teleport1 # Teleport2 Exit\nUp", "right\nStart Teleport2 # Teleport1 Exit\nUp"}) {
			Andar (nivel, 3.6f);
			// Either order lands on the Exit at column 4, past the outside cell.
			Assert.Equal (new Vector3 (4, 0, -1), heroi.getDragonPosition ());
			Assert.Equal (1, Tipo);
			Assert.True (Tocou ("Teleport"));
		}
	}

	[Fact]
	public void OffTheBoardOutsideCellOrNoEnergyLoses ()
	{
		foreach (string nivel in new[] {"right\nStart\nUp", "right\nStart #\nUp", "right\nStart Right\nUp"}) {
			Cena (nivel);
			jogo.energyBar.valueCurrent = 1;
			heroi.Move ();
			PlayerLoop.Run (2);
			Assert.Equal (2, Tipo);
			Assert.True (Tocou ("Lose"));
			Assert.False (jogo.ferramentas [0].activeSelf);
			Assert.Contains (Object.FindObjectsOfType<ParticleSystem> (), p => p.isPlaying && p.transform.position == heroi.getDragonPosition ());
			// lose reloads the same level, so the energy refills and nivel stays 1.
			PlayerLoop.Run (3.5f);
			Assert.Equal (jogo.energyBar.valueMax, jogo.energyBar.valueCurrent);
			Assert.Equal (1, jogo.nivel);
		}
	}

	[Fact]
	public void WaitingHeroGoesOnOnceATileIsPlaced ()
	{
		Andar ("right\nStart Right .\nUp", 3);
		Assert.Equal (3, Tipo);
		Assert.True (Tocou ("StandingBy"));
		// The blue arrow marks the empty cell ahead, row 0, column 2, at world (2, 0, 0).
		Assert.Equal (new Vector3 (2, 0, 0), GameObject.FindObjectsOfType<Transform> ().Single (t => t.gameObject.name == "SetaAzul").position);
		PlayerLoop.Run (1);
		Assert.Equal (10, jogo.pontos);
		// Filling that cell lets the waiting hero go on.
		Arrastar (jogo.ferramentas [0], 2, 0);
		PlayerLoop.Run (0.1f);
		Assert.True (Tocou ("Go"));
		Assert.Equal (0, Tipo);
		Assert.DoesNotContain (Object.FindObjectsOfType<Transform> (), t => t.gameObject.name == "SetaAzul");
		Assert.True (heroi.getDragonPosition ().x > 1);
	}

	[Fact]
	public void ThePathBehindShrinksAwayButNotTheExit ()
	{
		Cena ("right\nStart Right Exit\nUp");
		GameObject start = Tile (0, 0);
		heroi.Move ();
		PlayerLoop.Run (1.8f);
		// start != null goes through the stub's ==, which is false only once the tile is
		// destroyed; here the tile is still shrinking.
		Assert.True (start.transform.localScale.x < 1 && start != null);
		PlayerLoop.Run (2);
		// Destroyed objects compare equal to null.
		Assert.True (start == null);
		Assert.Equal (new[] {"none", "none", "tileExit"}, new[] {Tag (0, 0), Tag (0, 1), Tag (0, 2)});
	}

	[Fact]
	public void PlacingTilesTakesOnlyValidEmptyLooseCells ()
	{
		Cena ("right\nStart . #\n. . .\nUp");
		GameObject ferramenta = jogo.ferramentas [0];
		Vector3 menu = ferramenta.transform.position;
		// Refused in turn are the outside cell, the Start tile's cell and a point off the board;
		// each time the tool goes back to its menu spot.
		foreach (Vector3 recusa in new[] {new Vector3 (2, 0, 0), new Vector3 (0, 0, 0), new Vector3 (9, 9, 0)}) {
			Arrastar (ferramenta, recusa.x, recusa.y);
			Assert.Equal (menu, ferramenta.transform.position);
		}
		Arrastar (ferramenta, 1, 0);
		Assert.Equal ("tileUp", Tag (0, 1));
		// A fixed tile doesn't follow the drag, so its cell keeps its tag.
		Arrastar (Tile (0, 0), 0, -1);
		Assert.Equal ("tileStart", Tag (0, 0));
		// Moving a placed tool empties the cell it leaves.
		Arrastar (ferramenta, 1, -1);
		Assert.Equal (new[] {"none", "tileUp"}, new[] {Tag (0, 1), Tag (1, 1)});
	}

	[Fact]
	public void ClickTurnsAQuarterWithItsTag ()
	{
		Cena ("right\nStart Right . Right\nUp");
		GameObject seta = Tile (0, 3);
		foreach (string tag in new[] {"tileUp", "tileLeft"}) {
			Clicar (seta);
			PlayerLoop.Run (1.2f);
			Assert.Equal (tag, Tag (0, 3));
			Assert.Equal (tag, Seta (seta));
		}
		// A second click 0.3 s into a turn still counts: two quarters past tileLeft ends at
		// tileRight.
		Clicar (seta);
		PlayerLoop.Run (0.3f);
		Clicar (seta);
		PlayerLoop.Run (1.2f);
		Assert.Equal ("tileRight", Tag (0, 3));
		Assert.Equal ("tileRight", Seta (seta));
		heroi.Move ();
		PlayerLoop.Run (0.1f);
		// Once the hero is under way, the Right tile at column 1 no longer turns on a click.
		Clicar (Tile (0, 1));
		PlayerLoop.Run (1.2f);
		Assert.Equal ("tileRight", Tag (0, 1));
	}

	[Fact]
	public void PauseHoldsTheHero ()
	{
		Andar ("right\nStart Right Right\nUp", 0.5f);
		jogo.pausado = true;
		Vector3 onde = heroi.getDragonPosition ();
		PlayerLoop.Run (1);
		Assert.Equal (onde, heroi.getDragonPosition ());
		jogo.pausado = false;
		PlayerLoop.Run (0.1f);
		Assert.NotEqual (onde, heroi.getDragonPosition ());
	}

	[Fact]
	public void PublicCallsPlaceAndHoldTheHero ()
	{
		Cena ("right\nStart .\nRight Exit\nUp");
		// Placed on the Right tile of row 1, the hero walks on to the Exit at row 1, column 1.
		heroi.SetDragonPosition (1, 0);
		heroi.Move ();
		PlayerLoop.Run (3);
		Assert.Equal (new Vector3 (1, -1, -1), heroi.getDragonPosition ());
		Assert.Equal (heroi.transform.position, heroi.getDragonPosition ());

		Andar ("right\nStart Right Right\nUp", 0.5f);
		// Like pausado, this holds the hero where it stands.
		heroi.setCanMoveHolderRotation (false);
		Vector3 onde = heroi.getDragonPosition ();
		PlayerLoop.Run (1);
		Assert.Equal (onde, heroi.getDragonPosition ());
	}
}
