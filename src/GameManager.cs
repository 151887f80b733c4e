using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SaveTheDragon
{
	/// <summary>
	/// Holds the board of the level in play and answers the hero and the tiles about it. A level file
	/// (Resources/Levels/N) has the start direction on its first line, then a line per row with a tile's
	/// tag without "tile" for each cell ("." an empty cell, "#" a cell outside the board, "Start" the
	/// hero's start tile), and the tiles of the tools menu on its last line. A Vector2 index holds the
	/// column in x and the row in y; cell (row, col) stands at world (col, -row).
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		public static GameManager instance;

		public EnergyBar energyBar;
		public int totalColocados;
		public int pontos;
		public int nivel = 1;
		public bool pausado;
		public List<GameObject> ferramentas = new List<GameObject> ();

		private string sentido;
		private Vector2 posicaoStart;
		private int linhas;
		private int colunas;
		private GameObject[,] tiles;
		private bool[,] validas;
		private bool[,] fixos;
		private bool[,] clicaveis;
		private int totalFootprints;
		private bool vitoria;
		private DragonScript dragon;
		private GameObject setaAzul;
		private List<GameObject> objetos = new List<GameObject> ();

		// In activarDeployTiles' order: 0 right, 1 down, 2 left, 3 up, each a quarter turn clockwise.
		private static string[] direcoes = {"Right", "Down", "Left", "Up"};
		private static string[] sentidos = {"right", "down", "left", "up"};
		private static int[] passoLinha = {0, 1, 0, -1};
		private static int[] passoColuna = {1, 0, -1, 0};

		void Awake ()
		{
			instance = this;
			energyBar = gameObject.AddComponent<EnergyBar> ();
			carregarNivel ();
		}

		// After the last level the hero stands alone on a cleared board.
		private void carregarNivel ()
		{
			TextAsset texto = Resources.Load<TextAsset> ("Levels/" + nivel);
			if (texto != null) {
				criarNivel (texto.text);
			} else {
				vitoria = true;
				limpar ();
				criarDragon ();
			}
		}

		public void criarNivel (string texto)
		{
			limpar ();
			string[] linhasTexto = texto.Trim ().Split ('\n');
			sentido = linhasTexto [0].Trim ();
			linhas = linhasTexto.Length - 2;
			colunas = 0;
			for (int l = 0; l < linhas; l++)
				colunas = Mathf.Max (colunas, partir (linhasTexto [l + 1]).Length);
			tiles = new GameObject [linhas, colunas];
			validas = new bool [linhas, colunas];
			fixos = new bool [linhas, colunas];
			clicaveis = new bool [linhas, colunas];
			totalFootprints = 0;

			for (int l = 0; l < linhas; l++) {
				string[] celulas = partir (linhasTexto [l + 1]);
				for (int c = 0; c < celulas.Length; c++) {
					validas [l, c] = celulas [c] != "#";
					clicaveis [l, c] = true;
					if (celulas [c] == "Start")
						posicaoStart = new Vector2 (c, l);
					if (celulas [c] == "Footprint")
						totalFootprints++;
					if (validas [l, c] && celulas [c] != ".") {
						tiles [l, c] = criarTile ("tile" + celulas [c], getBoardCoordenadasAtPosition (l, c));
						fixos [l, c] = true;
					}
				}
			}

			string[] nomes = partir (linhasTexto [linhasTexto.Length - 1]);
			for (int n = 0; n < nomes.Length; n++)
				ferramentas.Add (criarTile ("tile" + nomes [n], new Vector3 (colunas + 1, -n, 0)));

			energyBar.valueCurrent = energyBar.valueMax;
			criarDragon ();
		}

		private static string[] partir (string linha)
		{
			return linha.Split ((char[]) null, System.StringSplitOptions.RemoveEmptyEntries);
		}

		private void limpar ()
		{
			foreach (GameObject objeto in objetos)
				Destroy (objeto);
			objetos.Clear ();
			ferramentas.Clear ();
			tiles = new GameObject [linhas, colunas];
		}

		private GameObject criarTile (string tag, Vector3 posicao)
		{
			GameObject tile = new GameObject (tag);
			tile.tag = tag;
			tile.transform.position = posicao;
			int direcao = System.Array.IndexOf (direcoes, tag.Substring (4));
			if (direcao >= 0)
				tile.transform.rotation = Quaternion.Euler (0, 0, -90 * direcao);
			tile.AddComponent<DragDrop> ();
			tile.AddComponent<TileScript> ();
			objetos.Add (tile);
			return tile;
		}

		// The hero stands in front of the tiles.
		private void criarDragon ()
		{
			GameObject objeto = new GameObject ("Dragon");
			objeto.transform.position = getBoardCoordenadasAtPosition ((int) posicaoStart.y, (int) posicaoStart.x) + new Vector3 (0, 0, -1);
			objeto.AddComponent<Animator> ();
			objeto.AddComponent<ParticleSystem> ();
			dragon = objeto.AddComponent<DragonScript> ();
			objetos.Add (objeto);
		}

		public Vector2 getPosicaoStart ()
		{
			return posicaoStart;
		}

		public string getSentido ()
		{
			return sentido;
		}

		public int getColunas ()
		{
			return colunas;
		}

		public int getLinhas ()
		{
			return linhas;
		}

		public bool isVitoria ()
		{
			return vitoria;
		}

		public bool isPausado ()
		{
			return pausado;
		}

		// Seconds per point of energy.
		public float getTimeSpeed ()
		{
			return 0.5f;
		}

		public void aumentarTempo (int n)
		{
			energyBar.valueCurrent += n;
		}

		public void diminuirTempo (int n)
		{
			energyBar.valueCurrent -= n;
		}

		public void incrementarPontos (int n)
		{
			pontos += n;
		}

		public int getTotalFootprints ()
		{
			return totalFootprints;
		}

		public void decrementarFootprints ()
		{
			totalFootprints--;
		}

		public void win ()
		{
			nivel++;
			carregarNivel ();
		}

		public void lose ()
		{
			carregarNivel ();
		}

		public bool isPosicaoValida (int linha, int coluna)
		{
			return linha >= 0 && linha < linhas && coluna >= 0 && coluna < colunas && validas [linha, coluna];
		}

		public string getBoardTagAtPosition (int linha, int coluna)
		{
			return tiles [linha, coluna] == null ? "none" : tiles [linha, coluna].tag;
		}

		public Vector3 getBoardCoordenadasAtPosition (int linha, int coluna)
		{
			return new Vector3 (coluna, -linha, 0);
		}

		public Vector2 getNearestIndex (Vector3 posicao)
		{
			return new Vector2 (Mathf.RoundToInt (posicao.x), Mathf.RoundToInt (-posicao.y));
		}

		public void setFixoAtPosition (Vector2 indice)
		{
			fixos [(int) indice.y, (int) indice.x] = true;
		}

		public void setLivreAtPosition (Vector2 indice)
		{
			fixos [(int) indice.y, (int) indice.x] = false;
		}

		// Off the board nothing is fixed nor clickable.
		public bool isFixoAtPosition (Vector2 indice)
		{
			return isPosicaoValida ((int) indice.y, (int) indice.x) && fixos [(int) indice.y, (int) indice.x];
		}

		public void setNotClicavelAtPosition (Vector2 indice)
		{
			clicaveis [(int) indice.y, (int) indice.x] = false;
		}

		public bool isClicavelAtPosition (Vector2 indice)
		{
			return isPosicaoValida ((int) indice.y, (int) indice.x) && clicaveis [(int) indice.y, (int) indice.x];
		}

		// A dropped tile takes the nearest cell when it is valid, empty and not fixed, and leaves its old
		// cell, if it had one, empty.
		public bool colocarTile (GameObject tile, Vector3 origem)
		{
			Vector2 destino = getNearestIndex (tile.transform.position);
			Vector2 antes = getNearestIndex (origem);
			int linha = (int) destino.y;
			int coluna = (int) destino.x;
			if (!isPosicaoValida (linha, coluna) || tiles [linha, coluna] != null || fixos [linha, coluna])
				return false;
			if (isPosicaoValida ((int) antes.y, (int) antes.x))
				tiles [(int) antes.y, (int) antes.x] = null;
			ferramentas.Remove (tile);
			tiles [linha, coluna] = tile;
			tile.transform.position = getBoardCoordenadasAtPosition (linha, coluna);
			return true;
		}

		public void destruirTileAtPositionXY (int linha, int coluna)
		{
			tiles [linha, coluna].GetComponent<TileScript> ().StartDestroy ();
			tiles [linha, coluna] = null;
			fixos [linha, coluna] = false;
			clicaveis [linha, coluna] = true;
		}

		// The eight cells around (linha, coluna) that hold a tile.
		private IEnumerable<Vector2> vizinhos (int linha, int coluna)
		{
			for (int l = linha - 1; l <= linha + 1; l++)
				for (int c = coluna - 1; c <= coluna + 1; c++)
					if ((l != linha || c != coluna) && isPosicaoValida (l, c) && tiles [l, c] != null)
						yield return new Vector2 (c, l);
		}

		private Vector2 indiceDragon ()
		{
			return getNearestIndex (dragon.getDragonPosition ());
		}

		public void bombTiles ()
		{
			Vector2 centro = indiceDragon ();
			foreach (Vector2 indice in vizinhos ((int) centro.y, (int) centro.x))
				if (!isFixoAtPosition (indice))
					destruirTileAtPositionXY ((int) indice.y, (int) indice.x);
		}

		public void rodarTiles (int linha, int coluna)
		{
			foreach (Vector2 indice in vizinhos (linha, coluna))
				tiles [(int) indice.y, (int) indice.x].GetComponent<TileScript> ().rodarTile ();
		}

		// Lays an arrow tile on an empty valid cell, sliding out from origem; false when the cell can't take it.
		private bool colocarSeta (int direcao, int linha, int coluna, Vector3 origem)
		{
			if (!isPosicaoValida (linha, coluna) || tiles [linha, coluna] != null)
				return false;
			tiles [linha, coluna] = criarTile ("tile" + direcoes [direcao], getBoardCoordenadasAtPosition (linha, coluna));
			tiles [linha, coluna].GetComponent<TileScript> ().deslocarParaPosicaoInicial (origem);
			return true;
		}

		public void criarTiles ()
		{
			Vector2 centro = indiceDragon ();
			for (int d = 0; d < 4; d++)
				colocarSeta (Random.Range (0, 4), (int) centro.y + passoLinha [d], (int) centro.x + passoColuna [d], dragon.getDragonPosition ());
		}

		// x is the column and y the row of the spawn tile.
		public void activarDeployTiles (int direcao, int x, int y)
		{
			Vector3 origem = getBoardCoordenadasAtPosition (y, x);
			for (int n = 1; colocarSeta (direcao, y + n * passoLinha [direcao], x + n * passoColuna [direcao], origem); n++) {
			}
		}

		public void abrirLock ()
		{
			foreach (GameObject tile in tiles)
				if (tile != null && tile.tag == "tileLock")
					tile.tag = "tileLockAberto";
		}

		// The row in x and the column in y.
		public Vector2 findTeleport (int n)
		{
			for (int l = 0; l < linhas; l++)
				for (int c = 0; c < colunas; c++)
					if (getBoardTagAtPosition (l, c) == "tileTeleport" + n)
						return new Vector2 (l, c);
			return new Vector2 ();
		}

		public void shrinkGrowDragon (int passo)
		{
			dragon.transform.localScale += new Vector3 (0.25f, 0.25f, 0.25f) * passo;
		}

		public void cameraSinCos ()
		{
			StartCoroutine ("balancarCamera");
		}

		private IEnumerator balancarCamera ()
		{
			Transform camara = Camera.main.transform;
			Vector3 origem = camara.position;
			for (float fim = Time.time + 3f; Time.time < fim; ) {
				camara.position = origem + new Vector3 (Mathf.Sin (Time.time * 4f), Mathf.Cos (Time.time * 4f), 0) * 0.5f;
				yield return null;
			}
			camara.position = origem;
		}

		public void explode ()
		{
			GameObject explosao = new GameObject ("Explosion");
			explosao.transform.position = dragon.getDragonPosition ();
			explosao.AddComponent<ParticleSystem> ().Play ();
			objetos.Add (explosao);
		}

		// The blue arrow points that way from the cell ahead of the hero.
		public void colocarSetaAzul (string sentidoSeta)
		{
			int d = System.Array.IndexOf (sentidos, sentidoSeta);
			Vector2 centro = indiceDragon ();
			setaAzul = new GameObject ("SetaAzul");
			setaAzul.transform.position = getBoardCoordenadasAtPosition ((int) centro.y + passoLinha [d], (int) centro.x + passoColuna [d]);
			setaAzul.transform.rotation = Quaternion.Euler (0, 0, -90 * d);
			objetos.Add (setaAzul);
		}

		public void retirarSetaAzul (string sentidoSeta)
		{
			Destroy (setaAzul);
		}

		public void UIShowToolsMenu (bool mostrar)
		{
			foreach (GameObject ferramenta in ferramentas)
				ferramenta.SetActive (mostrar);
		}
	}
}
